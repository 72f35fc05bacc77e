namespace TorvoNo.Contracts;

/// <summary>
/// Sistemdeki bir ağ adaptörü hakkında bilgi.
/// </summary>
public sealed record NetworkCardInfo
{
    /// <summary>
    /// Adapter adı.
    /// </summary>
    public string Name { get; init; } = string.Empty;
}
