/*
 * Immutable summary of one certificate: subject, issuer, thumbprint, expiry and whether a private
 * key is held.
 */
namespace TorvoNo.Contracts;

public sealed record CertificateInfo
{
    public string Subject { get; init; } = string.Empty;
    public string Issuer { get; init; } = string.Empty;
    public string Thumbprint { get; init; } = string.Empty;
    public DateTimeOffset NotAfter { get; init; }
    public bool HasPrivateKey { get; init; }
}
