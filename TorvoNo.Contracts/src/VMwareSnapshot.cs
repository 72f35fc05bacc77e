namespace TorvoNo.Contracts;

/// <summary>
/// VMware guest and vendor signals.
/// </summary>
public sealed record VMwareSnapshot
{
    /// <summary>
    /// Gets a value indicating whether VMware signals were detected.
    /// </summary>
    public bool IsPresent { get; init; }

    /// <summary>
    /// Gets the primary VMware environment name.
    /// </summary>
    public string Name { get; init; } = string.Empty;
}
