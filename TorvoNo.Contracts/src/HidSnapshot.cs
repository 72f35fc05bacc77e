namespace TorvoNo.Contracts;

/// <summary>
/// All HID input/output devices currently visible to the system.
/// </summary>
public sealed record HidSnapshot
{
    /// <summary>Connected HID devices.</summary>
    public IReadOnlyList<HidDeviceInfo> Devices { get; init; } = [];
}
