/*
 * Immutable value record holding Device Guard status codes and security-property lists, with a
 * Found flag alongside them.
 */
namespace TorvoNo.Windows.Common;

public readonly record struct Win32DeviceGuardInfo(
    bool Found,
    uint VirtualizationBasedSecurityStatus,
    uint CodeIntegrityPolicyEnforcementStatus,
    ushort[] AvailableSecurityProperties,
    ushort[] RequiredSecurityProperties,
    ushort[] SecurityServicesConfigured,
    ushort[] SecurityServicesRunning);
