/*
 * Lists local UDP listener endpoints as address and port. There is no remote side, and any failure
 * gives an empty list.
 */
using TorvoNo.Contracts;
using System.Net.NetworkInformation;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Network.UdpSessions;

[SupportedOSPlatform("windows")]
public sealed class UdpSessionsProvider
{
    public static UdpSessionsSnapshot GetUdpSessionsInfo()
    {
        var listeners = new List<UdpSessionInfo>();

        try
        {
            var props = IPGlobalProperties.GetIPGlobalProperties();
            listeners = props.GetActiveUdpListeners()
                .Select(l => new UdpSessionInfo
                {
                    LocalAddress = l.Address.ToString(),
                    LocalPort    = l.Port
                })
                .ToList();
        }
        catch
        {
            // ignore
        }

        return new UdpSessionsSnapshot { Listeners = listeners };
    }
}
