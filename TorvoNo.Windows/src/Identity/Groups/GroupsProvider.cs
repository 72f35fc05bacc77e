/*
 * Lists the machine's local groups with a WMI query over Win32_Group and copies each group's name,
 * SID and description into a GroupsSnapshot. If enumeration throws, the snapshot still comes back,
 * holding whatever groups were read before the failure.
 */
using System.Management;

namespace TorvoNo.Windows.Identity.Groups;

using TorvoNo.Contracts;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class GroupsProvider
{
    public static GroupsSnapshot GetGroupsInfo()
    {
        var groups = new List<GroupInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name, SID, Description FROM Win32_Group WHERE LocalAccount = True");
            searcher.Options = TorvoNo.Windows.Common.WmiQueryOptions.Default;

            // A null WMI property becomes an empty string, so GroupInfo fields are never null.
            foreach (ManagementObject obj in searcher.Get())
                groups.Add(new GroupInfo
                {
                    Name = obj["Name"]?.ToString() ?? string.Empty,
                    Sid = obj["SID"]?.ToString() ?? string.Empty,
                    Description = obj["Description"]?.ToString() ?? string.Empty
                });
        }
        catch
        {
            // Local group enumeration via WMI failed (often disabled); return empty list.
        }

        return new GroupsSnapshot { Groups = groups };
    }
}
