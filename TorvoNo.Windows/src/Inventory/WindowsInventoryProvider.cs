/*
 * Builds one inventory snapshot for the local Windows machine by calling each hardware provider
 * once and assigning its result to the matching property. The object initializer runs the calls
 * one after another on the calling thread, in the order they are written. Providers that catch
 * their own errors contribute empty or partial sections. An exception from one that does not catch
 * its errors aborts the whole snapshot, and no partial result is returned.
 */
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Inventory.Battery;
using TorvoNo.Windows.Inventory.Bios;
using TorvoNo.Windows.Inventory.Boot;
using TorvoNo.Windows.Inventory.Cpu;
using TorvoNo.Windows.Inventory.DockingStation;
using TorvoNo.Windows.Inventory.Drives;
using TorvoNo.Windows.Inventory.Gpu;
using TorvoNo.Windows.Inventory.Hid;
using TorvoNo.Windows.Inventory.Ieee1394;
using TorvoNo.Windows.Inventory.Keyboard;
using TorvoNo.Windows.Inventory.Memory;
using TorvoNo.Windows.Inventory.Monitors;
using TorvoNo.Windows.Inventory.Motherboard;
using TorvoNo.Windows.Inventory.NetworkCards;
using TorvoNo.Windows.Inventory.PciDevices;
using TorvoNo.Windows.Inventory.Ports;
using TorvoNo.Windows.Inventory.Printers;
using TorvoNo.Windows.Inventory.Sound;
using TorvoNo.Windows.Inventory.Uefi;
using TorvoNo.Windows.Inventory.UsbDevices;

namespace TorvoNo.Windows.Inventory;

[SupportedOSPlatform("windows")]
public sealed class WindowsInventoryProvider : IInventoryProvider
{
    /// <summary>
    /// No catch here: an exception from BiosProvider, CpuProvider or UefiProvider propagates to the caller.
    /// </summary>
    public InventorySnapshot GetInventory()
    {
        // Adding a section means adding a provider call here and a matching property on
        // InventorySnapshot. The order of the assignments only decides which provider runs first,
        // and so which exception surfaces when several providers would throw.
        return new InventorySnapshot
        {
            Cpu = CpuProvider.GetCpuInfo(),
            Memory = MemoryProvider.GetMemoryInfo(),
            Bios = BiosProvider.GetBiosInfo(),
            Uefi = UefiProvider.GetUefiInfo(),
            Motherboard = MotherboardProvider.GetMotherboardInfo(),
            Boot = BootProvider.GetBootInfo(),
            Gpu = GpuProvider.GetGpuInfo(),
            Drives = DrivesProvider.GetDrivesInfo(),
            Monitors = MonitorsProvider.GetMonitorsInfo(),
            Printers = PrintersProvider.GetPrintersInfo(),
            UsbDevices = UsbDevicesProvider.GetUsbDevicesInfo(),
            PciDevices = PciDevicesProvider.GetPciDevicesInfo(),
            Battery = BatteryProvider.GetBatteryInfo(),
            DockingStation = DockingStationProvider.GetDockingStationInfo(),
            NetworkCards = NetworkCardsProvider.GetNetworkCardsInfo(),
            Ports = PortsProvider.GetPortsInfo(),
            Ieee1394 = Ieee1394Provider.GetIeee1394Info(),
            Sound = SoundProvider.GetSoundInfo(),
            Keyboard = KeyboardProvider.GetKeyboardInfo(),
            Hid = HidProvider.GetHidInfo()
        };
    }
}
