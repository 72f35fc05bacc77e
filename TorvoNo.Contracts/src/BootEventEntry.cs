/*
 * Immutable record of one boot-related event. Timestamp is nullable, while source, description and
 * level default to empty.
 */
namespace TorvoNo.Contracts;

public sealed record BootEventEntry
{
    public DateTimeOffset? Timestamp { get; init; }
    public string Source { get; init; } = string.Empty;
    public string Description { get; init; } = string.Empty;
    public string Level { get; init; } = string.Empty;
}
