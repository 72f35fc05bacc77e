/*
 * One sensor reading; all three values must be set at construction.
 */
namespace TorvoNo.Contracts;

public sealed record TemperatureSensorInfo
{
    public required string Name { get; init; }
    public required double TemperatureCelsius { get; init; }
    public required string Source { get; init; }
}
