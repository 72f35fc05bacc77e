/*
 * Builds one NetworkSnapshot by calling each network provider in turn, in the order written, on
 * the calling thread. It holds no state, so each call to GetNetwork takes a fresh reading.
 */
using TorvoNo.Contracts;
using TorvoNo.Windows.Network.ARP;
using TorvoNo.Windows.Network.DHCP;
using TorvoNo.Windows.Network.DNS;
using TorvoNo.Windows.Network.Interfaces;
using TorvoNo.Windows.Network.Overview;
using TorvoNo.Windows.Network.Routing;
using TorvoNo.Windows.Network.Shared;
using TorvoNo.Windows.Network.TcpSessions;
using TorvoNo.Windows.Network.UdpSessions;
using TorvoNo.Windows.Network.VPN;
using TorvoNo.Windows.Network.WiFi;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Network;

[SupportedOSPlatform("windows")]
public sealed class WindowsNetworkProvider : INetworkProvider
{
    public NetworkSnapshot GetNetwork()
    {
        // The DHCP, DNS, interface, overview, routing, share, session, VPN and Wi-Fi providers
        // each catch their own failures and return an empty or default snapshot. One failing
        // source therefore leaves the other sections filled.
        return new NetworkSnapshot
        {
            Interfaces     = InterfacesProvider.GetInterfacesInfo(),
            Routing        = RoutingProvider.GetRoutingInfo(),
            Dns            = DnsProvider.GetDnsInfo(),
            Dhcp           = DhcpProvider.GetDhcpInfo(),
            Vpn            = VpnProvider.GetVpnInfo(),
            WiFi           = WiFiProvider.GetWiFiInfo(),
            Overview       = OverviewProvider.GetOverviewInfo(),
            Arp            = ArpProvider.GetArpInfo(),
            TcpSessions    = TcpSessionsProvider.GetTcpSessionsInfo(),
            UdpSessions    = UdpSessionsProvider.GetUdpSessionsInfo(),
            Shared         = SharedProvider.GetSharedInfo()
        };
    }
}
