namespace TorvoNo.Configuration;

/// <summary>
/// One collector's entry under "Collectors", keyed by the collector's name.
/// </summary>
public sealed class CollectorOptions
{
    /// <summary>Seconds between two runs of the collector.</summary>
    public int IntervalSeconds { get; init; } = 60;

    /// <summary>When true, a snapshot equal to the last one delivered is not delivered again.</summary>
    public bool DeltaEnabled { get; init; }
}
