/*
 * Immutable records listing monitors by name and manufacturer; the list and strings default to
 * empty.
 */
namespace TorvoNo.Contracts;

public sealed record MonitorsSnapshot
{
    public IReadOnlyList<MonitorInfo> Monitors { get; init; } = [];
}

public sealed record MonitorInfo
{
    public string Name { get; init; } = string.Empty;
    public string Manufacturer { get; init; } = string.Empty;
}
