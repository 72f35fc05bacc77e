/*
 * Lists the system drivers reported by Win32_SystemDriver, using the searcher's default namespace,
 * and copies five string properties for each driver. A query or read failure stops the loop
 * without error, so the snapshot holds the drivers read so far.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Software.Drivers;

[SupportedOSPlatform("windows")]
public sealed class DriversProvider
{
    public static DriversSnapshot GetDriversInfo()
    {
        var drivers = new List<DriverInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name, DisplayName, State, StartMode, PathName FROM Win32_SystemDriver");
            searcher.Options = WmiQueryOptions.Default;

            foreach (ManagementBaseObject driver in searcher.Get())
            {
                // Null properties become empty strings, so no field of DriverInfo is null.
                drivers.Add(new DriverInfo
                {
                    Name = driver["Name"]?.ToString() ?? string.Empty,
                    DisplayName = driver["DisplayName"]?.ToString() ?? string.Empty,
                    State = driver["State"]?.ToString() ?? string.Empty,
                    StartMode = driver["StartMode"]?.ToString() ?? string.Empty,
                    PathName = driver["PathName"]?.ToString() ?? string.Empty
                });
            }
        }
        catch
        {
        }

        return new DriversSnapshot
        {
            Drivers = drivers
        };
    }
}
