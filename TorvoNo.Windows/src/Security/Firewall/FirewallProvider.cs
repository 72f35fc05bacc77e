/*
 * Lists the Windows firewall profiles and whether each is enabled, by querying
 * MSFT_NetFirewallProfile in the root\StandardCimv2 WMI namespace. Any failure during the query
 * ends the loop silently, so the snapshot keeps whatever profiles were read before it, possibly
 * none.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Security.Firewall;

[SupportedOSPlatform("windows")]
public sealed class FirewallProvider
{
    public static FirewallSnapshot GetFirewallInfo()
    {
        var profiles = new List<FirewallProfileInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher(
                @"root\StandardCimv2",
                "SELECT Name, Enabled FROM MSFT_NetFirewallProfile");
            searcher.Options = WmiQueryOptions.Default;

            foreach (ManagementObject item in searcher.Get())
            {
                // A missing Name becomes an empty string, and a missing Enabled reads as false.
                profiles.Add(new FirewallProfileInfo
                {
                    Name = item["Name"]?.ToString() ?? string.Empty,
                    Enabled = Convert.ToBoolean(item["Enabled"] ?? false)
                });
            }
        }
        catch
        {
        }

        return new FirewallSnapshot
        {
            Profiles = profiles
        };
    }
}
