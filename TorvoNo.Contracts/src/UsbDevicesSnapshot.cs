namespace TorvoNo.Contracts;

/// <summary>
/// A point-in-time USB device inventory.
/// </summary>
public sealed record UsbDevicesSnapshot
{
    /// <summary>
    /// Gets the USB devices currently observed by the host.
    /// </summary>
    public IReadOnlyList<UsbDeviceInfo> Devices { get; init; } = Array.Empty<UsbDeviceInfo>();
}
