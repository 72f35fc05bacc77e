/*
 * Immutable records listing privileges, each with its name, description and state kept as text
 * rather than as an enum.
 */
namespace TorvoNo.Contracts;

public sealed record PrivilegesSnapshot
{
    public IReadOnlyList<PrivilegeInfo> Privileges { get; init; } = [];
}

public sealed record PrivilegeInfo
{
    public string Name { get; init; } = string.Empty;
    public string Description { get; init; } = string.Empty;
    public string State { get; init; } = string.Empty;
}
