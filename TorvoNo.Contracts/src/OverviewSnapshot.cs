namespace TorvoNo.Contracts;

/// <summary>
/// Ağ genel özeti.
/// </summary>
public sealed record OverviewSnapshot
{
    /// <summary>
    /// Ham çıktı.
    /// </summary>
    public string RawOutput { get; init; } = string.Empty;
}
