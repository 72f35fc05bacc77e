using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Security.Antivirus;

[SupportedOSPlatform("windows")]
public sealed class AntivirusProvider
{
    /// <summary>
    /// Security Center exists on client editions only; elsewhere the query fails and no products
    /// are listed.
    /// </summary>
    public static AntivirusSnapshot GetAntivirusInfo()
    {
        var products = new List<AntivirusProductInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher(
                @"root\SecurityCenter2",
                "SELECT displayName, productState FROM AntiVirusProduct");
            searcher.Options = WmiQueryOptions.Default;

            foreach (ManagementObject product in searcher.Get())
            {
                // productState packs the scanner state into bit 12 (set when on) and the signature
                // state into bit 4 (set when out of date), e.g. 0x61100 is on and up to date.
                var state = Convert.ToUInt32(product["productState"] ?? 0u);
                products.Add(new AntivirusProductInfo
                {
                    Name = product["displayName"]?.ToString() ?? string.Empty,
                    IsEnabled = (state & 0x1000) != 0,
                    IsUpToDate = (state & 0x10) == 0
                });
            }
        }
        catch
        {
        }

        return new AntivirusSnapshot
        {
            Products = products
        };
    }
}
