// Stand-in for DiskInfoToolkit, which no registry here serves. Reading a disk's SMART data is a
// device: this Storage finds no disks.
namespace DiskInfoToolkit;

public static class Storage
{
    public static IReadOnlyList<StorageDevice> GetDisks() => [];
}

public sealed class StorageDevice
{
    public bool SupportsSmart { get; init; }
    public int? StorageDeviceNumber { get; init; }
    public string DevicePath { get; init; } = string.Empty;
    public bool? PredictsFailure { get; init; }
    public int? Temperature { get; init; }
    public ulong? PowerOnHours { get; init; }
    public ulong? HostWrites { get; init; }
    public IReadOnlyList<SmartAttribute> SmartAttributes { get; init; } = [];
}

public sealed class SmartAttribute
{
    public byte ID { get; init; }
    public ulong RawValue { get; init; }
    public int CurrentValue { get; init; }
}
