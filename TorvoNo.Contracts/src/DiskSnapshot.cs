/*
 * Immutable record of one physical disk: identity strings, size in bytes as a long, interface and
 * media type, SSD and system-disk flags, and a partition count.
 */
namespace TorvoNo.Contracts;

public sealed record DiskSnapshot
{
    public string DeviceId { get; init; } = string.Empty;
    public string Model { get; init; } = string.Empty;
    public string Manufacturer { get; init; } = string.Empty;
    public long SizeBytes { get; init; }
    public string InterfaceType { get; init; } = string.Empty;
    public string MediaType { get; init; } = string.Empty;
    public bool IsSSD { get; init; }
    public bool IsSystemDisk { get; init; }
    public int Partitions { get; init; }
}
