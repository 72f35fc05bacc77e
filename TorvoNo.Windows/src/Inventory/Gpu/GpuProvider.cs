/*
 * Builds a GpuSnapshot for the first display adapter WMI reports, merging WMI fields with sensor
 * readings, a PCIe link lookup and several graphics API version probes. GetGpuInfo queries
 * Win32_VideoController once. It feeds that adapter's PnP id to the vendor and device regexes and
 * to GpuPcieLinkReader, and its manufacturer and name to the integrated-GPU heuristic. When
 * GpuSensorReader has a total VRAM figure, that figure wins over the WMI one. Each probe catches
 * its own failures and yields an empty string, null or zero, so one broken source leaves only its
 * fields empty.
 */
using System;
using System.IO;
using System.Management;
using System.Runtime.Versioning;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Gpu;

[SupportedOSPlatform("windows")]
public sealed class GpuProvider
{
    /// <summary>
    /// Capture the four hex digits after VEN_ and DEV_ in a PnP id; for example
    /// PCI\VEN_1A2B&amp;DEV_3C4D gives 1A2B and 3C4D.
    /// </summary>
    private static readonly Regex VendorIdPattern = new("VEN_([0-9A-Fa-f]{4})", RegexOptions.Compiled);
    private static readonly Regex DeviceIdPattern = new("DEV_([0-9A-Fa-f]{4})", RegexOptions.Compiled);
    /// <summary>
    /// Captures the dotted number after "CUDA Version:" in nvidia-smi output; for example "CUDA
    /// Version: 12.2" gives 12.2.
    /// </summary>
    private static readonly Regex CudaVersionPattern = new(@"CUDA Version:\s*([\d.]+)", RegexOptions.Compiled);

    public static GpuSnapshot GetGpuInfo()
    {
        var videoController = QueryWin32VideoController();
        var sensor = GpuSensorReader.GetPrimaryGpuSensors();

        // The sensor total is in MiB; for example 8192 MiB becomes 8192 × 1048576 = 8,589,934,592
        // bytes, otherwise WMI's AdapterRAM is used.
        var vramBytes = sensor?.VramTotalMb is double mb
            ? (long)(mb * 1024d * 1024d)
            : videoController.AdapterRamBytes;

        var vendorId = ExtractHex(VendorIdPattern, videoController.PnpDeviceId);
        var deviceId = ExtractHex(DeviceIdPattern, videoController.PnpDeviceId);
        // An empty PnP id from a failed WMI query makes the reader return (null, null).
        var (pcieGeneration, pcieLinkWidth) = GpuPcieLinkReader.GetPcieLink(videoController.PnpDeviceId);

        // Only NVIDIA adapters run nvidia-smi for the CUDA version; all others get an empty
        // string.
        var isNvidia = videoController.Manufacturer.Contains("NVIDIA", StringComparison.OrdinalIgnoreCase);

        // Missing sensor readings become 0 for clock and used VRAM, unlike the nullable PCIe
        // fields, so zero there can mean either no reading or a real zero.
        return new GpuSnapshot
        {
            Name = videoController.Name,
            Manufacturer = videoController.Manufacturer,
            VendorId = vendorId,
            DeviceId = deviceId,
            IsIntegrated = DetectIsIntegrated(videoController.Manufacturer, videoController.Name),
            AdapterRamBytes = vramBytes,
            DriverVersion = videoController.DriverVersion,
            DriverDate = videoController.DriverDate,
            PcieGeneration = pcieGeneration,
            PcieLinkWidth = pcieLinkWidth,
            CurrentClockMHz = sensor?.CoreClockMHz ?? 0d,
            VramUsedBytes = sensor?.VramUsedMb is double used
                ? (long)(used * 1024d * 1024d)
                : 0L,
            DirectXVersion = TryGetDirectXVersion(),
            VulkanVersion = TryGetVulkanVersion(),
            OpenGlVersion = TryGetOpenGlVersion(),
            CudaVersion = isNvidia ? TryGetCudaVersion() : string.Empty
        };
    }

    /// <summary>
    /// If the query throws or returns no rows, an all-empty record with zero RAM and no driver date
    /// is returned instead.
    /// </summary>
    private static Win32VideoControllerInfo QueryWin32VideoController()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name, AdapterCompatibility, AdapterRAM, DriverVersion, PNPDeviceID, DriverDate FROM Win32_VideoController");
            searcher.Options = WmiQueryOptions.Default;

            // The loop returns on its first row, so only the first adapter WMI yields is used and
            // any others are ignored.
            foreach (ManagementObject gpu in searcher.Get())
            {
                // Absent string properties become empty strings, and a missing AdapterRAM becomes
                // 0.
                return new Win32VideoControllerInfo(
                    Name: gpu["Name"]?.ToString() ?? string.Empty,
                    Manufacturer: gpu["AdapterCompatibility"]?.ToString() ?? string.Empty,
                    AdapterRamBytes: Convert.ToInt64(gpu["AdapterRAM"] ?? 0L),
                    DriverVersion: gpu["DriverVersion"]?.ToString() ?? string.Empty,
                    PnpDeviceId: gpu["PNPDeviceID"]?.ToString() ?? string.Empty,
                    DriverDate: ParseWmiDate(gpu["DriverDate"]?.ToString()));
            }
        }
        catch
        {
        }

        return new Win32VideoControllerInfo(
            Name: string.Empty,
            Manufacturer: string.Empty,
            AdapterRamBytes: 0L,
            DriverVersion: string.Empty,
            PnpDeviceId: string.Empty,
            DriverDate: null);
    }

    /// <summary>
    /// Converts a CIM datetime string with ManagementDateTimeConverter; blank or unparseable input
    /// yields null instead of throwing.
    /// </summary>
    internal static DateTimeOffset? ParseWmiDate(string? cimDateTime)
    {
        if (string.IsNullOrWhiteSpace(cimDateTime))
        {
            return null;
        }

        try
        {
            return new DateTimeOffset(ManagementDateTimeConverter.ToDateTime(cimDateTime));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Upper-cases the first capture group so ids read the same whatever case the PnP id used;
    /// returns empty when there is no match, including for empty input.
    /// </summary>
    private static string ExtractHex(Regex pattern, string input)
    {
        var match = pattern.Match(input);
        return match.Success ? match.Groups[1].Value.ToUpperInvariant() : string.Empty;
    }

    /// <summary>
    /// Name-based guess: null when both strings are blank, false for NVIDIA, and true for Intel
    /// unless the name contains "Arc". For AMD, discrete product names give false and APU graphics
    /// names give true. Discrete names are tested first, so a name matching both AMD lists counts
    /// as discrete.
    /// </summary>
    private static bool? DetectIsIntegrated(string manufacturer, string name)
    {
        if (string.IsNullOrWhiteSpace(manufacturer) && string.IsNullOrWhiteSpace(name))
        {
            return null;
        }

        if (manufacturer.Contains("NVIDIA", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        if (manufacturer.Contains("Intel", StringComparison.OrdinalIgnoreCase))
        {
            return !name.Contains("Arc", StringComparison.OrdinalIgnoreCase);
        }

        if (manufacturer.Contains("AMD", StringComparison.OrdinalIgnoreCase)
            || manufacturer.Contains("Advanced Micro Devices", StringComparison.OrdinalIgnoreCase))
        {
            if (name.Contains("Radeon RX", StringComparison.OrdinalIgnoreCase)
                || name.Contains("Radeon Pro", StringComparison.OrdinalIgnoreCase)
                || name.Contains("Radeon VII", StringComparison.OrdinalIgnoreCase)
                || name.Contains("FirePro", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (name.Contains("Radeon Graphics", StringComparison.OrdinalIgnoreCase)
                || name.Contains("Vega 3", StringComparison.OrdinalIgnoreCase)
                || name.Contains("Vega 6", StringComparison.OrdinalIgnoreCase)
                || name.Contains("Vega 7", StringComparison.OrdinalIgnoreCase)
                || name.Contains("Vega 8", StringComparison.OrdinalIgnoreCase)
                || name.Contains("Vega 11", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        // Other vendors, and AMD names matching neither list, are reported as unknown.
        return null;
    }

    /// <summary>
    /// Turns any exception from the DirectX reader into an empty string so this probe cannot abort
    /// the whole snapshot.
    /// </summary>
    private static string TryGetDirectXVersion()
    {
        try
        {
            return GpuDirectXVersionReader.GetMaxSupportedVersion();
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Same pattern as the DirectX probe: any exception from the OpenGL reader becomes an empty
    /// string.
    /// </summary>
    private static string TryGetOpenGlVersion()
    {
        try
        {
            return GpuOpenGlVersionReader.GetOpenGlVersion();
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Treats each value name under the Khronos Vulkan drivers key as a manifest path and returns
    /// the ICD.api_version string from the first existing manifest that has one. A missing key or
    /// no usable manifest gives empty, and a JSON error in any manifest ends the whole scan through
    /// the outer catch.
    /// </summary>
    private static string TryGetVulkanVersion()
    {
        try
        {
            using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Khronos\Vulkan\Drivers");
            if (key is null)
            {
                return string.Empty;
            }

            foreach (var valueName in key.GetValueNames())
            {
                if (string.IsNullOrWhiteSpace(valueName))
                {
                    continue;
                }

                // Value names that are not existing files are skipped rather than opened.
                if (!File.Exists(valueName))
                {
                    continue;
                }

                using var stream = File.OpenRead(valueName);
                using var json = JsonDocument.Parse(stream);

                // Requires an "ICD" object holding a string "api_version"; the string is returned
                // exactly as written.
                if (json.RootElement.TryGetProperty("ICD", out var icd)
                    && icd.TryGetProperty("api_version", out var apiVersion)
                    && apiVersion.ValueKind == JsonValueKind.String)
                {
                    return apiVersion.GetString() ?? string.Empty;
                }
            }
        }
        catch
        {
        }

        return string.Empty;
    }

    /// <summary>
    /// Runs nvidia-smi with no arguments and a 5000 timeout only when ShellCommand.Exists finds it.
    /// An unsuccessful result, output without a CUDA line, or any exception gives an empty string.
    /// </summary>
    private static string TryGetCudaVersion()
    {
        try
        {
            if (!ShellCommand.Exists("nvidia-smi"))
            {
                return string.Empty;
            }

            var result = ShellCommand.Run("nvidia-smi", string.Empty, 5000, null);
            if (!result.Success)
            {
                return string.Empty;
            }

            var match = CudaVersionPattern.Match(result.StdOut);
            return match.Success ? match.Groups[1].Value : string.Empty;
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Carries the six WMI fields read in QueryWin32VideoController; strings default to empty
    /// rather than null, so callers can use Contains and the regexes without null checks.
    /// </summary>
    private readonly record struct Win32VideoControllerInfo(
        string Name,
        string Manufacturer,
        long AdapterRamBytes,
        string DriverVersion,
        string PnpDeviceId,
        DateTimeOffset? DriverDate);
}
