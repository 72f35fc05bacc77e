/*
 * Lists Plug and Play entities whose device instance id begins with USB, recording the name, id
 * and manufacturer of each. Errors are swallowed, and the partial list is returned.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.UsbDevices;

[SupportedOSPlatform("windows")]
public sealed class UsbDevicesProvider
{
    public static UsbDevicesSnapshot GetUsbDevicesInfo()
    {
        var devices = new List<UsbDeviceInfo>();

        try
        {
            // Matches on the instance id prefix, so hubs and host-side USB nodes are listed too.
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name, PNPDeviceID, Manufacturer FROM Win32_PnPEntity WHERE PNPDeviceID LIKE 'USB%'");
            searcher.Options = WmiQueryOptions.Default;

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                // Each row becomes one entry with no de-duplication, so the number of entries
                // matches the number of rows WMI returned before any error.
                devices.Add(new UsbDeviceInfo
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

        return new UsbDevicesSnapshot { Devices = devices };
    }
}
