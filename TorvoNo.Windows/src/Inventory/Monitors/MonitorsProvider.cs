/*
 * Lists desktop monitors from WMI, taking each row's name and manufacturer and turning null
 * properties into empty strings. Exceptions are swallowed, so a failed query returns the rows
 * already added, or an empty list.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Monitors;

[SupportedOSPlatform("windows")]
public sealed class MonitorsProvider
{
    public static MonitorsSnapshot GetMonitorsInfo()
    {
        var monitors = new List<MonitorInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name, MonitorManufacturer FROM Win32_DesktopMonitor");
            searcher.Options = WmiQueryOptions.Default;

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                monitors.Add(new MonitorInfo
                {
                    Name = obj["Name"]?.ToString() ?? string.Empty,
                    Manufacturer = obj["MonitorManufacturer"]?.ToString() ?? string.Empty
                });
            }
        }
        catch
        {
        }

        // The list itself is assigned to the snapshot's read-only collection property.
        return new MonitorsSnapshot { Monitors = monitors };
    }
}
