namespace TorvoNo.Contracts;

/// <summary>
/// A point-in-time UDP listener inventory.
/// </summary>
public sealed record UdpSessionsSnapshot
{
    /// <summary>
    /// Gets the UDP endpoints currently observed by the host.
    /// </summary>
    public IReadOnlyList<UdpSessionInfo> Listeners { get; init; } = Array.Empty<UdpSessionInfo>();
}
