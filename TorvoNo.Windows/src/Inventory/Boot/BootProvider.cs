/*
 * Assembles a BootSnapshot from separate sources: the UEFI provider for firmware mode, bcdedit for
 * the boot manager, firmware entries and the full BCD text, the Storage WMI namespace for
 * partition data, the registry for Secure Boot, the event logs, and reagentc. Each reader catches
 * its own errors and returns an empty, false, null or "Unknown" value, so a missing tool or log
 * only degrades its own field. An exception outside the readers yields a default BootSnapshot.
 */
using System.Diagnostics.Eventing.Reader;
using System.Management;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Boot;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class BootProvider
{
    public static BootSnapshot GetBootInfo()
    {
        try
        {
            var firmware = Uefi.UefiProvider.GetUefiInfo();
            var bootManager = ReadBootManagerInfo();
            var uefiEntries = ReadFirmwareBootEntries();
            // Uptime is read once and used for both LastBootTime and UptimeSeconds. For example,
            // 90500 ms gives UptimeSeconds 90 by integer division, and a boot time 90.5 s before
            // now.
            var uptimeMs = Environment.TickCount64;

            // BootManager falls back to "Windows Boot Manager" when bcdedit gives no description.
            // SecureBoot short-circuits to false on non-UEFI firmware without reading the
            // registry.
            return new BootSnapshot
            {
                BootMode = firmware.IsUefi ? "UEFI" : "Legacy",
                BootManager = bootManager.Description.Length > 0 ? bootManager.Description : "Windows Boot Manager",
                BootloaderPath = bootManager.Path,
                PartitionStyle = ReadBootDiskPartitionStyle(),
                EfiPartitionPresent = HasEfiSystemPartition(),
                SecureBoot = firmware.IsUefi && ReadSecureBootState(),
                BootTimeSeconds = ReadBootTimeSeconds(),
                FirmwareTimeSeconds = null,
                LastBootTime = DateTimeOffset.UtcNow - TimeSpan.FromMilliseconds(uptimeMs),
                UptimeSeconds = uptimeMs / 1000,
                RecoveryEnabled = ReadRecoveryEnabled(),
                BootEntriesCount = uefiEntries.Count,
                UefiBootEntries = uefiEntries,
                BcdConfiguration = ReadBcdAll(),
                RecentBootEvents = ReadRecentBootEvents()
            };
        }
        catch
        {
            return new BootSnapshot();
        }
    }

    /// <summary>
    /// Runs bcdedit /enum {bootmgr} and takes its description and path lines. A failed run gives
    /// two empty strings, which GetBootInfo turns into the default manager name and an empty path.
    /// </summary>
    private static BootManagerInfo ReadBootManagerInfo()
    {
        try
        {
            var result = ShellCommand.Run("bcdedit.exe", "/enum {bootmgr}", 4000);
            if (!result.Success) return new BootManagerInfo(string.Empty, string.Empty);

            var description = MatchLineValue(result.StdOut, "description");
            var path = MatchLineValue(result.StdOut, "path");
            return new BootManagerInfo(description, path);
        }
        catch
        {
            return new BootManagerInfo(string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// The raw text of bcdedit /enum all goes into BcdConfiguration unparsed. If the command fails,
    /// an empty string is used instead.
    /// </summary>
    private static string ReadBcdAll()
    {
        try
        {
            var result = ShellCommand.Run("bcdedit.exe", "/enum all", 5000);
            return result.Success ? result.StdOut : string.Empty;
        }
        catch
        {
            return string.Empty;
        }
    }

    private static List<UefiBootEntry> ReadFirmwareBootEntries()
    {
        var entries = new List<UefiBootEntry>();
        try
        {
            var result = ShellCommand.Run("bcdedit.exe", "/enum firmware", 4000);
            if (!result.Success) return entries;

            // The output is normalized to LF and split at blank lines, so each block holds one
            // entry's lines. A block without an identifier line adds nothing.
            var blocks = Regex.Split(result.StdOut.Replace("\r\n", "\n"), "\\n\\s*\\n");
            foreach (var block in blocks)
            {
                var id = MatchLineValue(block, "identifier");
                if (id.Length == 0) continue;

                entries.Add(new UefiBootEntry
                {
                    Id = id,
                    Description = MatchLineValue(block, "description"),
                    Device = MatchLineValue(block, "device"),
                    Path = MatchLineValue(block, "path")
                });
            }
        }
        catch
        {
            // BCD may be unavailable on hardened images; surface partial results.
        }
        return entries;
    }

    /// <summary>
    /// Finds the first line, in any letter case, that starts with key followed by whitespace, and
    /// returns the rest of that line trimmed. For example, "path   \EFI\boot\a.efi" with key "path"
    /// gives \EFI\boot\a.efi. The required whitespace stops a longer word such as "pathx" from
    /// matching.
    /// </summary>
    private static string MatchLineValue(string text, string key)
    {
        var match = Regex.Match(text, "^\\s*" + Regex.Escape(key) + "\\s+(.+?)\\s*$",
            RegexOptions.Multiline | RegexOptions.IgnoreCase);
        return match.Success ? match.Groups[1].Value.Trim() : string.Empty;
    }

    private readonly record struct BootManagerInfo(string Description, string Path);

    /// <summary>
    /// Prefers the disk flagged IsBoot. If none is, it falls back to the first disk flagged
    /// IsSystem. It returns "Unknown" when neither exists or when the Storage namespace query
    /// fails.
    /// </summary>
    private static string ReadBootDiskPartitionStyle()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "root\\Microsoft\\Windows\\Storage",
                "SELECT PartitionStyle, IsBoot, IsSystem FROM MSFT_Disk");
            searcher.Options = WmiQueryOptions.Default;

            ManagementObject? firstSystem = null;
            foreach (ManagementObject disk in searcher.Get())
            {
                bool isBoot = disk["IsBoot"] is bool b && b;
                bool isSystem = disk["IsSystem"] is bool s && s;
                if (isBoot)
                    return MapPartitionStyle(disk["PartitionStyle"]);

                if (isSystem && firstSystem == null) firstSystem = disk;
            }

            return firstSystem is null ? "Unknown" : MapPartitionStyle(firstSystem["PartitionStyle"]);
        }
        catch
        {
            return "Unknown";
        }
    }

    /// <summary>
    /// A null style is read as 0, which maps to "Unknown" like any value other than 1 or 2.
    /// </summary>
    private static string MapPartitionStyle(object? value) => Convert.ToUInt16(value ?? (ushort)0) switch
    {
        1 => "MBR",
        2 => "GPT",
        _ => "Unknown"
    };

    /// <summary>
    /// Returns true as soon as WMI returns any partition with the queried GPT type. No match, or a
    /// failed query, gives false.
    /// </summary>
    private static bool HasEfiSystemPartition()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "root\\Microsoft\\Windows\\Storage",
                "SELECT GptType FROM MSFT_Partition WHERE GptType = '{c12a7328-f81f-11d2-ba4b-00a0c93ec93b}'");
            searcher.Options = WmiQueryOptions.Default;
            foreach (ManagementObject _ in searcher.Get())
                return true;
            return false;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Secure Boot counts as on only when UEFISecureBootEnabled exists and converts to 1. A missing
    /// key, a missing value or any other number gives false.
    /// </summary>
    private static bool ReadSecureBootState()
    {
        try
        {
            using var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\SecureBoot\State");
            var value = key?.GetValue("UEFISecureBootEnabled");
            return value != null && Convert.ToInt32(value) == 1;
        }
        catch
        {
            return false;
        }
    }

    private static double? ReadBootTimeSeconds()
    {
        try
        {
            // ReverseDirection makes the reader return the newest matching event first, so only
            // the latest record is examined.
            var query = new EventLogQuery(
                "Microsoft-Windows-Diagnostics-Performance/Operational",
                PathType.LogName,
                "*[System[(EventID=100)]]")
            {
                ReverseDirection = true
            };

            using var reader = new EventLogReader(query);
            using var record = reader.ReadEvent();
            // With fewer than six properties there is no index 5 to read, so the method returns
            // null.
            if (record?.Properties is null || record.Properties.Count <= 5) return null;

            // The sixth property (BootTime) is the boot duration in milliseconds. For example, 32500
            // becomes 32.5 s; zero or negative gives null.
            var durationMs = Convert.ToDouble(record.Properties[5].Value);
            return durationMs > 0 ? durationMs / 1000 : null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Recovery is reported as on when reagentc /info succeeds and its output contains "Enabled"
    /// anywhere, compared case-insensitively.
    /// </summary>
    private static bool ReadRecoveryEnabled()
    {
        try
        {
            var result = ShellCommand.Run("reagentc.exe", "/info", 5000);
            if (!result.Success) return false;
            return result.StdOut.Contains("Enabled", StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Collects up to ten matching System-log events, newest first. A record that fails to convert
    /// is skipped without ending the loop. A failure opening the log returns whatever was gathered.
    /// </summary>
    private static List<BootEventEntry> ReadRecentBootEvents()
    {
        var entries = new List<BootEventEntry>();
        try
        {
            var query = new EventLogQuery(
                "System",
                PathType.LogName,
                "*[System[(EventID=6005 or EventID=6006 or EventID=6008 or EventID=6009 or EventID=1074 or EventID=41)]]")
            {
                ReverseDirection = true
            };

            using var reader = new EventLogReader(query);
            EventRecord? record;
            while (entries.Count < 10 && (record = reader.ReadEvent()) != null)
            {
                using (record)
                {
                    try
                    {
                        // TimeCreated is converted to UTC and stored with a zero offset. A record
                        // with no creation time gets a null Timestamp.
                        entries.Add(new BootEventEntry
                        {
                            Timestamp = record.TimeCreated is { } t ? new DateTimeOffset(t.ToUniversalTime(), TimeSpan.Zero) : null,
                            Source = record.ProviderName ?? string.Empty,
                            Description = TryFormat(record),
                            Level = record.LevelDisplayName ?? string.Empty
                        });
                    }
                    catch
                    {
                    }
                }
            }
        }
        catch
        {
        }

        return entries;
    }

    /// <summary>
    /// A failure or null from FormatDescription becomes an empty description, so the event is still
    /// recorded with its other fields.
    /// </summary>
    private static string TryFormat(EventRecord record)
    {
        try { return record.FormatDescription() ?? string.Empty; }
        catch { return string.Empty; }
    }
}
