/*
 * Immutable records of ARP table rows, each pairing an IP address with a MAC address, its
 * interface address and entry type, all kept as text.
 */
namespace TorvoNo.Contracts;

public sealed record ArpSnapshot
{
    public IReadOnlyList<ArpEntryInfo> Entries { get; init; } = [];
}

public sealed record ArpEntryInfo
{
    public string InterfaceAddress { get; init; } = string.Empty;
    public string IpAddress { get; init; } = string.Empty;
    public string MacAddress { get; init; } = string.Empty;
    public string Type { get; init; } = string.Empty;
}
