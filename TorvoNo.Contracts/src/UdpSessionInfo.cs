/*
 * Immutable record of one local UDP endpoint, with no remote side.
 */
namespace TorvoNo.Contracts;

public sealed record UdpSessionInfo
{
    public string LocalAddress { get; init; } = string.Empty;
    public int LocalPort { get; init; }
}
