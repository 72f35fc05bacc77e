/*
 * Tests how the WDAC, Device Guard and Credential Guard providers read one Win32DeviceGuardInfo
 * record, built here by hand instead of queried from the system. Data makes a found record with
 * available properties 1, 2, 3 and required 2; NotFound is the record with its first flag false.
 */
using TorvoNo.Windows.Common;
using TorvoNo.Windows.Security.CredentialGuard;
using TorvoNo.Windows.Security.DeviceGuard;
using TorvoNo.Windows.Security.WDAC;

namespace TorvoNo.Tests.Windows;

public sealed class DeviceGuardTests
{
    private static Win32DeviceGuardInfo Data(uint vbs = 0, uint codeIntegrity = 0, ushort[]? configured = null, ushort[]? running = null) =>
        new(true, vbs, codeIntegrity, [1, 2, 3], [2], configured ?? [], running ?? []);

    private static readonly Win32DeviceGuardInfo NotFound = new(false, 0, 0, [], [], [], []);

    /// <summary>
    /// Code integrity status 0, 1 and 2 map to Off, Audit and Enforced, and only 2 counts as
    /// enforced; an unlisted value such as 9 gives Unknown.
    /// </summary>
    [Theory]
    [InlineData(0u, false, "Off")]
    [InlineData(1u, false, "Audit")]
    [InlineData(2u, true, "Enforced")]
    [InlineData(9u, false, "Unknown")]
    public void Wdac_maps_the_code_integrity_status(uint status, bool enforced, string mode)
    {
        var wdac = WdacProvider.GetWdacInfo(Data(codeIntegrity: status));

        Assert.Equal((enforced, mode), (wdac.PolicyEnforced, wdac.PolicyMode));
    }

    [Fact]
    public void Without_device_guard_data_wdac_and_credential_guard_are_unknown_and_device_guard_is_off()
    {
        Assert.Equal("Unknown", WdacProvider.GetWdacInfo(NotFound).PolicyMode);
        Assert.Equal(new() { IsConfigured = false, IsRunning = false, SecurityServicesRunning = "Unknown" },
            CredentialGuardProvider.GetCredentialGuardInfo(NotFound));
        Assert.Equal(new(), DeviceGuardProvider.GetDeviceGuardInfo(NotFound));
    }

    [Theory]
    [InlineData(1u, false)]
    [InlineData(2u, true)]
    public void Device_guard_counts_vbs_as_enabled_only_when_it_runs(uint vbsStatus, bool enabled)
    {
        var deviceGuard = DeviceGuardProvider.GetDeviceGuardInfo(Data(vbs: vbsStatus, codeIntegrity: 2));

        // The property lists come out joined with a comma and space, as in 1, 2, 3.
        Assert.Equal(new() { VbsEnabled = enabled, CodeIntegrityPolicyEnforced = true, AvailableSecurityProperties = "1, 2, 3", RequiredSecurityProperties = "2" }, deviceGuard);
    }

    [Fact]
    public void Credential_guard_tells_configured_from_running()
    {
        var configuredOnly = CredentialGuardProvider.GetCredentialGuardInfo(Data(configured: [1], running: [2]));
        var running = CredentialGuardProvider.GetCredentialGuardInfo(Data(configured: [1], running: [1, 2]));

        // Configured [1] with running [2] is configured but not running; once running also holds 1
        // it is running, and SecurityServicesRunning lists the running values as text.
        Assert.Equal((true, false, "2"), (configuredOnly.IsConfigured, configuredOnly.IsRunning, configuredOnly.SecurityServicesRunning));
        Assert.Equal((true, true, "1, 2"), (running.IsConfigured, running.IsRunning, running.SecurityServicesRunning));
    }
}
