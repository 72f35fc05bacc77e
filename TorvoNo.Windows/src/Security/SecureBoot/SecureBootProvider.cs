/*
 * Reports the firmware mode and Secure Boot state from the registry alone. If the SecureBoot State
 * key exists, the firmware is taken to be UEFI. If the key is absent, the result is Legacy. Any
 * exception while reading gives Unknown, with both flags false.
 */
using System.Runtime.Versioning;
using Microsoft.Win32;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Security.SecureBoot;

[SupportedOSPlatform("windows")]
public sealed class SecureBootProvider
{
    private const string SecureBootKey = @"SYSTEM\CurrentControlSet\Control\SecureBoot\State";

    public static SecureBootSnapshot GetSecureBootInfo()
    {
        try
        {
            using var key = Registry.LocalMachine.OpenSubKey(SecureBootKey);

            if (key == null)
            {
                return new SecureBootSnapshot
                {
                    IsUEFI = false,
                    IsSecureBootEnabled = false,
                    BiosMode = "Legacy"
                };
            }

            var value = key.GetValue("UEFISecureBootEnabled");
            // Only the value 1 counts as enabled, and a missing value becomes 0. So a UEFI system
            // without the value reports Secure Boot off.
            var enabled = Convert.ToInt32(value ?? 0) == 1;

            return new SecureBootSnapshot
            {
                IsUEFI = true,
                IsSecureBootEnabled = enabled,
                BiosMode = "UEFI"
            };
        }
        catch
        {
            return new SecureBootSnapshot
            {
                IsUEFI = false,
                IsSecureBootEnabled = false,
                BiosMode = "Unknown"
            };
        }
    }
}
