/*
 * Queries WMI for IEEE 1394 controllers and turns the first row into a snapshot with IsPresent set
 * to true. The query and the enumeration sit inside a catch-all, so an error cannot be told apart
 * from having no controller.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Ieee1394;

[SupportedOSPlatform("windows")]
public sealed class Ieee1394Provider
{
    /// <summary>
    /// Reports only the first 1394 controller; no rows or a failed query reads as not present.
    /// </summary>
    public static Ieee1394Snapshot GetIeee1394Info()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name FROM Win32_1394Controller");
            searcher.Options = WmiQueryOptions.Default;

            // Returning from inside the loop stops after the first row, and the using declaration
            // disposes the searcher on that exit.
            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                return new Ieee1394Snapshot
                {
                    IsPresent = true,
                    Name = obj["Name"]?.ToString() ?? string.Empty
                };
            }
        }
        catch
        {
        }

        return new Ieee1394Snapshot { IsPresent = false };
    }
}
