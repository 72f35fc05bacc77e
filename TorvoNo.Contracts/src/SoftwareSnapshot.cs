/*
 * Bundles the application, service, runtime and driver snapshots. All four are required, so an
 * initializer that leaves any of them out fails to compile.
 */
namespace TorvoNo.Contracts;

public sealed record SoftwareSnapshot
{
    public required ApplicationsSnapshot Applications { get; init; }

    public required ServicesSnapshot Services { get; init; }

    public required RuntimesSnapshot Runtimes { get; init; }

    public required DriversSnapshot Drivers { get; init; }
}
