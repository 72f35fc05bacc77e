/*
 * Immutable list of sensor readings, empty rather than null by default.
 */
namespace TorvoNo.Contracts;

public sealed record TemperatureSnapshot
{
    public IReadOnlyList<TemperatureSensorInfo> Sensors { get; init; } = [];
}
