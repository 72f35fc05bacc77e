/*
 * Lists port connectors from WMI and gives each one a single display name taken from its reference
 * designators. An error ends the scan silently, and the connectors already found are returned.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Ports;

[SupportedOSPlatform("windows")]
public sealed class PortsProvider
{
    public static PortsSnapshot GetPortsInfo()
    {
        var ports = new List<PortInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT ExternalReferenceDesignator, InternalReferenceDesignator FROM Win32_PortConnector");
            searcher.Options = WmiQueryOptions.Default;

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                // The external label is preferred; connectors without one use the internal label.
                var name = obj["ExternalReferenceDesignator"]?.ToString() ?? string.Empty;
                // A whitespace-only external label also counts as missing. If both labels are
                // absent, the port is still listed, with an empty name.
                if (string.IsNullOrWhiteSpace(name))
                {
                    name = obj["InternalReferenceDesignator"]?.ToString() ?? string.Empty;
                }

                ports.Add(new PortInfo { Name = name });
            }
        }
        catch
        {
        }

        return new PortsSnapshot { Ports = ports };
    }
}
