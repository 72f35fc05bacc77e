/*
 * Lists sound devices from WMI with their name and manufacturer, mapping null properties to empty
 * strings. The catch-all returns whatever was collected, so an empty list can mean either no
 * devices or a failed query.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Sound;

[SupportedOSPlatform("windows")]
public sealed class SoundProvider
{
    public static SoundDevicesSnapshot GetSoundInfo()
    {
        var devices = new List<SoundDeviceInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name, Manufacturer FROM Win32_SoundDevice");
            // The options are applied before Get runs the query.
            searcher.Options = WmiQueryOptions.Default;

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                devices.Add(new SoundDeviceInfo
                {
                    Name = obj["Name"]?.ToString() ?? string.Empty,
                    Manufacturer = obj["Manufacturer"]?.ToString() ?? string.Empty
                });
            }
        }
        catch
        {
        }

        return new SoundDevicesSnapshot { Devices = devices };
    }
}
