/*
 * Immutable list of TCP sessions, empty rather than null by default.
 */
namespace TorvoNo.Contracts;

public sealed record TcpSessionsSnapshot
{
    public IReadOnlyList<TcpSessionInfo> Sessions { get; init; } = [];
}
