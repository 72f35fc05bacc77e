/*
 * Registers each Windows platform provider in the dependency-injection container as the
 * implementation of its contract interface, so consumers resolve them by interface. Every
 * registration is a singleton, so one instance per container serves all resolutions and its state
 * is shared.
 */
using Microsoft.Extensions.DependencyInjection;
using TorvoNo.Contracts;
using TorvoNo.Windows.Cloud;
using TorvoNo.Windows.Events;
using TorvoNo.Windows.Events.ETW;
using TorvoNo.Windows.Identity;
using TorvoNo.Windows.Inventory;
using TorvoNo.Windows.LiveMetrics;
using TorvoNo.Windows.Network;
using TorvoNo.Windows.Processes;
using TorvoNo.Windows.Security;
using TorvoNo.Windows.Software;
using TorvoNo.Windows.Storage;
using TorvoNo.Windows.Virtualization;
using TorvoNo.Windows.OperatingSystem;

namespace TorvoNo.Windows.Extensions;

public static class WindowsServiceExtensions
{
    /// <summary>
    /// Returns the same collection so calls can be chained. Calling it twice adds duplicate
    /// registrations; when a single service is resolved, the last one registered wins.
    /// </summary>
    public static IServiceCollection AddWindowsPlatformProviders(this IServiceCollection services)
    {
        services.AddSingleton<IInventoryProvider, WindowsInventoryProvider>();
        services.AddSingleton<INetworkProvider, WindowsNetworkProvider>();
        services.AddSingleton<IStorageProvider, WindowsStorageProvider>();
        services.AddSingleton<IOsProvider, WindowsOsProvider>();
        services.AddSingleton<IIdentityProvider, WindowsIdentityProvider>();
        services.AddSingleton<IVirtualizationProvider, WindowsVirtualizationProvider>();
        services.AddSingleton<ICloudProvider, WindowsCloudProvider>();
        services.AddSingleton<ISoftwareProvider, WindowsSoftwareProvider>();
        services.AddSingleton<ISecurityProvider, WindowsSecurityProvider>();
        services.AddSingleton<IProcessProvider, WindowsProcessProvider>();
        services.AddSingleton<IEventProvider, WindowsEventProvider>();
        services.AddSingleton<ILiveMetricsProvider, WindowsLiveMetricsProvider>();
        return services;
    }
}
