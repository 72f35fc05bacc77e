namespace TorvoNo.Contracts;

/// <summary>
/// A single HID input/output device descriptor.
/// </summary>
public sealed record HidDeviceInfo
{
    /// <summary>Device friendly name / description (e.g. "HID Keyboard Device", "HP Wireless Mouse").</summary>
    public string Name { get; init; } = string.Empty;
}
