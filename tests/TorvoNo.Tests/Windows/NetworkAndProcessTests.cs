using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using TorvoNo.Windows.Network.TcpSessions;
using TorvoNo.Windows.Network.UdpSessions;
using TorvoNo.Windows.Processes;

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
        using var accepted = listener.AcceptTcpClient();
        var local = (IPEndPoint)client.Client.LocalEndPoint!;

        var sessions = TcpSessionsProvider.GetTcpSessionsInfo().Sessions;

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

    [Fact]
    public void The_process_list_holds_this_process_with_its_id_and_name()
    {
        using var self = Process.GetCurrentProcess();

        var processes = new WindowsProcessProvider().GetProcesses();

        var entry = Assert.Single(processes, p => p.ProcessId == Environment.ProcessId);
        Assert.Equal(self.ProcessName, entry.Name);
        Assert.True(entry.WorkingSetBytes > 0);
    }
}
