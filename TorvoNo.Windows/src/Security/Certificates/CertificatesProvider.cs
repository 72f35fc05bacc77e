/*
 * Copies each certificate's subject, issuer, thumbprint, expiry and private-key flag into plain
 * records, opening the store read-only.
 */
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Security.Certificates;

[SupportedOSPlatform("windows")]
public sealed class CertificatesProvider
{
    /// <summary>
    /// Lists the machine's personal store; a store that cannot be opened gives the certificates
    /// read so far, possibly none.
    /// </summary>
    public static CertificatesSnapshot GetCertificatesInfo()
    {
        var certificates = new List<CertificateInfo>();

        try
        {
            using var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            // With OpenExistingOnly, Open throws instead of creating an absent store. The catch
            // then returns the list while it is still empty.
            store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);

            foreach (var certificate in store.Certificates)
            {
                // Each certificate is disposed once its values are copied, since the record keeps
                // only strings, a date and a flag.
                using (certificate)
                {
                    // X509Certificate2.NotAfter is in local time, so the resulting DateTimeOffset
                    // carries the machine's local offset.
                    certificates.Add(new CertificateInfo
                    {
                        Subject = certificate.Subject,
                        Issuer = certificate.Issuer,
                        Thumbprint = certificate.Thumbprint,
                        NotAfter = new DateTimeOffset(certificate.NotAfter),
                        HasPrivateKey = certificate.HasPrivateKey
                    });
                }
            }
        }
        catch
        {
        }

        return new CertificatesSnapshot
        {
            Certificates = certificates
        };
    }
}
