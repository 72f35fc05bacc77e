namespace TorvoNo.Contracts;

/// <summary>
/// Local Windows groups.
/// </summary>
public sealed record GroupsSnapshot
{
    /// <summary>All local groups.</summary>
    public IReadOnlyList<GroupInfo> Groups { get; init; } = [];
}
