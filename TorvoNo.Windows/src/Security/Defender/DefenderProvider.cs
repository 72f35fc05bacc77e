using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;
using TorvoNo.Windows.Inventory.Gpu;

namespace TorvoNo.Windows.Security.Defender;

[SupportedOSPlatform("windows")]
public sealed class DefenderProvider
{
    private const string DefenderNamespace = @"root\Microsoft\Windows\Defender";

    /// <summary>
    /// Reads the first MSFT_MpComputerStatus instance; no instance or a failed query gives an empty
    /// snapshot.
    /// </summary>
    public static DefenderSnapshot GetDefenderInfo()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                DefenderNamespace,
                "SELECT RealTimeProtectionEnabled, IsTamperProtected, AMEngineVersion, AntivirusSignatureVersion, QuickScanEndTime, FullScanEndTime, ComputerState FROM MSFT_MpComputerStatus");
            searcher.Options = WmiQueryOptions.Default;

            foreach (ManagementObject status in searcher.Get())
            {
                var quickScan = GpuProvider.ParseWmiDate(status["QuickScanEndTime"]?.ToString());
                var fullScan = GpuProvider.ParseWmiDate(status["FullScanEndTime"]?.ToString());

                return new DefenderSnapshot
                {
                    RealTimeProtectionEnabled = Convert.ToBoolean(status["RealTimeProtectionEnabled"] ?? false),
                    CloudProtectionEnabled = IsCloudProtectionEnabled(),
                    TamperProtectionEnabled = Convert.ToBoolean(status["IsTamperProtected"] ?? false),
                    EngineVersion = status["AMEngineVersion"]?.ToString() ?? string.Empty,
                    SignatureVersion = status["AntivirusSignatureVersion"]?.ToString() ?? string.Empty,
                    // The later of the quick and full scans is the last scan.
                    LastScan = quickScan > fullScan || fullScan is null ? quickScan : fullScan,
                    ThreatStatus = MapComputerState(Convert.ToUInt32(status["ComputerState"] ?? 0u))
                };
            }
        }
        catch
        {
        }

        return new DefenderSnapshot();
    }

    /// <summary>
    /// MAPSReporting 0 means cloud-delivered protection is off; 1 and 2 are its basic and advanced
    /// levels.
    /// </summary>
    private static bool IsCloudProtectionEnabled()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(DefenderNamespace, "SELECT MAPSReporting FROM MSFT_MpPreference");
            searcher.Options = WmiQueryOptions.Default;

            foreach (ManagementObject preference in searcher.Get())
            {
                return Convert.ToUInt32(preference["MAPSReporting"] ?? 0u) != 0;
            }
        }
        catch
        {
        }

        return false;
    }

    /// <summary>
    /// ComputerState is a bit field; 0 is a clean machine and the lowest set bit is reported.
    /// </summary>
    private static string MapComputerState(uint state)
    {
        return state switch
        {
            0 => "Clean",
            _ when (state & 1) != 0 => "PendingFullScan",
            _ when (state & 2) != 0 => "PendingReboot",
            _ when (state & 4) != 0 => "PendingManualSteps",
            _ when (state & 8) != 0 => "PendingOfflineScan",
            _ when (state & 16) != 0 => "CriticalFailure",
            _ => "Unknown"
        };
    }
}
