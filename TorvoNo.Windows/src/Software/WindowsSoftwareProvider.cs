using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Software.Application;
using TorvoNo.Windows.Software.Drivers;
using TorvoNo.Windows.Software.Runtime;
using TorvoNo.Windows.Software.Services;

namespace TorvoNo.Windows.Software;

/// <summary>
/// Provides system software information on Windows.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class WindowsSoftwareProvider : ISoftwareProvider
{
    public SoftwareSnapshot GetSoftware()
    {
        // These are placeholders. Parallel.Invoke returns only after all four actions finish, so
        // each is assigned before the snapshot reads it. If any action throws, the exceptions
        // surface together as an AggregateException.
        ApplicationsSnapshot applications = null!;
        ServicesSnapshot services = null!;
        RuntimesSnapshot runtimes = null!;
        DriversSnapshot drivers = null!;

        // The four sources are independent, so they are collected concurrently
        // and total time stays near the slowest single source.
        Parallel.Invoke(
            () => applications = ApplicationProvider.GetApplicationsInfo(),
            () => services = ServicesProvider.GetServicesInfo(),
            () => runtimes = RuntimeProvider.GetRuntimesInfo(),
            () => drivers = DriversProvider.GetDriversInfo()
        );

        return new SoftwareSnapshot
        {
            Applications = applications,
            Services     = services,
            Runtimes     = runtimes,
            Drivers      = drivers,
        };
    }
}
