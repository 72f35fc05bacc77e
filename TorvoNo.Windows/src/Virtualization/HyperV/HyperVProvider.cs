/*
 * Detects whether Windows runs as a guest of the hypervisor this provider targets by reading the
 * computer system's manufacturer and model through WMI. The first row whose manufacturer and model
 * both contain the expected text gives a present snapshot named by the model. No match, or any WMI
 * exception, gives a snapshot with IsPresent false and no Name set.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Virtualization.HyperV;

[SupportedOSPlatform("windows")]
public sealed class HyperVProvider
{
    public static HyperVSnapshot GetHyperVInfo()
    {
        try
        {
            using var searcher =
                new ManagementObjectSearcher(
                    "SELECT Manufacturer, Model FROM Win32_ComputerSystem");

            searcher.Options = WmiQueryOptions.Default;

            using var results = searcher.Get();
            foreach (ManagementObject obj in results)
            {
                // Disposes each row when the loop moves on or returns early.
                using var _ = obj;
                var manufacturer = obj["Manufacturer"]?.ToString() ?? string.Empty;
                var model = obj["Model"]?.ToString() ?? string.Empty;

                // Both tests must pass, and each is case-insensitive, so the manufacturer text
                // alone is not enough.
                if (
                    manufacturer.Contains("Microsoft Corporation", StringComparison.OrdinalIgnoreCase)
                    &&
                    model.Contains("Virtual Machine", StringComparison.OrdinalIgnoreCase))
                {
                    return new HyperVSnapshot
                    {
                        IsPresent = true,
                        Name = model
                    };
                }
            }
        }
        catch
        {
            // ignorujemy problemy WMI
        }

        return new HyperVSnapshot
        {
            IsPresent = false
        };
    }
}
