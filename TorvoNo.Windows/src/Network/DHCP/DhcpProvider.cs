/*
 * Lists each interface that is up, with whether IPv4 DHCP is on and its first DHCP server address,
 * and wraps them in a DhcpSnapshot. Failures never propagate: a failed per-interface probe reports
 * DHCP off, and any other failure gives an empty lease list.
 */
using TorvoNo.Contracts;
using System.Net.NetworkInformation;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Network.DHCP;

[SupportedOSPlatform("windows")]
public sealed class DhcpProvider
{
    public static DhcpSnapshot GetDhcpInfo()
    {
        var leases = new List<DhcpLeaseInfo>();

        // If enumeration fails part way, ToList never completes and leases stays the empty list
        // created above.
        try
        {
            leases = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .Select(n =>
                {
                    var props = n.GetIPProperties();
                    var dhcpEnabled = false;

                    // GetIPv4Properties can throw for an interface without IPv4; catching here
                    // keeps that interface in the list with DHCP reported off.
                    try
                    {
                        dhcpEnabled = props.GetIPv4Properties().IsDhcpEnabled;
                    }
                    catch
                    {
                        // ignore
                    }

                    // Only the first server is kept; an interface with none gets an empty string.
                    var dhcpServer = props.DhcpServerAddresses
                        .FirstOrDefault()?.ToString() ?? string.Empty;

                    return new DhcpLeaseInfo
                    {
                        InterfaceName        = n.Name,
                        IsDhcpEnabled        = dhcpEnabled,
                        DhcpServerAddress    = dhcpServer
                    };
                })
                .ToList();
        }
        catch
        {
            // ignore
        }

        return new DhcpSnapshot { Leases = leases };
    }
}
