/*
 * Declares the shared contracts for collectors and data sources: a named, cancellable job
 * interface, immutable init-only snapshot records whose strings default to empty rather than null,
 * an ordered event severity enum, and provider interfaces that each return one snapshot or list on
 * request.
 */
namespace TorvoNo.Contracts;

public interface ICollectorJob
{
    string Name { get; }

    Task RunAsync(CancellationToken cancellationToken);
}

public sealed record VpnSnapshot
{
    /// <summary>
    /// Defaults to an empty collection, so a snapshot built without connections has a Count of zero
    /// instead of a null list.
    /// </summary>
    public IReadOnlyList<VpnConnectionInfo> Connections { get; init; } = [];
}

public sealed record VpnConnectionInfo
{
    public string Name { get; init; } = string.Empty;

    public string InterfaceType { get; init; } = string.Empty;

    public string Status { get; init; } = string.Empty;

    public string IpAddress { get; init; } = string.Empty;
}

public sealed record WiFiSnapshot
{
    public bool IsConnected { get; init; }

    public string Ssid { get; init; } = string.Empty;

    public int SignalPercent { get; init; }

    public string State { get; init; } = string.Empty;

    public string AuthenticationType { get; init; } = string.Empty;
}

public sealed record WdacSnapshot
{
    public bool PolicyEnforced { get; init; }

    public string PolicyMode { get; init; } = string.Empty;
}

public sealed record VolumeSnapshot
{
    public string Name { get; init; } = string.Empty;

    public string Model { get; init; } = string.Empty;

    public string DeviceId { get; init; } = string.Empty;

    public long TotalBytes { get; init; }

    /// <summary>
    /// Computed on every read rather than stored: a TotalBytes of 500 and a FreeBytes of 120 give
    /// 380, and if FreeBytes exceeds TotalBytes the result is negative.
    /// </summary>
    public long UsedBytes => TotalBytes - FreeBytes;

    public long FreeBytes { get; init; }

    public string FileSystem { get; init; } = string.Empty;

    public string DriveLetter { get; init; } = string.Empty;
}

/// <summary>
/// Values rise with severity from 0 to 4, so a numeric comparison such as level &gt;= Warning
/// selects Warning, Error and Critical.
/// </summary>
public enum EventLevel
{
    Verbose = 0,
    Informational = 1,
    Warning = 2,
    Error = 3,
    Critical = 4
}

public interface ICloudProvider
{
    CloudSnapshot GetCloud();
}

public interface IEtwProvider
{
    /// <summary>
    /// Start returns nothing, so events reach the caller only through the callback, which receives
    /// each SystemEvent as its argument.
    /// </summary>
    void Start(Action<SystemEvent> onEvent);

    void Stop();
}

public interface IEventProvider
{
    IReadOnlyList<SystemEvent> GetEvents(EventQuery query);
}

public interface IIdentityProvider
{
    IdentitySnapshot GetIdentity();
}

public interface IInventoryProvider
{
    InventorySnapshot GetInventory();
}

public interface ILiveMetricsProvider
{
    LiveMetricsSnapshot GetLiveMetrics();
}

public interface INetworkProvider
{
    NetworkSnapshot GetNetwork();
}

public interface IOsProvider
{
    OsSnapshot GetOsInfo();
}

public interface IProcessProvider
{
    IReadOnlyList<ProcessSnapshot> GetProcesses();
}

public interface ISecurityProvider
{
    SecuritySnapshot GetSecurityState();
}

public interface ISoftwareProvider
{
    SoftwareSnapshot GetSoftware();
}

public interface IStorageProvider
{
    StorageSnapshot GetStorage();
}

public interface IVirtualizationProvider
{
    VirtualizationSnapshot GetVirtualization();
}
