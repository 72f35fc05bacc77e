/*
 * Lists Plug and Play entities whose device instance id starts with PCI, keeping the name, id and
 * manufacturer of each. A catch-all stops the enumeration at the first error and returns what was
 * gathered so far.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.PciDevices;

[SupportedOSPlatform("windows")]
public sealed class PciDevicesProvider
{
    public static PciDevicesSnapshot GetPciDevicesInfo()
    {
        var devices = new List<PciDeviceInfo>();

        try
        {
            // In WQL's LIKE, % is the wildcard, so 'PCI%' matches any id that begins with those
            // three letters.
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name, PNPDeviceID, Manufacturer FROM Win32_PnPEntity WHERE PNPDeviceID LIKE 'PCI%'");
            searcher.Options = WmiQueryOptions.Default;

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                devices.Add(new PciDeviceInfo
                {
                    Name = obj["Name"]?.ToString() ?? string.Empty,
                    DeviceId = obj["PNPDeviceID"]?.ToString() ?? string.Empty,
                    Manufacturer = obj["Manufacturer"]?.ToString() ?? string.Empty
                });
            }
        }
        catch
        {
        }

        return new PciDevicesSnapshot { Devices = devices };
    }
}
