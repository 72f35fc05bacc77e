namespace TorvoNo.Contracts;

/// <summary>
/// Ağ adaptörlerinin durum momenti.
/// </summary>
public sealed record NetworkCardsSnapshot
{
    /// <summary>
    /// Adapter listesi.
    /// </summary>
    public IReadOnlyList<NetworkCardInfo> NetworkCards { get; init; } = [];
}
