/*
 * Immutable record telling whether a keyboard exists and its name, empty by default.
 */
namespace TorvoNo.Contracts;

public sealed record KeyboardSnapshot
{
    public bool IsPresent { get; init; }
    public string Name { get; init; } = string.Empty;
}
