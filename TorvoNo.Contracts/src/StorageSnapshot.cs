/*
 * Combines the disk, volume and Smart lists. All three are required and, unlike the lists in the
 * other snapshot records, have no empty default.
 */
using System.Collections.Generic;

namespace TorvoNo.Contracts;

public sealed record StorageSnapshot
{
    public required IReadOnlyList<DiskSnapshot> Disks { get; init; }

    public required IReadOnlyList<VolumeSnapshot> Volumes { get; init; }

    public required IReadOnlyList<SmartSnapshot> Smart { get; init; }
}
