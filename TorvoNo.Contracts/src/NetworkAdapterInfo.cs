namespace TorvoNo.Contracts;

/// <summary>
/// Bir ağ bağdaştırıcısı hakkında bilgi.
/// </summary>
public sealed record NetworkAdapterInfo
{
    /// <summary>
    /// Ağ bağdaştırıcısının adı.
    /// </summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>
    /// MAC adresi.
    /// </summary>
    public string MacAddress { get; init; } = string.Empty;

    /// <summary>
    /// IP adresi.
    /// </summary>
    public string IpAddress { get; init; } = string.Empty;

    /// <summary>
    /// DHCP etkin mi?
    /// </summary>
    public bool DhcpEnabled { get; init; }

    /// <summary>
    /// Bit/sn cinsinden hız.
    /// </summary>
    public long SpeedBitsPerSecond { get; init; }
}
