/*
 * Immutable record pairing a firewall profile's name with whether it is enabled.
 */
namespace TorvoNo.Contracts;

public sealed record FirewallProfileInfo
{
    public required string Name { get; init; } = string.Empty;
    public required bool Enabled { get; init; }
}
