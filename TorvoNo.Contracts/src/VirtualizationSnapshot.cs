namespace TorvoNo.Contracts;

/// <summary>
/// VM/hypervisor environment signals.
/// </summary>
public sealed record VirtualizationSnapshot
{
    /// <summary>
    /// Gets the Hyper-V / Microsoft virtualization signals.
    /// </summary>
    public required HyperVSnapshot HyperV { get; init; }

    /// <summary>
    /// Gets the VMware signals.
    /// </summary>
    public required VMwareSnapshot VMware { get; init; }

    /// <summary>
    /// Gets the VirtualBox signals.
    /// </summary>
    public required VirtualBoxSnapshot VirtualBox { get; init; }

    /// <summary>
    /// Gets the KVM signals.
    /// </summary>
    public required KvmSnapshot Kvm { get; init; }

    /// <summary>
    /// Gets the Proxmox signals.
    /// </summary>
    public required ProxmoxSnapshot Proxmox { get; init; }
}
