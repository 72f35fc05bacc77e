/*
 * Reads ACPI thermal zone temperatures from the WMI root\WMI namespace and turns each zone into a
 * Celsius sensor entry labelled by its instance name. Any WMI failure is swallowed, so callers get
 * the sensors collected before it, possibly none.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Cpu;

/// <summary>
/// ACPI thermal zone temperature fallback.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class AcpiTemperatureProvider
{
    public static TemperatureSnapshot GetTemperatureInfo()
    {
        var sensors = new List<TemperatureSensorInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher(
                @"root\WMI",
                "SELECT * FROM MSAcpi_ThermalZoneTemperature");
            searcher.Options = WmiQueryOptions.Default;

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                var kelvinTimes10 = Convert.ToDouble(obj["CurrentTemperature"] ?? 0d);
                // The raw value is treated as tenths of a kelvin: 3032 becomes 303.2 K, about
                // 30.05 °C before rounding to one decimal. A missing value reads as 0 and gives
                // -273.15.
                var celsius = kelvinTimes10 / 10.0 - 273.15;

                sensors.Add(new TemperatureSensorInfo
                {
                    Name = obj["InstanceName"]?.ToString() ?? "ThermalZone",
                    TemperatureCelsius = Math.Round(celsius, 1),
                    Source = "ACPI ThermalZone"
                });
            }
        }
        catch
        {
        }

        return new TemperatureSnapshot { Sensors = sensors };
    }
}
