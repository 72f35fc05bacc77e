/*
 * Returns the machine-wide path of the external appsettings.json, picked per operating system.
 */
using System;
using System.IO;

namespace TorvoNo.Configuration;

internal static class ServiceConfigPaths
{
    public static string ExternalConfigFile()
    {
        if (OperatingSystem.IsWindows())
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Ralsavio", "appsettings.json");
        }

        if (OperatingSystem.IsMacOS())
        {
            return "/Library/Application Support/Ralsavio/appsettings.json";
        }

        // Any system that is neither Windows nor macOS, Linux included, falls through to this /etc
        // path.
        return "/etc/ralsavio/appsettings.json";
    }
}
