/*
 * Looks for the markers in two WMI sources in order: first the BIOS version and manufacturer, then
 * the computer-system product version. The first hit returns a present snapshot named by the
 * version string, even when only the BIOS manufacturer matched. An exception in either query ends
 * the search with IsPresent false, so a failing BIOS query also skips the second source.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Virtualization.Proxmox;

[SupportedOSPlatform("windows")]
public sealed class ProxmoxProvider
{
    public static ProxmoxSnapshot GetProxmoxInfo()
    {
        try
        {
            using var searcher =
                new ManagementObjectSearcher("SELECT Version, Manufacturer FROM Win32_BIOS");

            searcher.Options = WmiQueryOptions.Default;

            foreach (ManagementObject obj in searcher.Get())
            {
                var version = obj["Version"]?.ToString() ?? string.Empty;
                var manufacturer = obj["Manufacturer"]?.ToString() ?? string.Empty;

                if (ContainsProxmoxMarker(version) || ContainsProxmoxMarker(manufacturer))
                {
                    return new ProxmoxSnapshot
                    {
                        IsPresent = true,
                        Name = version
                    };
                }
            }

            // Reached only when no BIOS row matched.
            using var systemSearcher =
                new ManagementObjectSearcher("SELECT Version FROM Win32_ComputerSystemProduct");

            systemSearcher.Options = WmiQueryOptions.Default;

            foreach (ManagementObject obj in systemSearcher.Get())
            {
                var version = obj["Version"]?.ToString() ?? string.Empty;

                if (ContainsProxmoxMarker(version))
                {
                    return new ProxmoxSnapshot
                    {
                        IsPresent = true,
                        Name = version
                    };
                }
            }
        }
        catch
        {
        }

        return new ProxmoxSnapshot
        {
            IsPresent = false
        };
    }

    /// <summary>
    /// True when value contains either marker in any casing; for example, "PVE-1.2" matches through
    /// the second test. Callers pass string.Empty in place of null.
    /// </summary>
    private static bool ContainsProxmoxMarker(string value)
    {
        return value.Contains("proxmox", StringComparison.OrdinalIgnoreCase) ||
               value.Contains("pve", StringComparison.OrdinalIgnoreCase);
    }
}
