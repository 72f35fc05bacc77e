namespace TorvoNo.Contracts;

/// <summary>
/// A point-in-time local user inventory.
/// </summary>
public sealed record UsersSnapshot
{
    /// <summary>
    /// Gets the local user accounts visible to the host.
    /// </summary>
    public IReadOnlyList<UserAccountInfo> Users { get; init; } = Array.Empty<UserAccountInfo>();
}
