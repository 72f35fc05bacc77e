/*
 * Enumerates local user accounts through WMI's Win32_UserAccount and records each account's name,
 * full name, SID and disabled flag. If the query throws, the snapshot keeps the accounts read up
 * to that point.
 */
using System.Management;

namespace TorvoNo.Windows.Identity.Users;

using TorvoNo.Contracts;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class UsersProvider
{
    public static UsersSnapshot GetUsersInfo()
    {
        var users = new List<UserAccountInfo>();

        try
        {
            using (var searcher = new ManagementObjectSearcher(
                "SELECT Name, FullName, SID, Disabled FROM Win32_UserAccount WHERE LocalAccount = True"))
            {
                searcher.Options = TorvoNo.Windows.Common.WmiQueryOptions.Default;

                foreach (ManagementObject obj in searcher.Get())
                {
                    users.Add(new UserAccountInfo
                    {
                        Name = obj["Name"]?.ToString() ?? string.Empty,
                        FullName = obj["FullName"]?.ToString() ?? string.Empty,
                        Sid = obj["SID"]?.ToString() ?? string.Empty,
                        Disabled = obj["Disabled"] is bool d && d
                    });
                }
            }
        }
        catch
        {
            // WMI query can fail on minimal/locked-down images; return whatever was collected.
        }

        return new UsersSnapshot
        {
            Users = users
        };
    }
}
