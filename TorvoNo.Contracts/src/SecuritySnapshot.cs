/*
 * Groups eleven per-feature security snapshots into one immutable record. Every member is
 * required, so an object initializer must set all of them or the code will not compile. Record
 * equality compares each member by value.
 */
namespace TorvoNo.Contracts;

public sealed record SecuritySnapshot
{
    public required TpmSnapshot Tpm { get; init; }

    public required BitLockerSnapshot BitLocker { get; init; }

    public required DefenderSnapshot Defender { get; init; }

    public required SecureBootSnapshot SecureBoot { get; init; }

    public required CredentialGuardSnapshot CredentialGuard { get; init; }

    public required DeviceGuardSnapshot DeviceGuard { get; init; }

    public required FirewallSnapshot Firewall { get; init; }

    public required AntivirusSnapshot Antivirus { get; init; }

    public required CertificatesSnapshot Certificates { get; init; }

    public required AppLockerSnapshot AppLocker { get; init; }

    public required WdacSnapshot Wdac { get; init; }
}
