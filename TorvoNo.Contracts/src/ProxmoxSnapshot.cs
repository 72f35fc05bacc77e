/*
 * Immutable record holding a presence flag and a name, which defaults to empty.
 */
namespace TorvoNo.Contracts;

public sealed record ProxmoxSnapshot
{
    public bool IsPresent { get; init; }
    public string Name { get; init; } = string.Empty;
}
