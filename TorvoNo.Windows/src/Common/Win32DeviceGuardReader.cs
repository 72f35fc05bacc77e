/*
 * Reads the first Win32_DeviceGuard instance from WMI. It returns that instance's
 * virtualization-based security status, its code integrity status and four security-property
 * arrays, with the first flag set to true. If no instance exists or any exception occurs, the
 * result has false, zero statuses and empty arrays.
 */
using System.Management;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Common
{
    [SupportedOSPlatform("windows")]
    internal static class Win32DeviceGuardReader
    {
        public static Win32DeviceGuardInfo Query()
        {
            try
            {
                using var searcher = new ManagementObjectSearcher(
                    "root\\Microsoft\\Windows\\DeviceGuard",
                    "SELECT VirtualizationBasedSecurityStatus, CodeIntegrityPolicyEnforcementStatus, AvailableSecurityProperties, RequiredSecurityProperties, SecurityServicesConfigured, SecurityServicesRunning FROM Win32_DeviceGuard");

                // Bounds the query with a 10-second timeout, so an unresponsive WMI service cannot
                // block indefinitely.
                searcher.Options = WmiQueryOptions.Default;

                using var results = searcher.Get();
                foreach (ManagementObject obj in results)
                {
                    // Disposes the object even though the loop returns on its first pass.
                    using var _ = obj;
                    // Only the first instance is used. A null status becomes 0, and a property
                    // that is not a ushort array becomes an empty array.
                    return new Win32DeviceGuardInfo(
                        true,
                        Convert.ToUInt32(obj["VirtualizationBasedSecurityStatus"] ?? 0u),
                        Convert.ToUInt32(obj["CodeIntegrityPolicyEnforcementStatus"] ?? 0u),
                        obj["AvailableSecurityProperties"] as ushort[] ?? Array.Empty<ushort>(),
                        obj["RequiredSecurityProperties"] as ushort[] ?? Array.Empty<ushort>(),
                        obj["SecurityServicesConfigured"] as ushort[] ?? Array.Empty<ushort>(),
                        obj["SecurityServicesRunning"] as ushort[] ?? Array.Empty<ushort>());
                }
            }
            catch
            {
            }

            // The same fallback covers both an empty result set and a swallowed exception.
            return new Win32DeviceGuardInfo(false, 0, 0, Array.Empty<ushort>(), Array.Empty<ushort>(), Array.Empty<ushort>(), Array.Empty<ushort>());
        }
    }
}
