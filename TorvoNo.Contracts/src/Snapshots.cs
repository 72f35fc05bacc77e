/*
 * Declares immutable records holding a point-in-time reading of processor details, antivirus
 * protection state, virtualization-based and credential security status, and per-interface DHCP
 * settings. All properties are init-only, so values are set once in an object initializer. Unset
 * strings read as empty and the lease list as an empty array, not null.
 */
using System;
using System.Collections.Generic;

namespace TorvoNo.Contracts;

public sealed record CpuSnapshot
{
    public string Manufacturer { get; init; } = string.Empty;
    public string Name { get; init; } = string.Empty;
    public string Architecture { get; init; } = string.Empty;
    public int CoreCount { get; init; }
    public int LogicalProcessors { get; init; }
    /// <summary>
    /// A double in megahertz, so fractional clock rates survive, while the cache sizes below are
    /// whole kilobytes.
    /// </summary>
    public double MaxClockMHz { get; init; }
    public int L1CacheKb { get; init; }
    public int L2CacheKb { get; init; }
    public int L3CacheKb { get; init; }
    public bool VirtualizationEnabled { get; init; }
    public string Socket { get; init; } = string.Empty;
    public string Instructions { get; init; } = string.Empty;
}

public sealed record DefenderSnapshot
{
    public bool RealTimeProtectionEnabled { get; init; }
    public bool CloudProtectionEnabled { get; init; }
    public bool TamperProtectionEnabled { get; init; }
    public string EngineVersion { get; init; } = string.Empty;
    public string SignatureVersion { get; init; } = string.Empty;
    /// <summary>
    /// Null means no scan time is recorded, because unlike the string members this one has no empty
    /// default.
    /// </summary>
    public DateTimeOffset? LastScan { get; init; }
    public string ThreatStatus { get; init; } = string.Empty;
}

public sealed record DeviceGuardSnapshot
{
    public bool VbsEnabled { get; init; }
    public bool CodeIntegrityPolicyEnforced { get; init; }
    public string AvailableSecurityProperties { get; init; } = string.Empty;
    public string RequiredSecurityProperties { get; init; } = string.Empty;
}

public sealed record CredentialGuardSnapshot
{
    public bool IsConfigured { get; init; }
    public bool IsRunning { get; init; }
    public string SecurityServicesRunning { get; init; } = string.Empty;
}

public sealed record DhcpSnapshot
{
    /// <summary>
    /// A snapshot with no interfaces enumerates zero leases instead of holding null.
    /// </summary>
    public IReadOnlyList<DhcpLeaseInfo> Leases { get; init; } = Array.Empty<DhcpLeaseInfo>();
}

public sealed record DhcpLeaseInfo
{
    public string InterfaceName { get; init; } = string.Empty;
    public bool IsDhcpEnabled { get; init; }
    public string DhcpServerAddress { get; init; } = string.Empty;
}
