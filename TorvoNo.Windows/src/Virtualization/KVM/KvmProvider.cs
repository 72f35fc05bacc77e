/*
 * Reports a guest when any WMI computer-system row's manufacturer contains the expected emulator
 * text. The model is not tested, only copied into Name. Query exceptions are swallowed, so callers
 * get IsPresent false both when nothing matches and when WMI fails.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Virtualization.KVM;

[SupportedOSPlatform("windows")]
public sealed class KvmProvider
{
    public static KvmSnapshot GetKvmInfo()
    {
        try
        {
            using var searcher =
                new ManagementObjectSearcher("SELECT Manufacturer, Model FROM Win32_ComputerSystem");

            searcher.Options = WmiQueryOptions.Default;

            foreach (ManagementObject obj in searcher.Get())
            {
                var manufacturer = obj["Manufacturer"]?.ToString() ?? string.Empty;
                var model = obj["Model"]?.ToString() ?? string.Empty;

                // The match is case-insensitive, so any casing of the marker counts.
                if (manufacturer.Contains("QEMU", StringComparison.OrdinalIgnoreCase))
                {
                    return new KvmSnapshot
                    {
                        IsPresent = true,
                        Name = model
                    };
                }
            }
        }
        catch
        {
        }

        return new KvmSnapshot
        {
            IsPresent = false
        };
    }
}
