/*
 * Immutable record of one process: id, name, path, a nullable start time and the working set in
 * bytes.
 */
namespace TorvoNo.Contracts;

public sealed record ProcessSnapshot
{
    public int ProcessId { get; init; }
    public string Name { get; init; } = string.Empty;
    public string Path { get; init; } = string.Empty;
    public DateTimeOffset? StartTime { get; init; }
    public long WorkingSetBytes { get; init; }
}
