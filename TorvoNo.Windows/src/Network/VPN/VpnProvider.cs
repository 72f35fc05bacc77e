/*
 * Treats every PPP or tunnel interface as a VPN connection and reports its name, type, operational
 * status and first IPv4 address. Unlike the DHCP, DNS and interface providers, it does not filter
 * on status, so down connections are listed too.
 */
using TorvoNo.Contracts;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Network.VPN;

[SupportedOSPlatform("windows")]
public sealed class VpnProvider
{
    public static VpnSnapshot GetVpnInfo()
    {
        var connections = new List<VpnConnectionInfo>();

        try
        {
            connections = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ppp
                         || n.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                .Select(n => new VpnConnectionInfo
                {
                    Name             = n.Name,
                    InterfaceType    = n.NetworkInterfaceType.ToString(),
                    Status           = n.OperationalStatus.ToString(),
                    IpAddress        = n.GetIPProperties().UnicastAddresses
                        .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                        ?.Address.ToString() ?? string.Empty
                })
                .ToList();
        }
        catch
        {
            // ignore
        }

        return new VpnSnapshot { Connections = connections };
    }
}
