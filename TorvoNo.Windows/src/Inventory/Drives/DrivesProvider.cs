/*
 * Lists physical disk drives from Win32_DiskDrive, giving each one's model name and size in bytes.
 * A failure partway through keeps the drives already added, and a total failure returns an empty
 * list rather than throwing.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Drives;

[SupportedOSPlatform("windows")]
public sealed class DrivesProvider
{
    public static DrivesSnapshot GetDrivesInfo()
    {
        var drives = new List<DriveEntry>();

        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Model, Size FROM Win32_DiskDrive");
            searcher.Options = WmiQueryOptions.Default;

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                // A missing Size reads as 0 bytes, so the drive is still listed.
                drives.Add(new DriveEntry
                {
                    Name = obj["Model"]?.ToString() ?? string.Empty,
                    CapacityBytes = Convert.ToInt64(obj["Size"] ?? 0L)
                });
            }
        }
        catch
        {
        }

        return new DrivesSnapshot { Drives = drives };
    }
}
