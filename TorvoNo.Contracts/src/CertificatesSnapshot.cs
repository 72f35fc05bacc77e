/*
 * Holds a list of certificate summaries that defaults to empty when not set.
 */
namespace TorvoNo.Contracts;

public sealed record CertificatesSnapshot
{
    public IReadOnlyList<CertificateInfo> Certificates { get; init; } = [];
}
