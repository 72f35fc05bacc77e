using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Security.CredentialGuard;

[SupportedOSPlatform("windows")]
public sealed class CredentialGuardProvider
{
    /// <summary>
    /// Security service 1 is Credential Guard in both the configured and the running lists.
    /// </summary>
    private const ushort CredentialGuardService = 1;

    public static CredentialGuardSnapshot GetCredentialGuardInfo(
        Win32DeviceGuardInfo data)
    {
        // Without data the running services are "Unknown" rather than an empty list, which would
        // claim that none run.
        if (!data.Found)
        {
            return new CredentialGuardSnapshot
            {
                IsConfigured = false,
                IsRunning = false,
                SecurityServicesRunning = "Unknown"
            };
        }

        return new CredentialGuardSnapshot
        {
            IsConfigured = data.SecurityServicesConfigured.Contains(CredentialGuardService),
            IsRunning = data.SecurityServicesRunning.Contains(CredentialGuardService),
            SecurityServicesRunning = string.Join(", ", data.SecurityServicesRunning)
        };
    }
}
