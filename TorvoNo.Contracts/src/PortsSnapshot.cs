/*
 * Immutable records listing port connectors, each reduced to a single name string.
 */
namespace TorvoNo.Contracts;

public sealed record PortsSnapshot
{
    public IReadOnlyList<PortInfo> Ports { get; init; } = [];
}

public sealed record PortInfo
{
    public string Name { get; init; } = string.Empty;
}
