/*
 * Reports whether WMI lists a docking station and returns the name and manufacturer of the first
 * one found. If the query returns no rows or throws, the result is a snapshot marked not present,
 * with its other fields left at their defaults.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.DockingStation;

[SupportedOSPlatform("windows")]
public sealed class DockingStationProvider
{
    public static DockingStationSnapshot GetDockingStationInfo()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name, Manufacturer FROM Win32_DockingStation");
            searcher.Options = WmiQueryOptions.Default;

            // Only the first row matters, and any further docking stations are ignored.
            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                return new DockingStationSnapshot
                {
                    IsPresent = true,
                    Name = obj["Name"]?.ToString() ?? string.Empty,
                    Manufacturer = obj["Manufacturer"]?.ToString() ?? string.Empty
                };
            }
        }
        catch
        {
        }

        return new DockingStationSnapshot { IsPresent = false };
    }
}
