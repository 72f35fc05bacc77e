/*
 * Turns the code integrity enforcement status from the shared Device Guard data into a WDAC
 * snapshot, without running any query of its own.
 */
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Security.WDAC;

[SupportedOSPlatform("windows")]
public sealed class WdacProvider
{
    public static WdacSnapshot GetWdacInfo(
        Win32DeviceGuardInfo data)
    {
        if (!data.Found)
        {
            return new WdacSnapshot
            {
                PolicyEnforced = false,
                PolicyMode = "Unknown"
            };
        }

        var status = data.CodeIntegrityPolicyEnforcementStatus;

        return new WdacSnapshot
        {
            PolicyEnforced = status == 2,
            PolicyMode = MapMode(status)
        };
    }

    /// <summary>
    /// Maps status 0, 1 and 2 to Off, Audit and Enforced. Any other value, such as 5, gives
    /// Unknown, and PolicyEnforced stays false.
    /// </summary>
    private static string MapMode(uint status)
    {
        return status switch
        {
            0 => "Off",
            1 => "Audit",
            2 => "Enforced",
            _ => "Unknown"
        };
    }
}
