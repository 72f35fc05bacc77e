/*
 * Immutable snapshot that holds the firewall profiles, each as a FirewallProfileInfo.
 */
namespace TorvoNo.Contracts;

public sealed record FirewallSnapshot
{
    public required IReadOnlyList<FirewallProfileInfo> Profiles { get; init; } = [];
}
