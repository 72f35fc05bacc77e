/*
 * Pairs shared folders with mapped drives, and each list defaults to empty when unset.
 */
namespace TorvoNo.Contracts;

public sealed record SharedSnapshot
{
    public IReadOnlyList<SharedFolderInfo> SharedFolders { get; init; } = [];

    public IReadOnlyList<MappedDriveInfo> MappedDrives { get; init; } = [];
}
