/*
 * Immutable record of domain membership: a joined flag plus the domain name and workgroup as text.
 */
namespace TorvoNo.Contracts;

public sealed record DomainSnapshot
{
    public bool IsDomainJoined { get; init; }
    public string DomainName { get; init; } = string.Empty;
    public string Workgroup { get; init; } = string.Empty;
}
