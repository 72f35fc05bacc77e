/*
 * Immutable event query with a required From–To time range, optional channel and level lists, and
 * a MaxEvents cap that defaults to 1000.
 */
namespace TorvoNo.Contracts;

public sealed record EventQuery
{
    public required DateTimeOffset From { get; init; } = DateTimeOffset.UtcNow.AddHours(-1);
    public required DateTimeOffset To { get; init; } = DateTimeOffset.UtcNow;
    public IReadOnlyList<string>? Channels { get; init; }
    public IReadOnlyList<EventLevel>? Levels { get; init; }
    public int MaxEvents { get; init; } = 1000;
}
