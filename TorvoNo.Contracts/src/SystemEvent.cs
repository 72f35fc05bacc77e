/*
 * Immutable record of one logged system event; text fields start as empty strings, while optional
 * fields stay null when not set.
 */
namespace TorvoNo.Contracts;

public sealed record SystemEvent
{
    public long EventId { get; init; }
    public string Provider { get; init; } = string.Empty;
    public string Channel { get; init; } = string.Empty;
    public EventLevel Level { get; init; }
    public DateTimeOffset Timestamp { get; init; }
    public string MachineName { get; init; } = string.Empty;
    public string? User { get; init; }
    public int? ProcessId { get; init; }
    public string Message { get; init; } = string.Empty;
    public string? RawXml { get; init; }
    /// <summary>
    /// Null unless set; there is no empty dictionary by default.
    /// </summary>
    public IReadOnlyDictionary<string, string>? Properties { get; init; }
}
