/*
 * Immutable records of routing table entries: destination, mask and next hop as text, plus the
 * interface index and metric as integers.
 */
namespace TorvoNo.Contracts;

public sealed record RoutingSnapshot
{
    public IReadOnlyList<RouteInfo> Routes { get; init; } = [];
}

public sealed record RouteInfo
{
    public string Destination { get; init; } = string.Empty;
    public string Mask { get; init; } = string.Empty;
    public string NextHop { get; init; } = string.Empty;
    public int InterfaceIndex { get; init; }
    public int Metric { get; init; }
}
