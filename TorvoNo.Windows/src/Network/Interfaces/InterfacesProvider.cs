/*
 * Describes each interface that is up: name, MAC, first IPv4 address, IPv4 DHCP flag and link
 * speed in bits per second. Any exception while the list is built leaves the snapshot with an
 * empty list rather than a partial one.
 */
using TorvoNo.Contracts;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Network.Interfaces;

[SupportedOSPlatform("windows")]
public sealed class InterfacesProvider
{
    public static InterfacesSnapshot GetInterfacesInfo()
    {
        var interfaces = new List<NetworkAdapterInfo>();

        try
        {
            interfaces = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .Select(n => new NetworkAdapterInfo
                {
                    Name               = n.Name,
                    MacAddress         = n.GetPhysicalAddress().ToString(),
                    IpAddress          = GetPrimaryIpAddress(n),
                    DhcpEnabled        = GetDhcpEnabled(n),
                    SpeedBitsPerSecond = n.Speed
                })
                .ToList();
        }
        catch
        {
            // ignore, fall back to empty list.
        }

        return new InterfacesSnapshot { Interfaces = interfaces };
    }

    /// <summary>
    /// Returns the first IPv4 unicast address, or an empty string if the interface has none. IPv6
    /// addresses are skipped.
    /// </summary>
    private static string GetPrimaryIpAddress(NetworkInterface n)
    {
        var address = n.GetIPProperties()
            .UnicastAddresses
            .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);

        return address?.Address.ToString() ?? string.Empty;
    }

    private static bool GetDhcpEnabled(NetworkInterface n)
    {
        // Catches locally so an interface without IPv4 settings reports false instead of emptying
        // the whole list.
        try
        {
                return n.GetIPProperties().GetIPv4Properties().IsDhcpEnabled;
        }
        catch
        {
            return false;
        }
    }
}
