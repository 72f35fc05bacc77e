/*
 * Reads keyboard names from WMI's Win32_Keyboard class into a KeyboardSnapshot, using the shared
 * WmiQueryOptions.Default settings, and swallows every exception raised while querying.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Keyboard;

[SupportedOSPlatform("windows")]
public sealed class KeyboardProvider
{
    /// <summary>
    /// Reports only the first keyboard found; no rows or a failed query reads as not present.
    /// </summary>
    public static KeyboardSnapshot GetKeyboardInfo()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name FROM Win32_Keyboard");
            searcher.Options = WmiQueryOptions.Default;

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                // Returning inside the loop ends enumeration after the first row; a missing Name
                // becomes empty rather than null.
                return new KeyboardSnapshot
                {
                    IsPresent = true,
                    Name = obj["Name"]?.ToString() ?? string.Empty
                };
            }
        }
        catch
        {
        }

        return new KeyboardSnapshot { IsPresent = false };
    }
}
