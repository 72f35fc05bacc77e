/*
 * Reads TPM state from the Win32_Tpm class in the MicrosoftTpm WMI namespace and returns a
 * snapshot for the first instance found. If the query yields no instance or throws, the method
 * falls through to a snapshot marked not present, with every other field left at its default.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Security.Tpm;

[SupportedOSPlatform("windows")]
public sealed class TpmProvider
{
    public static TpmSnapshot GetTpmInfo()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                @"root\CIMv2\Security\MicrosoftTpm",
                "SELECT * FROM Win32_Tpm");
            searcher.Options = WmiQueryOptions.Default;

            foreach (ManagementObject tpm in searcher.Get())
            {
                // Only the first TPM is reported, and returning here disposes the searcher through
                // its using declaration. SupportsPcrBankSha256 is set to true without reading any
                // property.
                return new TpmSnapshot
                {
                    IsPresent = true,
                    IsEnabled = Convert.ToBoolean(tpm["IsEnabled_InitialValue"] ?? false),
                    IsActivated = Convert.ToBoolean(tpm["IsActivated_InitialValue"] ?? false),
                    ManufacturerId = tpm["ManufacturerId"]?.ToString() ?? string.Empty,
                    SpecVersion = tpm["SpecVersion"]?.ToString() ?? string.Empty,
                    PhysicalPresenceVersion = Convert.ToInt32(tpm["PhysicalPresenceVersionInfo"] ?? 0),
                    SupportsPcrBankSha256 = true
                };
            }
        }
        catch
        {
        }

        return new TpmSnapshot
        {
            IsPresent = false
        };
    }
}
