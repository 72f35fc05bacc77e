namespace TorvoNo.Contracts;

/// <summary>
/// Describes a USB device observed by the host.
/// </summary>
public sealed record UsbDeviceInfo
{
    /// <summary>
    /// Gets the device display name.
    /// </summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>
    /// Gets the device instance ID.
    /// </summary>
    public string DeviceId { get; init; } = string.Empty;

    /// <summary>
    /// Gets the manufacturer string, when available.
    /// </summary>
    public string Manufacturer { get; init; } = string.Empty;
}
