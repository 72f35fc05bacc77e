/*
 * Gathers Windows version, license and locale facts into an OsSnapshot. Version data comes from
 * the CurrentVersion registry key, activation from a WMI licensing query, and uptime, time zone
 * and UI language from the runtime. If the key is missing or reading it throws, Fallback returns a
 * reduced snapshot that still carries activation, architecture, uptime and locale data.
 */
using Microsoft.Win32;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;
using System.Globalization;
using System.Management;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.OperatingSystem;

[SupportedOSPlatform("windows")]
public sealed class WindowsOsProvider : IOsProvider
{
    private const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
    /// <summary>
    /// Restricts the licensing query to one application's products. It is used only in
    /// GetActivationInfo.
    /// </summary>
    private const string WindowsLicensingApplicationId = "55c92734-d682-4d71-983e-d6ec3f16059f";

    public OsSnapshot GetOsInfo()
    {
        try
        {
            using var key = Registry.LocalMachine.OpenSubKey(CurrentVersionKey);
            if (key == null)
            {
                return Fallback();
            }

            var productName = key.GetValue("ProductName")?.ToString() ?? "Unknown";
            var majorVersionValue = key.GetValue("CurrentMajorVersionNumber");
            var minorVersionValue = key.GetValue("CurrentMinorVersionNumber");
            var buildNumber = key.GetValue("CurrentBuildNumber")?.ToString() ?? string.Empty;
            var displayVersion = key.GetValue("DisplayVersion")?.ToString() ?? key.GetValue("ReleaseId")?.ToString() ?? string.Empty;
            // A missing UBR reads as 0, so PatchLevel is then "0" rather than empty.
            var patchLevel = Convert.ToInt32(key.GetValue("UBR") ?? 0);
            // InstallDate holds Unix seconds. A value of 0 or a missing value leaves InstallDate
            // null in the snapshot.
            var installDate = Convert.ToInt64(key.GetValue("InstallDate") ?? 0L);

            var normalizedProduct = NormalizeProductName(productName, buildNumber);
            // With both registry numbers present, 10, 0 and "22631" give "10.0.22631". If either
            // number is missing, the runtime's OS version string is used instead.
            var kernel = majorVersionValue != null && minorVersionValue != null
                ? $"{majorVersionValue}.{minorVersionValue}.{buildNumber}"
                : Environment.OSVersion.Version.ToString();

            var activation = GetActivationInfo();

            return new OsSnapshot
            {
                ProductName = normalizedProduct,
                DisplayVersion = displayVersion,
                Architecture = RuntimeInformation.OSArchitecture.ToString(),
                LicenseType = activation.LicenseType,
                ActivationStatus = activation.Status,
                IsActivated = activation.IsActivated,
                InstallDate = installDate <= 0 ? null : DateTimeOffset.FromUnixTimeSeconds(installDate),
                Build = buildNumber,
                Kernel = kernel,
                PatchLevel = patchLevel.ToString(),
                Uptime = GetUptime(),
                TimeZoneId = TimeZoneInfo.Local.Id,
                Language = CultureInfo.InstalledUICulture.Name,
                UtcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTimeOffset.UtcNow)
            };
        }
        catch
        {
            return Fallback();
        }
    }

    /// <summary>
    /// Environment.TickCount64 counts milliseconds since boot, so this is system uptime, not
    /// process uptime.
    /// </summary>
    private static TimeSpan GetUptime()
    {
        return TimeSpan.FromMilliseconds(Environment.TickCount64);
    }

    /// <summary>
    /// For example, "Windows 10 Pro" with build "22631" becomes "Windows 11 Pro". Build "19045", or
    /// a build that is not a number, leaves the name unchanged.
    /// </summary>
    private static string NormalizeProductName(string productName, string buildNumber)
    {
        // Some Win10 client images retain "Windows 10" in ProductName even though the build is Windows 11.
        if (int.TryParse(buildNumber, out var build)
            && build >= 22000
            && productName.StartsWith("Windows 10", StringComparison.OrdinalIgnoreCase))
        {
            return "Windows 11" + productName.Substring("Windows 10".Length);
        }

        return productName;
    }

    /// <summary>
    /// Used when the registry key cannot be read. DisplayVersion and InstallDate stay unset, and
    /// Kernel comes from the runtime version.
    /// </summary>
    private static OsSnapshot Fallback()
    {
        var activation = GetActivationInfo();
        return new OsSnapshot
        {
            ProductName = "Unknown",
            Architecture = RuntimeInformation.OSArchitecture.ToString(),
            LicenseType = activation.LicenseType,
            ActivationStatus = activation.Status,
            IsActivated = activation.IsActivated,
            Build = string.Empty,
            Kernel = Environment.OSVersion.Version.ToString(),
            PatchLevel = string.Empty,
            Uptime = GetUptime(),
            TimeZoneId = TimeZoneInfo.Local.Id,
            Language = CultureInfo.InstalledUICulture.Name,
            UtcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTimeOffset.UtcNow)
        };
    }

    /// <summary>
    /// Returns the first licensing product that has a partial key for the application ID, because
    /// the loop returns on its first row. No rows, or any WMI failure, gives not activated with an
    /// empty license type and status.
    /// </summary>
    private static (bool IsActivated, string LicenseType, string Status) GetActivationInfo()
    {
        try
        {
            var query = "SELECT LicenseStatus, ProductKeyChannel FROM SoftwareLicensingProduct WHERE ApplicationID = '" + WindowsLicensingApplicationId + "' AND PartialProductKey IS NOT NULL";
            using var searcher = new ManagementObjectSearcher(@"root\cimv2", query);
            searcher.Options = WmiQueryOptions.Default;

            foreach (ManagementObject obj in searcher.Get())
            {
                var licenseStatus = Convert.ToUInt32(obj["LicenseStatus"] ?? 0u);
                var channel = obj["ProductKeyChannel"]?.ToString() ?? string.Empty;

                return (
                    IsActivated: licenseStatus == 1u,
                    LicenseType: NormalizeLicenseType(channel),
                    Status: MapLicenseStatus(licenseStatus));
            }
        }
        catch
        {
            // ignore
        }

        return (IsActivated: false, LicenseType: string.Empty, Status: string.Empty);
    }

    /// <summary>
    /// Keeps the text before the first colon: "OEM:DM" gives "OEM", "Retail" stays "Retail", and
    /// blank input gives "Unknown".
    /// </summary>
    private static string NormalizeLicenseType(string channel)
    {
        if (string.IsNullOrWhiteSpace(channel))
        {
            return "Unknown";
        }

        var splitIndex = channel.IndexOf(':');
        // A leading colon (index 0) returns the whole string rather than an empty prefix.
        if (splitIndex <= 0)
        {
            return channel;
        }

        return channel.Substring(0, splitIndex);
    }

    /// <summary>
    /// Any code above 6 maps to "Unknown".
    /// </summary>
    private static string MapLicenseStatus(uint licenseStatus)
    {
        return licenseStatus switch
        {
            0u => "Unlicensed",
            1u => "Licensed",
            2u => "Initial grace period",
            3u => "Additional grace period",
            4u => "Non-genuine grace period",
            5u => "Notification",
            6u => "Extended grace period",
            _ => "Unknown"
        };
    }
}
