/*
 * Checks that the TCP and UDP session providers list sockets the test itself opens on loopback.
 * Each test binds to port 0 so the system picks a free port, reads that port back, and looks for a
 * matching entry in the provider's snapshot.
 */
using System.Net;
using System.Net.Sockets;
using TorvoNo.Windows.Network.TcpSessions;
using TorvoNo.Windows.Network.UdpSessions;

namespace TorvoNo.Tests.Windows;

public sealed class NetworkAndProcessTests
{
    [Fact]
    public void Tcp_sessions_show_an_open_loopback_connection()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        using var client = new TcpClient(AddressFamily.InterNetwork);
        client.Connect((IPEndPoint)listener.LocalEndpoint);
        // The accepted client stays open until the test ends, so neither end closes before the
        // snapshot is taken.
        using var accepted = listener.AcceptTcpClient();
        var local = (IPEndPoint)client.Client.LocalEndPoint!;

        var sessions = TcpSessionsProvider.GetTcpSessionsInfo().Sessions;

        // The remote port must be the listener's port, which picks out this one connection among
        // others on the machine.
        Assert.Contains(sessions, s => s.LocalAddress == "127.0.0.1" && s.LocalPort == local.Port
            && s.RemotePort == ((IPEndPoint)listener.LocalEndpoint).Port && s.State == "Established");
    }

    [Fact]
    public void Udp_listeners_show_a_bound_loopback_socket()
    {
        using var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        var port = ((IPEndPoint)socket.Client.LocalEndPoint!).Port;

        var listeners = UdpSessionsProvider.GetUdpSessionsInfo().Listeners;

        Assert.Contains(listeners, l => l.LocalAddress == "127.0.0.1" && l.LocalPort == port);
    }
}
