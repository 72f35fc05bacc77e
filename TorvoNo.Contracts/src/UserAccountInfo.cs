namespace TorvoNo.Contracts;

/// <summary>
/// Describes a local user account.
/// </summary>
public sealed record UserAccountInfo
{
    /// <summary>
    /// Gets the account name.
    /// </summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>
    /// Gets the account full name.
    /// </summary>
    public string FullName { get; init; } = string.Empty;

    /// <summary>
    /// Gets the security identifier string.
    /// </summary>
    public string Sid { get; init; } = string.Empty;

    /// <summary>
    /// Gets a value indicating whether the account is disabled.
    /// </summary>
    public bool Disabled { get; init; }
}
