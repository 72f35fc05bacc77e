/*
 * Builds the full security snapshot by running each security provider concurrently with
 * Parallel.Invoke and gathering their results into one SecuritySnapshot. Each lambda writes only
 * its own local variable, so the tasks share no state. If any lambda throws, Parallel.Invoke waits
 * for the others and then rethrows the errors as an AggregateException, so no snapshot is
 * returned.
 */
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;
using TorvoNo.Windows.Security.Antivirus;
using TorvoNo.Windows.Security.AppLocker;
using TorvoNo.Windows.Security.BitLocker;
using TorvoNo.Windows.Security.Certificates;
using TorvoNo.Windows.Security.CredentialGuard;
using TorvoNo.Windows.Security.Defender;
using TorvoNo.Windows.Security.DeviceGuard;
using TorvoNo.Windows.Security.Firewall;
using TorvoNo.Windows.Security.SecureBoot;
using TorvoNo.Windows.Security.Tpm;
using TorvoNo.Windows.Security.WDAC;

namespace TorvoNo.Windows.Security;

[SupportedOSPlatform("windows")]
public sealed class WindowsSecurityProvider : ISecurityProvider
{
    public SecuritySnapshot GetSecurityState()
    {
        // These start as null so each lambda can assign its result. They are read only after
        // Parallel.Invoke returns, when every task has finished.
        TpmSnapshot? tpm = null;
        BitLockerSnapshot? bitLocker = null;
        DefenderSnapshot? defender = null;
        SecureBootSnapshot? secureBoot = null;
        CredentialGuardSnapshot? credentialGuard = null;
        DeviceGuardSnapshot? deviceGuard = null;
        FirewallSnapshot? firewall = null;
        AntivirusSnapshot? antivirus = null;
        CertificatesSnapshot? certificates = null;
        AppLockerSnapshot? appLocker = null;
        WdacSnapshot? wdac = null;

        Parallel.Invoke(
            () => tpm = TpmProvider.GetTpmInfo(),
            () => bitLocker = BitLockerProvider.GetBitLockerInfo(),
            () => defender = DefenderProvider.GetDefenderInfo(),
            () => secureBoot = SecureBootProvider.GetSecureBootInfo(),
            () =>
            {
                // The Device Guard data is queried once and shared by three providers. Those three
                // therefore run in sequence inside a single task, and the query must come first.
                var data = Win32DeviceGuardReader.Query();
                credentialGuard = CredentialGuardProvider.GetCredentialGuardInfo(data);
                deviceGuard = DeviceGuardProvider.GetDeviceGuardInfo(data);
                wdac = WdacProvider.GetWdacInfo(data);
            },
            () => firewall = FirewallProvider.GetFirewallInfo(),
            () => antivirus = AntivirusProvider.GetAntivirusInfo(),
            () => certificates = CertificatesProvider.GetCertificatesInfo(),
            () => appLocker = AppLockerProvider.GetAppLockerInfo()
        );

        return new SecuritySnapshot
        {
            Tpm = tpm,
            BitLocker = bitLocker,
            Defender = defender,
            SecureBoot = secureBoot,
            CredentialGuard = credentialGuard,
            DeviceGuard = deviceGuard,
            Firewall = firewall,
            Antivirus = antivirus,
            Certificates = certificates,
            AppLocker = appLocker,
            Wdac = wdac
        };
    }
}
