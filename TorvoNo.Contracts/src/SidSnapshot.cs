/*
 * Pairs a SID string with a name, both empty by default.
 */
namespace TorvoNo.Contracts;

public sealed record SidSnapshot
{
    public string Sid { get; init; } = string.Empty;

    public string Name { get; init; } = string.Empty;
}
