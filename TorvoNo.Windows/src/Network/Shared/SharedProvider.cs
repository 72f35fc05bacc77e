/*
 * Reports the machine's shares and its mapped network drives, each from its own WMI query. The two
 * lists are built independently, each with its own catch, so a failing query empties only its own
 * list.
 */
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;
using System.Management;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Network.Shared;

[SupportedOSPlatform("windows")]
public sealed class SharedProvider
{
    public static SharedSnapshot GetSharedInfo()
    {
        return new SharedSnapshot
        {
            SharedFolders = GetSharedFolders(),
            MappedDrives  = GetMappedDrives()
        };
    }

    private static List<SharedFolderInfo> GetSharedFolders()
    {
        var list = new List<SharedFolderInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Share");
            searcher.Options = WmiQueryOptions.Default;
            foreach (ManagementObject obj in searcher.Get())
            {
                var name = obj["Name"]?.ToString() ?? string.Empty;
                // A missing AllowMaximum counts as unlimited, which leaves MaximumAllowed null.
                // Only a false value reads the MaximumAllowed column.
                var unlimited = Convert.ToBoolean(obj["AllowMaximum"] ?? true);

                list.Add(new SharedFolderInfo
                {
                    Name           = name,
                    Path           = obj["Path"]?.ToString() ?? string.Empty,
                    Description    = obj["Description"]?.ToString() ?? string.Empty,
                    Type           = MapShareType(Convert.ToUInt32(obj["Type"] ?? 0u) & 0x7FFFFFFF),
                    IsHidden       = name.EndsWith('$'),
                    MaximumAllowed = unlimited ? null : Convert.ToUInt32(obj["MaximumAllowed"] ?? 0u)
                });
            }
        }
        catch
        {
            // ignore
        }

        return list;
    }

    private static List<MappedDriveInfo> GetMappedDrives()
    {
        var list = new List<MappedDriveInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_MappedLogicalDisk");
            searcher.Options = WmiQueryOptions.Default;
            foreach (ManagementObject obj in searcher.Get())
            {
                // Name supplies the drive letter and ProviderName the remote path. Each listed
                // drive is marked connected.
                list.Add(new MappedDriveInfo
                {
                    DriveLetter  = obj["Name"]?.ToString() ?? string.Empty,
                    RemotePath   = obj["ProviderName"]?.ToString() ?? string.Empty,
                    FileSystem   = obj["FileSystem"]?.ToString() ?? string.Empty,
                    IsConnected  = true
                });
            }
        }
        catch
        {
            // ignore
        }

        return list;
    }

    /// <summary>
    /// Any value above 3 after masking maps to "Unknown".
    /// </summary>
    private static string MapShareType(uint type) => type switch
    {
        0 => "Disk",
        1 => "Print Queue",
        2 => "Device",
        3 => "IPC",
        _ => "Unknown"
    };
}
