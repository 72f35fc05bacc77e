/*
 * Immutable record of one mapped drive: its letter, remote path, file system and whether it is
 * connected.
 */
namespace TorvoNo.Contracts;

public sealed record MappedDriveInfo
{
    public string DriveLetter { get; init; } = string.Empty;
    public string RemotePath { get; init; } = string.Empty;
    public string FileSystem { get; init; } = string.Empty;
    public bool IsConnected { get; init; }
}
