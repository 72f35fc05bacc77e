/*
 * Runs dsregcmd /status, reads all of its standard output, and parses the text for Entra ID join
 * state and tenant details. ContainsYes and ExtractValue scan the lines with case-insensitive
 * substring matches. If the program can't be run or read, the result is not joined with empty
 * strings.
 */
using System;
using System.Diagnostics;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Identity.EntraId;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class EntraIdProvider
{
    public static EntraIdSnapshot GetEntraIdInfo()
    {
        try
        {
            using var process = new Process();
            process.StartInfo = new ProcessStartInfo
            {
                FileName = "dsregcmd.exe",
                Arguments = "/status",
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            process.Start();
            // Output is read to the end before the wait starts, so the 5-second limit covers only
            // the exit after the program closes its output, not the read itself.
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit(5000);

            var isJoined = ContainsYes(output, "AzureAdJoined");
            var tenantName = ExtractValue(output, "TenantName");
            var tenantId = ExtractValue(output, "TenantId");

            return new EntraIdSnapshot { IsJoined = isJoined, TenantName = tenantName, TenantId = tenantId };
        }
        catch { }

        return new EntraIdSnapshot { IsJoined = false, TenantName = string.Empty, TenantId = string.Empty };
    }

    private static bool ContainsYes(string output, string key)
    {
        var lines = output.Split('\n');
        foreach (var line in lines)
        {
            // Only the first line that contains the key is checked, and "YES" anywhere on that
            // line counts as joined.
            if (line.Contains(key, StringComparison.OrdinalIgnoreCase))
                return line.Contains("YES", StringComparison.OrdinalIgnoreCase);
        }
        return false;
    }

    private static string ExtractValue(string output, string key)
    {
        var lines = output.Split('\n');
        foreach (var line in lines)
        {
            if (line.Contains(key, StringComparison.OrdinalIgnoreCase))
            {
                // The line is split at the first colon only, so values that contain colons stay
                // whole. A matching line with no colon is skipped and the search goes on.
                var parts = line.Split(':', 2);
                if (parts.Length == 2) return parts[1].Trim();
            }
        }
        return string.Empty;
    }
}
