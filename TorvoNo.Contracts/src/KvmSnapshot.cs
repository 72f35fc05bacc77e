/*
 * Immutable record telling whether a KVM device exists and its name, empty by default.
 */
namespace TorvoNo.Contracts;

public sealed record KvmSnapshot
{
    public bool IsPresent { get; init; }
    public string Name { get; init; } = string.Empty;
}
