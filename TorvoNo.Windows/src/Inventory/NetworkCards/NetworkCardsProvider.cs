/*
 * Lists physical network adapters by name from a single WMI query, putting an empty string in
 * place of a missing name. Errors are swallowed, and any cards collected before the failure are
 * still returned.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.NetworkCards;

[SupportedOSPlatform("windows")]
public sealed class NetworkCardsProvider
{
    public static NetworkCardsSnapshot GetNetworkCardsInfo()
    {
        var cards = new List<NetworkCardInfo>();

        try
        {
            // PhysicalAdapter filters out virtual adapters such as loopback and VPN miniports.
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name FROM Win32_NetworkAdapter WHERE PhysicalAdapter = True");
            searcher.Options = WmiQueryOptions.Default;

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                cards.Add(new NetworkCardInfo
                {
                    Name = obj["Name"]?.ToString() ?? string.Empty
                });
            }
        }
        catch
        {
        }

        // An empty list means either that nothing matched or that the query failed before any row
        // was read.
        return new NetworkCardsSnapshot { NetworkCards = cards };
    }
}
