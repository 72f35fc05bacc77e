/*
 * Immutable record of TPM presence, state flags and version details; unset flags read false,
 * strings empty and the number zero.
 */
namespace TorvoNo.Contracts;

public sealed record TpmSnapshot
{
    public bool IsPresent { get; init; }
    public bool IsEnabled { get; init; }
    public bool IsActivated { get; init; }
    public string ManufacturerId { get; init; } = string.Empty;
    public string SpecVersion { get; init; } = string.Empty;
    public int PhysicalPresenceVersion { get; init; }
    public bool SupportsPcrBankSha256 { get; init; }
}
