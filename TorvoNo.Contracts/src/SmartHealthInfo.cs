/*
 * Init-only record of one device's health readings. DeviceId and IsHealthy must be set in the
 * object initializer, and every other property falls back to its default when omitted.
 */
namespace TorvoNo.Contracts;

public sealed record SmartHealthInfo
{
    public required string DeviceId { get; init; }

    public string Model { get; init; } = string.Empty;

    public required bool IsHealthy { get; init; }

    public int TemperatureCelsius { get; init; }

    public long PowerOnHours { get; init; }

    public int ReallocatedSectors { get; init; }

    public int PendingSectors { get; init; }

    public int UncorrectableErrors { get; init; }

    public int WearLevel { get; init; }
}
