/*
 * Immutable record of current CPU, memory, GPU, volume and SMART readings; every member has a
 * default, so an empty initializer gives a usable object.
 */
namespace TorvoNo.Contracts;

public sealed record LiveMetricsSnapshot
{
    public CpuLiveMetrics Cpu { get; init; } = new();
    public MemorySnapshot Memory { get; init; } = new();
    /// <summary>
    /// All four GPU readings start as null, so a default snapshot reports no value instead of zero.
    /// </summary>
    public GpuLiveMetrics Gpu { get; init; } = new()
    {
        VramUsagePercent = null,
        CurrentUsagePercent = null,
        CurrentTemperatureCelsius = null,
        CurrentClockMHz = null,
    };
    public IReadOnlyList<VolumeSnapshot> Volumes { get; init; } = [];
    public IReadOnlyList<SmartHealthInfo> Smart { get; init; } = [];
}
