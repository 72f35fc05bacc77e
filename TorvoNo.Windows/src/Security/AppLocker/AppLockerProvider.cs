using System.Runtime.Versioning;
using Microsoft.Win32;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Security.AppLocker;

[SupportedOSPlatform("windows")]
public sealed class AppLockerProvider
{
    private const string SrpV2Key = @"SOFTWARE\Policies\Microsoft\Windows\SrpV2";

    /// <summary>
    /// Each rule collection (Exe, Msi, Script, Dll, Appx) holds an EnforcementMode of 0 for audit
    /// or 1 for enforce; the strictest configured collection sets the mode.
    /// </summary>
    public static AppLockerSnapshot GetAppLockerInfo()
    {
        try
        {
            using var policy = Registry.LocalMachine.OpenSubKey(SrpV2Key);
            var enforced = false;
            var audited = false;

            foreach (var collectionName in policy?.GetSubKeyNames() ?? [])
            {
                using var collection = policy!.OpenSubKey(collectionName);
                var mode = collection?.GetValue("EnforcementMode");
                if (mode == null)
                {
                    continue;
                }

                enforced |= Convert.ToInt32(mode) == 1;
                audited |= Convert.ToInt32(mode) == 0;
            }

            return new AppLockerSnapshot
            {
                PolicyEnforced = enforced,
                PolicyMode = enforced ? "Enforced" : audited ? "Audit" : "Off"
            };
        }
        catch
        {
            // A failed read is "Unknown", since off cannot be confirmed.
            return new AppLockerSnapshot
            {
                PolicyEnforced = false,
                PolicyMode = "Unknown"
            };
        }
    }
}
