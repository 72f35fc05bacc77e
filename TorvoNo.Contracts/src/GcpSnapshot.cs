/*
 * Immutable GCP snapshot: a presence flag plus instance ID, machine type and zone.
 */
namespace TorvoNo.Contracts;

public sealed record GcpSnapshot
{
    public required bool IsPresent { get; init; }
    public required string InstanceId { get; init; } = string.Empty;
    public required string MachineType { get; init; } = string.Empty;
    public required string Zone { get; init; } = string.Empty;
}
