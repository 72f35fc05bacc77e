/*
 * Assembles one live-metrics snapshot by calling the CPU, memory, GPU and storage readers once per
 * GetLiveMetrics call. Memory info and volumes are passed through as returned, while GPU sensors
 * and SMART records are copied field by field into the contract types. Nothing here catches
 * exceptions, so a failing reader makes GetLiveMetrics throw to its caller.
 */
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Inventory.Cpu;
using TorvoNo.Windows.Inventory.Gpu;
using TorvoNo.Windows.Inventory.Memory;
using TorvoNo.Windows.Storage;

namespace TorvoNo.Windows.LiveMetrics;

[SupportedOSPlatform("windows")]
public sealed class WindowsLiveMetricsProvider : ILiveMetricsProvider
{
    /// <summary>
    /// SMART health reuses the storage provider's SMART read, so both report the same devices.
    /// </summary>
    public LiveMetricsSnapshot GetLiveMetrics()
    {
        // The GPU sensors are read once, so all four GPU fields below come from the same object.
        // When no sensors come back, each GPU field is null rather than zero.
        var gpu = GpuSensorReader.GetPrimaryGpuSensors();

        // Initializer properties run in the order written: CPU usage, CPU temperature, memory,
        // volumes, then SMART. ToList builds the SMART list immediately.
        return new LiveMetricsSnapshot
        {
            Cpu = new CpuLiveMetrics
            {
                CurrentUsagePercent = CpuProvider.GetCurrentUsagePercent(),
                CurrentTemperatureCelsius = CpuProvider.GetCurrentTemperatureCelsius()
            },
            Memory = MemoryProvider.GetMemoryInfo(),
            Gpu = new GpuLiveMetrics
            {
                VramUsagePercent = gpu?.VramUsagePercent,
                CurrentUsagePercent = gpu?.CoreUsagePercent,
                CurrentTemperatureCelsius = gpu?.TemperatureCelsius,
                CurrentClockMHz = gpu?.CoreClockMHz
            },
            Volumes = WindowsStorageProvider.GetVolumes(),
            Smart = WindowsStorageProvider.GetSmartData()
                .Select(s => new SmartHealthInfo
                {
                    DeviceId = s.DeviceId,
                    IsHealthy = s.IsHealthy,
                    TemperatureCelsius = s.TemperatureCelsius,
                    PowerOnHours = s.PowerOnHours,
                    ReallocatedSectors = s.ReallocatedSectors,
                    PendingSectors = s.PendingSectors,
                    UncorrectableErrors = s.UncorrectableErrors,
                    WearLevel = s.WearLevel
                })
                .ToList()
        };
    }
}
