/*
 * Reads clock, load, VRAM and temperature for the first GPU in the shared hardware monitor
 * instance. Access goes through the accessor's update lock with a timeout, so a busy or absent
 * monitor returns null instead of blocking.
 */
using TorvoNo.Windows.Common;
using System.Runtime.Versioning;
using LibreHardwareMonitor.Hardware;

namespace TorvoNo.Windows.Inventory.Gpu;

/// <summary>
/// GPU datasi uchun LibreHardwareMonitorLib ni o'qiydi.
/// </summary>
[SupportedOSPlatform("windows")]
internal static class GpuSensorReader
{
    /// <summary>
    /// Every field is nullable because a GPU may expose no sensor of the requested type.
    /// </summary>
    public readonly record struct GpuSensorData(
        double? CoreClockMHz,
        double? CoreUsagePercent,
        double? VramUsedMb,
        double? VramTotalMb,
        double? VramUsagePercent,
        double? TemperatureCelsius);

    public static GpuSensorData? GetPrimaryGpuSensors()
    {
        var computer = HardwareMonitorAccessor.Instance;
        if (computer is null)
            return null;

        // If the lock cannot be taken within the timeout, the method gives up here. Exit is only
        // reached after a successful TryEnter.
        if (!Monitor.TryEnter(
                HardwareMonitorAccessor.UpdateLock,
                HardwareMonitorAccessor.LockTimeout))
            return null;

        try
        {
            // Only the first GPU-type hardware is updated and read. The finally block still
            // releases the lock after this early return.
            foreach (var hw in computer.Hardware)
            {
                if (!IsGpu(hw.HardwareType))
                    continue;

                hw.Update();
                return ReadSensors(hw);
            }
        }
        catch
        {
        }
        finally
        {
            Monitor.Exit(HardwareMonitorAccessor.UpdateLock);
        }

        return null;
    }

    private static bool IsGpu(HardwareType type) =>
        type is HardwareType.GpuNvidia or HardwareType.GpuAmd or HardwareType.GpuIntel;

    private static GpuSensorData ReadSensors(IHardware gpu)
    {
        var coreClock = FindSensor(gpu, SensorType.Clock, "GPU Core");
        var coreLoad = FindSensor(gpu, SensorType.Load, "GPU Core");
        var vramUsedMb = FindSensor(gpu, SensorType.SmallData, "GPU Memory Used");
        var vramTotalMb = FindSensor(gpu, SensorType.SmallData, "GPU Memory Total");
        var vramLoad = FindSensor(gpu, SensorType.Load, "GPU Memory");
        var temp = FindSensor(gpu, SensorType.Temperature, "GPU Core");

        return new GpuSensorData(coreClock, coreLoad, vramUsedMb, vramTotalMb, vramLoad, temp);
    }

    /// <summary>
    /// Looks among sensors of the given type that have a value and prefers one whose name matches
    /// exactly, ignoring case. Otherwise it uses the first such sensor, and with none it returns
    /// null. Values are rounded to one decimal, so 1234.56 becomes 1234.6.
    /// </summary>
    private static double? FindSensor(
        IHardware hardware,
        SensorType type,
        string preferredName)
    {
        ISensor? fallback = null;

        foreach (var sensor in hardware.Sensors)
        {
            if (sensor.SensorType != type) continue;
            if (sensor.Value is null) continue;

            if (string.Equals(sensor.Name, preferredName, StringComparison.OrdinalIgnoreCase))
                return Math.Round(sensor.Value.Value, 1);

            fallback ??= sensor;
        }

        return fallback?.Value is { } v ? Math.Round(v, 1) : null;
    }
}
