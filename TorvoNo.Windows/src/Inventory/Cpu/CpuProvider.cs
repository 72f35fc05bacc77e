/*
 * Builds a CPU snapshot from several sources: the registry key for processor 0, totals from
 * Win32_Processor and Win32_CacheMemory, Win32_ComputerSystem, and kernel32 feature checks. Each
 * helper catches its own failures and returns zero, false or empty, so one unavailable source
 * leaves only its own fields blank. Temperature and usage come from separate calls. Temperature
 * tries the shared sensor reader first and falls back to the first ACPI thermal zone.
 */
using TorvoNo.Windows.Common;
using System.Management;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Runtime.Versioning;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Inventory.Cpu;

/// <summary>
/// Collects CPU inventory details from registry, Win32_Processor and CacheMemory.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class CpuProvider
{
    /// <summary>
    /// Holds totals across every Win32_Processor instance. On a multi-socket machine the core and
    /// cache values are sums, while Socket holds the first non-blank designation.
    /// </summary>
    private readonly record struct Win32ProcessorInfo(
        int Cores,
        int L2CacheKb,
        int L3CacheKb,
        bool VirtualizationFirmware,
        string Socket);

    /// <summary>
    /// Only the first processor's key is read, so name, vendor and clock all reflect processor 0.
    /// </summary>
    private const string CpuRegistryPath = @"HARDWARE\DESCRIPTION\System\CentralProcessor\0";

    // Processor feature flags for IsProcessorFeaturePresent
    private const uint PF_MMX_INSTRUCTIONS_AVAILABLE = 3;
    private const uint PF_XMMI_INSTRUCTIONS_AVAILABLE = 6;   // SSE
    private const uint PF_XMMI64_INSTRUCTIONS_AVAILABLE = 10;
    private const uint PF_SSE3_INSTRUCTIONS_AVAILABLE = 13;
    private const uint PF_SSSE3_INSTRUCTIONS_AVAILABLE = 36;
    private const uint PF_SSE4_1_INSTRUCTIONS_AVAILABLE = 37;
    private const uint PF_SSE4_2_INSTRUCTIONS_AVAILABLE = 38;
    private const uint PF_AVX_INSTRUCTIONS_AVAILABLE = 39;
    private const uint PF_AVX2_INSTRUCTIONS_AVAILABLE = 40;
    private const uint PF_AVX512F_INSTRUCTIONS_AVAILABLE = 41;

    /// <summary>
    /// Each PF_ constant above is passed to this call. A false result just leaves that name out of
    /// the instruction list.
    /// </summary>
    [DllImport("kernel32.dll")]
    private static extern bool IsProcessorFeaturePresent(uint processorFeature);

    public static CpuSnapshot GetCpuInfo()
    {
        var win32Cpu = QueryWin32Processor();
        
        return new CpuSnapshot
        {
            Manufacturer = GetRegistryValue(CpuRegistryPath, "VendorIdentifier"),
            Name = GetRegistryValue(CpuRegistryPath, "ProcessorNameString"),
            Architecture = RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant(),
            CoreCount = win32Cpu.Cores > 0 ? win32Cpu.Cores : Environment.ProcessorCount,
            LogicalProcessors = Environment.ProcessorCount,
            MaxClockMHz = GetMaxClockMHz(),
            L1CacheKb = QueryL1CacheKb(),
            L2CacheKb = win32Cpu.L2CacheKb,
            L3CacheKb = win32Cpu.L3CacheKb,
            VirtualizationEnabled = win32Cpu.VirtualizationFirmware || IsHypervisorPresent(),
            Socket = win32Cpu.Socket,
            Instructions = GetInstructions(),
        };
    }

    public static double? GetCurrentTemperatureCelsius()
    {
        var reading = CpuTemperatureReader.GetCpuTemperatureCelsius();
        // Any value from the sensor reader wins, even 0. The ACPI path only runs when that reading
        // is null.
        return reading ?? GetAcpiFallbackTemperature();
    }

    private static double? GetAcpiFallbackTemperature()
    {
        try
        {
            // Only the first ACPI zone is used, and an empty sensor list yields null.
            return AcpiTemperatureProvider.GetTemperatureInfo().Sensors.FirstOrDefault()?.TemperatureCelsius;
        }
        catch
        {
            return null;
        }
    }

    private static string GetRegistryValue(string path, string key)
    {
        using var registryKey = Registry.LocalMachine.OpenSubKey(path);
        // A missing key or value gives an empty string instead of null, which GetMaxClockMHz then
        // fails to parse and turns into 0.
        return registryKey?.GetValue(key)?.ToString() ?? string.Empty;
    }

    private static Win32ProcessorInfo QueryWin32Processor()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT NumberOfCores, L2CacheSize, L3CacheSize, VirtualizationFirmwareEnabled, SocketDesignation FROM Win32_Processor");
            searcher.Options = WmiQueryOptions.Default;
            
            var totalCores = 0;
            var totalL2 = 0;
            var totalL3 = 0;
            var virtualization = false;
            var socket = string.Empty;
            
            foreach (var mo in searcher.Get().Cast<ManagementObject>())
            {
                // Missing properties count as 0, so one incomplete processor entry does not stop
                // the totals.
                totalCores += Convert.ToInt32(mo["NumberOfCores"] ?? 0);
                totalL2 += Convert.ToInt32(mo["L2CacheSize"] ?? 0);
                totalL3 += Convert.ToInt32(mo["L3CacheSize"] ?? 0);
                virtualization |= Convert.ToBoolean(mo["VirtualizationFirmwareEnabled"] ?? false);
                
                // Keeps the first non-blank, trimmed designation, and later processors cannot
                // overwrite it.
                if (string.IsNullOrEmpty(socket))
                {
                    var socketValue = mo["SocketDesignation"]?.ToString()?.Trim();
                    if (!string.IsNullOrEmpty(socketValue))
                        socket = socketValue;
                }
            }
            
            return new Win32ProcessorInfo(
                Cores: totalCores,
                L2CacheKb: totalL2,
                L3CacheKb: totalL3,
                VirtualizationFirmware: virtualization,
                Socket: socket);
        }
        catch
        {
            // An all-zero result signals failure, and GetCpuInfo then falls back to
            // Environment.ProcessorCount for cores.
            return new Win32ProcessorInfo(0, 0, 0, false, string.Empty);
        }
    }

    /// <summary>
    /// Sums InstalledSize over every cache entry the WHERE clause matches and reports that total as
    /// the L1 size. Any failure gives 0.
    /// </summary>
    private static int QueryL1CacheKb()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT InstalledSize FROM Win32_CacheMemory WHERE Level = 3");
            searcher.Options = WmiQueryOptions.Default;
            
            var totalL1 = 0;
            foreach (var mo in searcher.Get().Cast<ManagementObject>())
            {
                totalL1 += Convert.ToInt32(mo["InstalledSize"] ?? 0);
            }
            return totalL1;
        }
        catch
        {
            return 0;
        }
    }

    private static bool IsHypervisorPresent()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT HypervisorPresent FROM Win32_ComputerSystem");
            searcher.Options = WmiQueryOptions.Default;
            
            // Returns from the first row only. No rows and an exception both end at false.
            foreach (var obj in searcher.Get())
            {
                return Convert.ToBoolean(obj["HypervisorPresent"] ?? false);
            }
        }
        catch
        {
        }

        return false;
    }

    private static string GetInstructions()
    {
        try
        {
            var features = new[]
            {
                (PF_MMX_INSTRUCTIONS_AVAILABLE, "MMX"),
                (PF_XMMI_INSTRUCTIONS_AVAILABLE, "SSE"),
                (PF_XMMI64_INSTRUCTIONS_AVAILABLE, "SSE2"),
                (PF_SSE3_INSTRUCTIONS_AVAILABLE, "SSE3"),
                (PF_SSSE3_INSTRUCTIONS_AVAILABLE, "SSSE3"),
                (PF_SSE4_1_INSTRUCTIONS_AVAILABLE, "SSE4.1"),
                (PF_SSE4_2_INSTRUCTIONS_AVAILABLE, "SSE4.2"),
                (PF_AVX_INSTRUCTIONS_AVAILABLE, "AVX"),
                (PF_AVX2_INSTRUCTIONS_AVAILABLE, "AVX2"),
                (PF_AVX512F_INSTRUCTIONS_AVAILABLE, "AVX-512"),
            };

            // Filters in table order, so the joined string keeps that order. For example, it gives
            // "MMX, SSE, SSE2, SSE3" when only the first four features are present.
            var availableFeatures = features
                .Where(f => IsProcessorFeaturePresent(f.Item1))
                .Select(f => f.Item2);

            return string.Join(", ", availableFeatures);
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Returns the current CPU usage as a percentage (0–100).
    /// Uses LoadPercentage from Win32_Processor via WMI.
    /// </summary>
    public static double GetCurrentUsagePercent()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT LoadPercentage FROM Win32_Processor");
            searcher.Options = WmiQueryOptions.Default;

            double totalLoad = 0;
            var count = 0;

            // Averages only instances that report a load. Two sockets at 30 and 45 give 37.5, and
            // a null entry is left out of both the sum and the count.
            foreach (ManagementObject obj in searcher.Get())
            {
                var load = obj["LoadPercentage"];
                if (load is not null)
                {
                    totalLoad += Convert.ToDouble(load);
                    count++;
                }
            }

            // If no processor reports a load, or any exception occurs, the result is 0 rather than
            // a missing value.
            return count > 0 ? Math.Round(totalLoad / count, 1) : 0d;
        }
        catch
        {
            return 0d;
        }
    }

    private static double GetMaxClockMHz()
    {
        try
        {
            var value = GetRegistryValue(CpuRegistryPath, "~MHz");
            // The registry "~MHz" value is parsed as text, and an empty or non-numeric string
            // gives 0.
            return double.TryParse(value, out var frequency) ? frequency : 0d;
        }
        catch
        {
            return 0d;
        }
    }
}
