/*
 * Immutable records listing drivers with internal name, display name, state, start mode and path,
 * all kept as text; the list defaults to empty.
 */
namespace TorvoNo.Contracts;

public sealed record DriversSnapshot
{
    public IReadOnlyList<DriverInfo> Drivers { get; init; } = [];
}

public sealed record DriverInfo
{
    public string Name { get; init; } = string.Empty;
    public string DisplayName { get; init; } = string.Empty;
    public string State { get; init; } = string.Empty;
    public string StartMode { get; init; } = string.Empty;
    public string PathName { get; init; } = string.Empty;
}
