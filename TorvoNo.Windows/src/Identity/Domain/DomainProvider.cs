/*
 * Reads domain membership, domain name and workgroup from WMI's Win32_ComputerSystem and returns
 * them as a DomainSnapshot.
 */
using System.Management;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Identity.Domain;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class DomainProvider
{
    public static DomainSnapshot GetDomainInfo()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT PartOfDomain, Domain, Workgroup FROM Win32_ComputerSystem");
            searcher.Options = WmiQueryOptions.Default;
            // Only the first row is used. A missing or non-bool PartOfDomain counts as not joined,
            // and null names become empty.
            foreach (var obj in searcher.Get())
            {
                return new DomainSnapshot
                {
                    IsDomainJoined = obj["PartOfDomain"] is bool joined && joined,
                    DomainName = obj["Domain"]?.ToString() ?? string.Empty,
                    Workgroup = obj["Workgroup"]?.ToString() ?? string.Empty
                };
            }
        }
        catch { }

        // Reached when there are no rows or WMI fails. Names keep DomainSnapshot's defaults.
        return new DomainSnapshot { IsDomainJoined = false };
    }
}
