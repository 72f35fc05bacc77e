/*
 * Groups device health records. Devices starts as an empty list when the initializer leaves it
 * out.
 */
using System.Collections.Generic;

namespace TorvoNo.Contracts;

public sealed record SmartHealthSnapshot
{
    public IReadOnlyList<SmartHealthInfo> Devices { get; init; } = [];
}
