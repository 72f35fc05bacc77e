namespace TorvoNo.Contracts;

/// <summary>
/// VirtualBox guest environment signals.
/// </summary>
public sealed record VirtualBoxSnapshot
{
    /// <summary>
    /// Gets a value indicating whether VirtualBox signals were detected.
    /// </summary>
    public bool IsPresent { get; init; }

    /// <summary>
    /// Gets the primary VirtualBox environment name.
    /// </summary>
    public string Name { get; init; } = string.Empty;
}
