/*
 * Reads the SID and account name of the Windows identity the process runs as. A missing SID or
 * name becomes an empty string, and if the identity can't be obtained at all, a default
 * SidSnapshot is returned.
 */
using System.Security.Principal;

namespace TorvoNo.Windows.Identity.Sid;

using TorvoNo.Contracts;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class SidProvider
{
    public static SidSnapshot GetSidInfo()
    {
        try
        {
            using var identity = WindowsIdentity.GetCurrent();
            return new SidSnapshot
            {
                Sid = identity.User?.Value ?? string.Empty,
                Name = identity.Name ?? string.Empty
            };
        }
        catch
        {
            // WindowsIdentity.GetCurrent can throw on stripped-down / AppContainer executions.
        }

        return new SidSnapshot();
    }
}
