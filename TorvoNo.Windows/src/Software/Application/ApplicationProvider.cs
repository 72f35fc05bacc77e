/*
 * Lists installed programs by walking the uninstall registry keys under HKLM, covering both the
 * native view and the Wow6432Node view. Each subkey with a non-blank DisplayName becomes one
 * entry, holding its version, publisher, install location and parsed install date. Entries are not
 * deduplicated, so a program registered under both roots appears twice.
 */
using System.Runtime.Versioning;
using Microsoft.Win32;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Software.Application;

[SupportedOSPlatform("windows")]
public sealed class ApplicationProvider
{
    /// <summary>
    /// On 64-bit Windows, the second path holds the entries of 32-bit programs. The roots are read
    /// in this order.
    /// </summary>
    private static readonly string[] UninstallKeyPaths =
    [
        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
        @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
    ];

    public static ApplicationsSnapshot GetApplicationsInfo()
    {
        var applications = new List<ApplicationInfo>();

        // The outer try ends the scan only when an uninstall root itself fails, keeping the
        // applications added before it.
        try
        {
            foreach (var path in UninstallKeyPaths)
            {
                // A root that does not exist is skipped, so one missing view does not stop the
                // other.
                using var root = Registry.LocalMachine.OpenSubKey(path);
                if (root == null)
                    continue;

                foreach (var subKeyName in root.GetSubKeyNames())
                {
                    try
                    {
                        using var appKey = root.OpenSubKey(subKeyName);
                        if (appKey == null)
                            continue;

                        var displayName = appKey.GetValue("DisplayName")?.ToString() ?? string.Empty;
                        // Keys whose DisplayName is missing, empty or only whitespace are left out
                        // of the list.
                        if (string.IsNullOrWhiteSpace(displayName))
                            continue;

                        var version = appKey.GetValue("DisplayVersion")?.ToString() ?? string.Empty;
                        var publisher = appKey.GetValue("Publisher")?.ToString() ?? string.Empty;
                        var installDateRaw = appKey.GetValue("InstallDate")?.ToString();
                        var installDate = ParseInstallDate(installDateRaw);
                        var installLocation = appKey.GetValue("InstallLocation")?.ToString() ?? string.Empty;

                        applications.Add(new ApplicationInfo
                        {
                            Name = displayName,
                            Version = version,
                            Publisher = publisher,
                            InstallDate = installDate,
                            InstallLocation = installLocation
                        });
                    }
                    catch
                    {
                        // A key that cannot be read is skipped; the rest of the scan goes on.
                    }
                }
            }
        }
        catch
        {
        }

        return new ApplicationsSnapshot
        {
            Applications = applications
        };
    }

    /// <summary>
    /// Accepts only an eight-character value in year, month, day digit order, read as midnight UTC
    /// of that day. A ten-character value with dashes gives null, as does an impossible month such
    /// as 13 or an empty value.
    /// </summary>
    private static DateTimeOffset? ParseInstallDate(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw) || raw.Length != 8)
            return null;

        if (!DateTimeOffset.TryParseExact(
            raw,
            "yyyyMMdd",
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AssumeUniversal,
            out var parsed))
        {
            return null;
        }

        return parsed;
    }
}
