/*
 * Detects a guest from WMI computer-system rows, where either the manufacturer marker or the model
 * marker is enough, unlike the Hyper-V check, which needs both. The first matching row returns
 * IsPresent true with its model as Name. No rows, no match or a WMI exception returns IsPresent
 * false.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Virtualization.VirtualBox;

[SupportedOSPlatform("windows")]
public sealed class VirtualBoxProvider
{
    public static VirtualBoxSnapshot GetVirtualBoxInfo()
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

                // A row with an empty manufacturer can still match on its model alone.
                if (manufacturer.Contains("innotek", StringComparison.OrdinalIgnoreCase) ||
                    model.Contains("VirtualBox", StringComparison.OrdinalIgnoreCase))
                {
                    return new VirtualBoxSnapshot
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

        return new VirtualBoxSnapshot
        {
            IsPresent = false
        };
    }
}
