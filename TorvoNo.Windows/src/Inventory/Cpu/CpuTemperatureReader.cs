/*
 * Reads the CPU temperature from the shared LibreHardwareMonitor instance held by
 * HardwareMonitorAccessor, holding its update lock during the hardware refresh. It returns null
 * when the instance is missing, when the lock isn't acquired within the timeout, when no CPU or
 * temperature sensor is found, or when the read throws.
 */
using LibreHardwareMonitor.Hardware;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Cpu;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
internal static class CpuTemperatureReader
{
    public static double? GetCpuTemperatureCelsius()
    {
        var computer = HardwareMonitorAccessor.Instance;
        if (computer == null) return null;

        // TryEnter sits before the try block, so the finally calls Monitor.Exit only when the lock
        // was actually taken.
        if (!Monitor.TryEnter(HardwareMonitorAccessor.UpdateLock, HardwareMonitorAccessor.LockTimeout))
            return null;
        try
        {
            // Only the first CPU hardware entry is refreshed and read.
            foreach (var hardware in computer.Hardware)
            {
                if (hardware.HardwareType != HardwareType.Cpu) continue;

                hardware.Update();
                return PickTemperature(hardware);
            }
        }
        catch
        {
            // Temperature lookup failed on some hardware/driver combinations; surface null to caller.
        }
        finally
        {
            Monitor.Exit(HardwareMonitorAccessor.UpdateLock);
        }
        return null;
    }

    /// <summary>
    /// A sensor whose name contains Package, Tctl or Tdie wins immediately. Otherwise the first
    /// temperature sensor with a value is used, rounded to one decimal. For example, "Core #1" at
    /// 54.27 followed by "CPU Package" at 61.04 gives 61.0, while "Core #1" alone gives 54.3.
    /// </summary>
    private static double? PickTemperature(IHardware cpu)
    {
        ISensor? preferred = null;

        foreach (var sensor in cpu.Sensors)
        {
            if (sensor.SensorType != SensorType.Temperature) continue;
            if (sensor.Value == null) continue;

            var name = sensor.Name ?? string.Empty;
            if (name.Contains("Package", StringComparison.OrdinalIgnoreCase)
                || name.Contains("Tctl", StringComparison.OrdinalIgnoreCase)
                || name.Contains("Tdie", StringComparison.OrdinalIgnoreCase))
            {
                return Math.Round(sensor.Value.Value, 1);
            }

            preferred ??= sensor;
        }

        return preferred?.Value is { } fallback ? Math.Round(fallback, 1) : null;
    }
}
