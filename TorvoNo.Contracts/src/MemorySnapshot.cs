/*
 * Immutable record of total and available memory in bytes, and the percentage in use.
 */
namespace TorvoNo.Contracts;

public sealed record MemorySnapshot
{
    public long TotalBytes { get; init; }
    public long AvailableBytes { get; init; }
    public double UsagePercent { get; init; }
}
