/*
 * Immutable records listing drives by name, with capacity in bytes held as a long.
 */
namespace TorvoNo.Contracts;

public sealed record DrivesSnapshot
{
    public IReadOnlyList<DriveEntry> Drives { get; init; } = [];
}

public sealed record DriveEntry
{
    public string Name { get; init; } = string.Empty;
    public long CapacityBytes { get; init; }
}
