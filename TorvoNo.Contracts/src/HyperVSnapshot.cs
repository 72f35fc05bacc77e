namespace TorvoNo.Contracts;

/// <summary>
/// Local Windows Hyper-V hypervisor presence and version.
/// </summary>
public sealed record HyperVSnapshot
{
    /// <summary>True if the Windows Hypervisor is present (HyperV-Hypervisor).</summary>
    public bool IsPresent { get; init; }

    /// <summary>Hypervisor name / version string, e.g. "Microsoft Hypervisor".</summary>
    public string? Name { get; init; }
}
