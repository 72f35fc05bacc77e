/*
 * Reads the IPv4 route table through WMI and copies destination, mask, next hop, interface index
 * and first metric into a RoutingSnapshot.
 */
using TorvoNo.Contracts;
using System.Management;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Network.Routing;

[SupportedOSPlatform("windows")]
public sealed class RoutingProvider
{
    public static RoutingSnapshot GetRoutingInfo()
    {
        var routes = new List<RouteInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT Destination, Mask, NextHop, InterfaceIndex, Metric1 FROM Win32_IP4RouteTable");
            searcher.Options = TorvoNo.Windows.Common.WmiQueryOptions.Default;
            foreach (ManagementObject obj in searcher.Get())
            {
                // Missing text columns become empty strings and missing numbers become 0. Rows are
                // added one at a time, so if a later row throws, the routes added before it are
                // still returned.
                routes.Add(new RouteInfo
                {
                    Destination    = obj["Destination"]?.ToString() ?? string.Empty,
                    Mask           = obj["Mask"]?.ToString() ?? string.Empty,
                    NextHop        = obj["NextHop"]?.ToString() ?? string.Empty,
                    InterfaceIndex = Convert.ToInt32(obj["InterfaceIndex"] ?? 0),
                    Metric         = Convert.ToInt32(obj["Metric1"] ?? 0)
                });
            }
        }
        catch
        {
            // ignore
        }

        return new RoutingSnapshot { Routes = routes };
    }
}
