/*
 * Immutable record of one battery: a presence flag, name, status text, an estimate of the charge
 * remaining, and design and full-charge capacities as integers.
 */
namespace TorvoNo.Contracts;

public sealed record BatterySnapshot
{
    public bool IsPresent { get; init; }
    public string Name { get; init; } = string.Empty;
    public string Status { get; init; } = string.Empty;
    public int EstimatedChargeRemaining { get; init; }
    public int DesignCapacity { get; init; }
    public int FullChargeCapacity { get; init; }
}
