/*
 * Implements IIdentityProvider by calling each identity provider in turn on the calling thread and
 * gathering their snapshots into one IdentitySnapshot. The users, groups, local-admins, SID and
 * privileges providers each catch their own failures and return empty or partial data. A failure
 * in one of them therefore doesn't stop the others.
 */
using TorvoNo.Windows.Identity.Users;
using TorvoNo.Windows.Identity.Groups;
using TorvoNo.Windows.Identity.Privileges;
using TorvoNo.Windows.Identity.Sid;
using TorvoNo.Windows.Identity.Domain;
using TorvoNo.Contracts;
using TorvoNo.Windows.Identity.LocalAdmins;
using TorvoNo.Windows.Identity.EntraId;

namespace TorvoNo.Windows.Identity;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class WindowsIdentityProvider : IIdentityProvider
{
    public IdentitySnapshot GetIdentity()
    {
        return new IdentitySnapshot
        {
            Users = UsersProvider.GetUsersInfo(),
            Groups = GroupsProvider.GetGroupsInfo(),
            LocalAdmins = LocalAdminsProvider.GetLocalAdminsInfo(),
            EntraId = EntraIdProvider.GetEntraIdInfo(),
            Domain = DomainProvider.GetDomainInfo(),
            Sid = SidProvider.GetSidInfo(),
            Privileges = PrivilegesProvider.GetPrivilegesInfo()
        };
    }
}
