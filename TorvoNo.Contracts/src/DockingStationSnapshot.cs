/*
 * Immutable record of a docking station's presence flag, name and manufacturer; strings default to
 * empty.
 */
namespace TorvoNo.Contracts;

public sealed record DockingStationSnapshot
{
    public bool IsPresent { get; init; }
    public string Name { get; init; } = string.Empty;
    public string Manufacturer { get; init; } = string.Empty;
}
