/*
 * Holds sound device entries. Devices starts as an empty list when the initializer leaves it out.
 */
using System.Collections.Generic;

namespace TorvoNo.Contracts;

public sealed record SoundDevicesSnapshot
{
    public IReadOnlyList<SoundDeviceInfo> Devices { get; init; } = [];
}
