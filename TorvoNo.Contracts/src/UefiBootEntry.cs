/*
 * Immutable record of one firmware boot entry: its id, description, device and path, all as text.
 */
namespace TorvoNo.Contracts;

public sealed record UefiBootEntry
{
    public string Id { get; init; } = string.Empty;
    public string Description { get; init; } = string.Empty;
    public string Device { get; init; } = string.Empty;
    public string Path { get; init; } = string.Empty;
}
