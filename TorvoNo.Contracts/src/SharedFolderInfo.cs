/*
 * Describes one shared folder. Text fields default to empty, and MaximumAllowed stays null unless
 * a value is set.
 */
namespace TorvoNo.Contracts;

public sealed record SharedFolderInfo
{
    public string Name { get; init; } = string.Empty;

    public string Path { get; init; } = string.Empty;

    public string Description { get; init; } = string.Empty;

    public string Type { get; init; } = string.Empty;

    public bool IsHidden { get; init; }

    public uint? MaximumAllowed { get; init; }
}
