/*
 * Flags a guest when any WMI computer-system row's manufacturer contains the expected vendor text,
 * case-insensitively, and returns that row's model as Name. Missing properties become empty
 * strings, which never match. Any query exception is swallowed and, like no match, gives IsPresent
 * false.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Virtualization.VMware;

[SupportedOSPlatform("windows")]
public sealed class VMwareProvider
{
    public static VMwareSnapshot GetVMwareInfo()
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

                if (manufacturer.Contains("VMware", StringComparison.OrdinalIgnoreCase))
                {
                    return new VMwareSnapshot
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

        // Name stays unset on this path.
        return new VMwareSnapshot
        {
            IsPresent = false
        };
    }
}
