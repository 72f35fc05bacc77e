/*
 * Immutable record of UEFI mode, Secure Boot state and the BIOS mode as text.
 */
namespace TorvoNo.Contracts;

public sealed record SecureBootSnapshot
{
    public bool IsUEFI { get; init; }
    public bool IsSecureBootEnabled { get; init; }
    public string BiosMode { get; init; } = string.Empty;
}
