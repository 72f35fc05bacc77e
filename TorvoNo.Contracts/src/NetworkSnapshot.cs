namespace TorvoNo.Contracts;

/// <summary>
/// Ağ ile ilgili tüm bilgiyi barındıran ana momenti.
/// </summary>
public sealed record NetworkSnapshot
{
    /// <summary>
    /// Ağ bağdaştırıcılarının durumu.
    /// </summary>
    public required InterfacesSnapshot Interfaces { get; init; }

    /// <summary>
    /// Yönlendirme tablosunun durumu.
    /// </summary>
    public required RoutingSnapshot Routing { get; init; }
    
    /// <summary>
    /// DNS durumu.
    /// </summary>
    public required DnsSnapshot Dns { get; init; }

    /// <summary>
    /// DHCP durumu.
    /// </summary>
    public required DhcpSnapshot Dhcp { get; init; }

    /// <summary>
    /// VPN durumu.
    /// </summary>
    public required VpnSnapshot Vpn { get; init; }

    /// <summary>
    /// Kablosuz ağ durumu.
    /// </summary>
    public required WiFiSnapshot WiFi { get; init; }

    /// <summary>
    /// Ağ genel durum özeti.
    /// </summary>
    public required OverviewSnapshot Overview { get; init; }

    /// <summary>
    /// ARP tablosu durumu.
    /// </summary>
    public required ArpSnapshot Arp { get; init; }

    /// <summary>
    /// TCP oturumları durumu.
    /// </summary>
    public required TcpSessionsSnapshot TcpSessions { get; init; }

    /// <summary>
    /// UDP oturumları durumu.
    /// </summary>
    public required UdpSessionsSnapshot UdpSessions { get; init; }

    /// <summary>
    /// Paylaşılan kaynaklar durumu.
    /// </summary>
    public required SharedSnapshot Shared { get; init; }
}
