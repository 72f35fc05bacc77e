/*
 * Immutable record holding a read-only list of network adapters, empty by default.
 */
namespace TorvoNo.Contracts;

public sealed record InterfacesSnapshot
{
    public IReadOnlyList<NetworkAdapterInfo> Interfaces { get; init; } = [];
}
