/*
 * Gathers one snapshot per hardware area into a single immutable inventory record. All twenty
 * properties are required, so an object initializer that leaves any of them out fails to compile.
 * Because they are init-only, the record cannot change after it is built, and a changed copy comes
 * from a with expression. As a record, two inventories compare equal when each pair of matching
 * members compares equal.
 */
namespace TorvoNo.Contracts;

public sealed record InventorySnapshot
{
    public required CpuSnapshot Cpu { get; init; }
    public required MemorySnapshot Memory { get; init; }
    public required BiosSnapshot Bios { get; init; }
    public required UefiSnapshot Uefi { get; init; }
    public required MotherboardSnapshot Motherboard { get; init; }
    public required BootSnapshot Boot { get; init; }
    public required GpuSnapshot Gpu { get; init; }
    public required DrivesSnapshot Drives { get; init; }
    public required MonitorsSnapshot Monitors { get; init; }
    public required PrintersSnapshot Printers { get; init; }
    public required UsbDevicesSnapshot UsbDevices { get; init; }
    public required PciDevicesSnapshot PciDevices { get; init; }
    public required BatterySnapshot Battery { get; init; }
    public required DockingStationSnapshot DockingStation { get; init; }
    public required NetworkCardsSnapshot NetworkCards { get; init; }
    public required PortsSnapshot Ports { get; init; }
    public required Ieee1394Snapshot Ieee1394 { get; init; }
    public required SoundDevicesSnapshot Sound { get; init; }
    public required KeyboardSnapshot Keyboard { get; init; }
    public required HidSnapshot Hid { get; init; }
}
