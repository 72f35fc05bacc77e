/*
 * Immutable record of the machine's Entra ID join state and its tenant name and ID.
 */
namespace TorvoNo.Contracts;

public sealed record EntraIdSnapshot
{
    public required bool IsJoined { get; init; }
    public required string TenantName { get; init; } = string.Empty;
    public required string TenantId { get; init; } = string.Empty;
}
