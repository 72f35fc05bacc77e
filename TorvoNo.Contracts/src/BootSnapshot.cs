/*
 * Immutable record of a machine's boot setup, boot timing and recent boot events, filled through
 * init-only properties whose strings and lists default to empty.
 */
namespace TorvoNo.Contracts;

public sealed record BootSnapshot
{
    public string BootMode { get; init; } = string.Empty;
    public string BootManager { get; init; } = string.Empty;
    public string BootloaderPath { get; init; } = string.Empty;
    public string PartitionStyle { get; init; } = string.Empty;
    public bool EfiPartitionPresent { get; init; }
    public bool SecureBoot { get; init; }
    /// <summary>
    /// Nullable so that a missing timing stays distinct from a real zero.
    /// </summary>
    public double? BootTimeSeconds { get; init; }
    public double? FirmwareTimeSeconds { get; init; }
    public DateTimeOffset? LastBootTime { get; init; }
    public long UptimeSeconds { get; init; }
    public bool RecoveryEnabled { get; init; }
    /// <summary>
    /// Stored apart from UefiBootEntries, so nothing in this record keeps the count equal to that
    /// list's length.
    /// </summary>
    public int BootEntriesCount { get; init; }
    public IReadOnlyList<UefiBootEntry> UefiBootEntries { get; init; } = [];
    public string BcdConfiguration { get; init; } = string.Empty;
    public IReadOnlyList<BootEventEntry> RecentBootEvents { get; init; } = [];
}
