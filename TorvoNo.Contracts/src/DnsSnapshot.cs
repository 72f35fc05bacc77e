/*
 * Immutable records holding the domain name and a list of DNS servers, each tied to the interface
 * that uses it.
 */
namespace TorvoNo.Contracts;

public sealed record DnsSnapshot
{
    public string DomainName { get; init; } = string.Empty;
    public IReadOnlyList<DnsServerInfo> Servers { get; init; } = [];
}

public sealed record DnsServerInfo
{
    public string InterfaceName { get; init; } = string.Empty;
    public string ServerAddress { get; init; } = string.Empty;
}
