/*
 * Collects the machine's domain name and, for each interface that is up, one entry per configured
 * DNS server address, and returns both in a DnsSnapshot.
 */
using TorvoNo.Contracts;
using System.Net.NetworkInformation;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Network.DNS;

[SupportedOSPlatform("windows")]
public sealed class DnsProvider
{
    public static DnsSnapshot GetDnsInfo()
    {
        var servers = new List<DnsServerInfo>();
        var domain = string.Empty;

        try
        {
            var props = IPGlobalProperties.GetIPGlobalProperties();
            domain = props.DomainName ?? string.Empty;

            // This is assigned after the domain, so a failure here keeps the domain but leaves
            // servers empty. A server used by two interfaces appears twice.
            servers = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().DnsAddresses
                    .Select(a => new DnsServerInfo
                    {
                        InterfaceName = n.Name,
                        ServerAddress = a.ToString()
                    }))
                .ToList();
        }
        catch
        {
            // ignore
        }

        return new DnsSnapshot { DomainName = domain, Servers = servers };
    }
}
