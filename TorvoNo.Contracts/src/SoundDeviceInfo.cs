/*
 * Names one sound device and its manufacturer. Both default to empty strings when not set.
 */
namespace TorvoNo.Contracts;

public sealed record SoundDeviceInfo
{
    public string Name { get; init; } = string.Empty;

    public string Manufacturer { get; init; } = string.Empty;
}
