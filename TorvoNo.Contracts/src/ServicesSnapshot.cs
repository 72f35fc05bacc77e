/*
 * Wraps the list of services, which defaults to an empty collection when unset.
 */
namespace TorvoNo.Contracts;

public sealed record ServicesSnapshot
{
    public IReadOnlyList<ServiceInfo> Services { get; init; } = [];
}
