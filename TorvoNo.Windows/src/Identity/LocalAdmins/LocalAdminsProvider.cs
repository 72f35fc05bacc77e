/*
 * Finds the members of the local Administrators group by asking WMI for Win32_GroupUser links
 * whose group component is this machine's Administrators group. Each member's name and domain are
 * then cut out of the returned object path with a small quoted-value scan. Members with no
 * readable name are dropped, and a WMI failure leaves the list empty or partial.
 */
using System.Management;

namespace TorvoNo.Windows.Identity.LocalAdmins;

using TorvoNo.Contracts;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class LocalAdminsProvider
{
    public static LocalAdminsSnapshot GetLocalAdminsInfo()
    {
        var admins = new List<LocalAdminInfo>();

        try
        {
            // The machine name is used as the group's domain, so the query targets the local group
            // rather than a domain group.
            string machineName = Environment.MachineName;

            using (var searcher = new ManagementObjectSearcher(
                $"SELECT PartComponent FROM Win32_GroupUser WHERE GroupComponent = \"Win32_Group.Domain='{machineName}',Name='Administrators'\""))
            {

                searcher.Options = TorvoNo.Windows.Common.WmiQueryOptions.Default;

                foreach (ManagementObject obj in searcher.Get())
                {
                    string component = obj["PartComponent"]?.ToString() ?? string.Empty;

                    // Раскидываем парсинг по своим местам, чтобы не скатиться в скобочный ад
                    string name = ExtractQuoted(component, "Name=\"");
                    string domain = ExtractQuoted(component, "Domain=\"");

                    // A PartComponent with no Name="..." part gives an empty name and is skipped,
                    // so every added entry has a name.
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        admins.Add(new LocalAdminInfo
                        {
                            Name = name,
                            Domain = domain
                        });
                    }
                }
            }
        }
        catch
        {
            // WMI Win32_GroupUser may be blocked; skip — Admins remains empty rather than throwing.
        }

        return new LocalAdminsSnapshot
        {
            Admins = admins
        };
    }

    /// <summary>
    /// Returns the text between the first ordinal match of marker and the next double quote, or an
    /// empty string if either is missing. For example, a path ending in Domain="PC1",Name="user1"
    /// gives user1 for the Name=" marker and PC1 for the Domain=" marker.
    /// </summary>
    private static string ExtractQuoted(string source, string marker)
    {
        int startIndex = source.IndexOf(marker, StringComparison.Ordinal);
        if (startIndex < 0) return string.Empty;

        startIndex += marker.Length;
        int endIndex = source.IndexOf('"', startIndex);
        return endIndex < 0 ? string.Empty : source.Substring(startIndex, endIndex - startIndex);
    }
}
