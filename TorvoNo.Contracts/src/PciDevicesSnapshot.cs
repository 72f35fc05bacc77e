/*
 * Immutable records listing PCI devices with name, device instance id and manufacturer, each
 * defaulting to an empty string.
 */
namespace TorvoNo.Contracts;

public sealed record PciDevicesSnapshot
{
    public IReadOnlyList<PciDeviceInfo> Devices { get; init; } = [];
}

public sealed record PciDeviceInfo
{
    public string Name { get; init; } = string.Empty;
    public string DeviceId { get; init; } = string.Empty;
    public string Manufacturer { get; init; } = string.Empty;
}
