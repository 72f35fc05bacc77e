/*
 * Immutable records listing volumes by drive letter, each with its protection status kept as text.
 */
namespace TorvoNo.Contracts;

public sealed record BitLockerSnapshot
{
    public IReadOnlyList<BitLockerVolumeInfo> Volumes { get; init; } = [];
}

public sealed record BitLockerVolumeInfo
{
    public string DriveLetter { get; init; } = string.Empty;
    public string ProtectionStatus { get; init; } = string.Empty;
}
