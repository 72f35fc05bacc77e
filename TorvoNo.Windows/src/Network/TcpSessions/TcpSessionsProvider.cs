/*
 * Lists the machine's active TCP connections with local and remote endpoints and the state name,
 * and returns an empty list if the query fails.
 */
using TorvoNo.Contracts;
using System.Net.NetworkInformation;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Network.TcpSessions;

[SupportedOSPlatform("windows")]
public sealed class TcpSessionsProvider
{
    public static TcpSessionsSnapshot GetTcpSessionsInfo()
    {
        var sessions = new List<TcpSessionInfo>();

        try
        {
            var props       = IPGlobalProperties.GetIPGlobalProperties();
            var connections = props.GetActiveTcpConnections();

            // State uses the TcpState enum name, for example "Established" or "TimeWait". Each
            // endpoint is split into an address string and a port.
            sessions = connections
                .Select(c => new TcpSessionInfo
                {
                    LocalAddress  = c.LocalEndPoint.Address.ToString(),
                    LocalPort     = c.LocalEndPoint.Port,
                    RemoteAddress = c.RemoteEndPoint.Address.ToString(),
                    RemotePort    = c.RemoteEndPoint.Port,
                    State         = c.State.ToString()
                })
                .ToList();
        }
        catch
        {
            // ignore
        }

        return new TcpSessionsSnapshot { Sessions = sessions };
    }
}
