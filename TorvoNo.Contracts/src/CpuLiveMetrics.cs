/*
 * Current CPU usage percentage plus a temperature reading that may be null.
 */
namespace TorvoNo.Contracts;

public sealed record CpuLiveMetrics
{
    public double CurrentUsagePercent { get; init; }
    public double? CurrentTemperatureCelsius { get; init; }
}
