/*
 * Immutable record of one TCP endpoint pair and its state; addresses and state default to empty
 * strings.
 */
namespace TorvoNo.Contracts;

public sealed record TcpSessionInfo
{
    public string LocalAddress { get; init; } = string.Empty;
    public int LocalPort { get; init; }
    public string RemoteAddress { get; init; } = string.Empty;
    public int RemotePort { get; init; }
    public string State { get; init; } = string.Empty;
}
