using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Security.DeviceGuard;

[SupportedOSPlatform("windows")]
public sealed class DeviceGuardProvider
{
    public static DeviceGuardSnapshot GetDeviceGuardInfo(
        Win32DeviceGuardInfo data)
    {
        // Without data nothing can be confirmed, so every flag stays off and both lists empty.
        if (!data.Found)
        {
            return new DeviceGuardSnapshot();
        }

        return new DeviceGuardSnapshot
        {
            // Status 2 means running; 1 is enabled but not running.
            VbsEnabled = data.VirtualizationBasedSecurityStatus == 2,
            CodeIntegrityPolicyEnforced = data.CodeIntegrityPolicyEnforcementStatus == 2,
            AvailableSecurityProperties = string.Join(", ", data.AvailableSecurityProperties),
            RequiredSecurityProperties = string.Join(", ", data.RequiredSecurityProperties)
        };
    }
}
