/*
 * Builds a BiosSnapshot from the vendor, version and release date stored under the HKLM BIOS
 * registry key, plus the serial number from WMI's Win32_BIOS. A missing key or value, or a failed
 * or empty WMI query, leaves that field as an empty string.
 */
using Microsoft.Win32;
using System.Management;

namespace TorvoNo.Windows.Inventory.Bios;

using TorvoNo.Contracts;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class BiosProvider
{
    private const string BiosRegistryPath = @"HARDWARE\DESCRIPTION\System\BIOS";

    public static BiosSnapshot GetBiosInfo()
    {
        var bios = new BiosSnapshot();

        bios.Manufacturer = GetRegistryValue(BiosRegistryPath, "BIOSVendor");
        bios.Version = GetRegistryValue(BiosRegistryPath, "BIOSVersion");
        bios.ReleaseDate = GetRegistryValue(BiosRegistryPath, "BIOSReleaseDate");
        bios.SerialNumber = GetSerialNumber();

        return bios;
    }

    private static string GetRegistryValue(string path, string key)
    {
        // OpenSubKey returns null for a missing key, and the null-conditional chain turns that
        // into an empty string.
        using (var reg = Registry.LocalMachine.OpenSubKey(path))
        {
            return reg?.GetValue(key)?.ToString() ?? string.Empty;
        }
    }

    private static string GetSerialNumber()
    {
        try
        {
            using var search = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS");

            // Only the first Win32_BIOS instance is read.
            foreach (ManagementObject obj in search.Get())
            {
                return obj["SerialNumber"]?.ToString() ?? string.Empty;
            }
        }
        catch
        {   
            // WMI Win32_BIOS query can fail on VMs/locked-down images; treat as unknown serial.
        }

        return string.Empty;
    }
}
