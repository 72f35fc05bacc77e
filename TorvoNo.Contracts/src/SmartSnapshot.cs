/*
 * Init-only record of one device's health readings, with TotalBytesWritten but no Model. No
 * property is required, so an omitted DeviceId stays an empty string and every number stays zero.
 */
namespace TorvoNo.Contracts;

public sealed record SmartSnapshot
{
    public string DeviceId { get; init; } = string.Empty;

    public bool IsHealthy { get; init; }

    public int TemperatureCelsius { get; init; }

    public long PowerOnHours { get; init; }

    public long TotalBytesWritten { get; init; }

    public int ReallocatedSectors { get; init; }

    public int PendingSectors { get; init; }

    public int UncorrectableErrors { get; init; }

    public int WearLevel { get; init; }
}
