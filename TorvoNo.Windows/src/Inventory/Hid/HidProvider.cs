/*
 * Lists HID-class Plug and Play devices by name through a single WMI query. Any failure during the
 * query or the enumeration is swallowed, so the caller receives whatever devices were gathered
 * before it, possibly none.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Hid;

[SupportedOSPlatform("windows")]
public sealed class HidProvider
{
    public static HidSnapshot GetHidInfo()
    {
        var devices = new List<HidDeviceInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name FROM Win32_PnPEntity WHERE PNPClass = 'HIDClass'");
            searcher.Options = WmiQueryOptions.Default;

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                devices.Add(new HidDeviceInfo
                {
                    Name = obj["Name"]?.ToString() ?? string.Empty
                });
            }
        }
        catch
        {
        }

        // An empty list can mean either that no device matched or that the query failed before any
        // row was read.
        return new HidSnapshot { Devices = devices };
    }
}
