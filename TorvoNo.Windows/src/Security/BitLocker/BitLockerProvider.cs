/*
 * Queries the BitLocker WMI class for each encryptable volume's drive letter and protection
 * status, and maps that status to "Off", "On" or "Unknown". Any failure keeps the volumes gathered
 * so far.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Security.BitLocker;

[SupportedOSPlatform("windows")]
public sealed class BitLockerProvider
{
    public static BitLockerSnapshot GetBitLockerInfo()
    {
        var volumes = new List<BitLockerVolumeInfo>();

        // Failures yield the volumes collected so far, possibly none.
        try
        {
            using var searcher = new ManagementObjectSearcher(
                @"root\CIMV2\Security\MicrosoftVolumeEncryption",
                "SELECT DriveLetter, ProtectionStatus FROM Win32_EncryptableVolume");
            searcher.Options = WmiQueryOptions.Default;

            foreach (ManagementObject volume in searcher.Get())
            {
                // A missing ProtectionStatus defaults to 2, which MapProtectionStatus reports as
                // "Unknown". A missing drive letter becomes an empty string.
                volumes.Add(new BitLockerVolumeInfo
                {
                    DriveLetter = volume["DriveLetter"]?.ToString() ?? string.Empty,
                    ProtectionStatus = MapProtectionStatus(Convert.ToUInt32(volume["ProtectionStatus"] ?? 2u))
                });
            }
        }
        catch
        {
        }

        return new BitLockerSnapshot
        {
            Volumes = volumes
        };
    }

    /// <summary>
    /// Only 0 and 1 get a name; every other value, 2 included, maps to "Unknown".
    /// </summary>
    private static string MapProtectionStatus(uint status)
    {
        return status switch
        {
            0 => "Off",
            1 => "On",
            _ => "Unknown"
        };
    }
}
