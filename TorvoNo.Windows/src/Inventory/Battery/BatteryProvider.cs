/*
 * Reads the first battery that WMI reports through Win32_Battery, maps its status code to a name
 * and converts its charge and capacity values to ints. When there is no battery, or when the query
 * or a conversion throws, the result is a snapshot with IsPresent set to false.
 */
using TorvoNo.Contracts;
using System.Management;

namespace TorvoNo.Windows.Inventory.Battery;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class BatteryProvider
{
    public static BatterySnapshot GetBatteryInfo()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name, BatteryStatus, EstimatedChargeRemaining, DesignCapacity, FullChargeCapacity FROM Win32_Battery");
            searcher.Options = TorvoNo.Windows.Common.WmiQueryOptions.Default;

            // Only the first instance is used, because the return inside the loop stops
            // enumeration after one battery.
            foreach (ManagementObject mo in searcher.Get())
            {
                return new BatterySnapshot
                {
                    IsPresent = true,
                    Name = mo["Name"]?.ToString() ?? string.Empty,
                    Status = MapStatus(mo["BatteryStatus"]),
                    EstimatedChargeRemaining = ToInt(mo["EstimatedChargeRemaining"]),
                    DesignCapacity = ToInt(mo["DesignCapacity"]),
                    FullChargeCapacity = ToInt(mo["FullChargeCapacity"])
                };
            }
        }
        catch
        {
            // Win32_Battery is absent on desktops/VMs; fall through and report “no battery”.
        }

        return new BatterySnapshot { IsPresent = false };
    }

    /// <summary>
    /// A missing value maps to 0, so a zero capacity or charge can mean either unreported or
    /// actually zero. A value that Convert can't handle throws, and that falls through to the
    /// IsPresent false result.
    /// </summary>
    private static int ToInt(object value)
    {
        return value != null ? Convert.ToInt32(value) : 0;
    }

    private static string MapStatus(object value)
    {
        if (value == null)
            return "Unknown";

        // For example, BatteryStatus 2 becomes "OnAcLine". Codes outside 1 to 11 give "Unknown",
        // and so does null.
        return Convert.ToInt32(value) switch
        {
            1 => "Discharging",
            2 => "OnAcLine",
            3 => "FullyCharged",
            4 => "Low",
            5 => "Critical",
            6 => "Charging",
            7 => "ChargingAndHigh",
            8 => "ChargingAndLow",
            9 => "ChargingAndCritical",
            10 => "Undefined",
            11 => "PartiallyCharged",
            _ => "Unknown"
        };
    }
}
