namespace TorvoNo.Contracts;

/// <summary>
/// A local Windows group with its basic identity info.
/// </summary>
public sealed record GroupInfo
{
    /// <summary>Group name (e.g. "Administrators", "Users").</summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>Primary SID of the group.</summary>
    public string Sid { get; init; } = string.Empty;

    /// <summary>Group description (e.g. "Administers the computer/domain.").</summary>
    public string Description { get; init; } = string.Empty;
}
