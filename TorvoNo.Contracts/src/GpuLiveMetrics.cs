/*
 * Immutable GPU readings: VRAM and usage percent, temperature in Celsius and clock in MHz, each
 * nullable.
 */
namespace TorvoNo.Contracts;

public sealed record GpuLiveMetrics
{
    public required double? VramUsagePercent { get; init; }
    public required double? CurrentUsagePercent { get; init; }
    public required double? CurrentTemperatureCelsius { get; init; }
    public required double? CurrentClockMHz { get; init; }
}
