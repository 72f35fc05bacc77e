/*
 * Implements IVirtualizationProvider by running the five hypervisor checks in turn and bundling
 * their snapshots. Each check catches its own exceptions, so one failing query leaves only its
 * field IsPresent false. The checks are independent, so several fields can be present at once.
 */
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Virtualization.HyperV;
using TorvoNo.Windows.Virtualization.KVM;
using TorvoNo.Windows.Virtualization.Proxmox;
using TorvoNo.Windows.Virtualization.VirtualBox;
using TorvoNo.Windows.Virtualization.VMware;

namespace TorvoNo.Windows.Virtualization;

[SupportedOSPlatform("windows")]
public sealed class WindowsVirtualizationProvider : IVirtualizationProvider
{
    public VirtualizationSnapshot GetVirtualization()
        => new()
        {
            HyperV = HyperVProvider.GetHyperVInfo(),
            VMware = VMwareProvider.GetVMwareInfo(),
            VirtualBox = VirtualBoxProvider.GetVirtualBoxInfo(),
            Kvm = KvmProvider.GetKvmInfo(),
            Proxmox = ProxmoxProvider.GetProxmoxInfo()
        };
}
