/*
 * Detects installed runtimes from known registry keys under HKLM: .NET Framework 4, the .NET
 * shared host, Java and Python. Each detector is a lazy iterator, so its registry reads happen
 * only when TryAdd enumerates it inside AddRange, which places them under TryAdd's catch. A
 * detector that throws is skipped, and the remaining detectors still run in their fixed order.
 */
using System.Runtime.Versioning;
using Microsoft.Win32;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Software.Runtime;

[SupportedOSPlatform("windows")]
public sealed class RuntimeProvider
{
    public static RuntimesSnapshot GetRuntimesInfo()
    {
        var runtimes = new List<RuntimeInfo>();

        TryAdd(runtimes, GetDotNetFramework);
        TryAdd(runtimes, GetDotNetCore);
        TryAdd(runtimes, GetJava);
        TryAdd(runtimes, GetPython);

        return new RuntimesSnapshot
        {
            Runtimes = runtimes
        };
    }

    private static void TryAdd(
        List<RuntimeInfo> runtimes,
        Func<IEnumerable<RuntimeInfo>> getter)
    {
        try
        {
            runtimes.AddRange(getter());
        }
        catch
        {
        }
    }

    /// <summary>
    /// Reads only the v4 Full key, so an entry appears only for .NET Framework 4 and later. A blank
    /// Version yields nothing.
    /// </summary>
    private static IEnumerable<RuntimeInfo> GetDotNetFramework()
    {
        using var key = Registry.LocalMachine.OpenSubKey(
            @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full");

        if (key == null)
            yield break;

        var version = key.GetValue("Version")?.ToString();

        if (!string.IsNullOrWhiteSpace(version))
        {
            yield return new RuntimeInfo
            {
                Name = ".NET Framework",
                Version = version,
                Vendor = "Microsoft"
            };
        }
    }

    /// <summary>
    /// Only the x64 sharedhost key is read, giving at most one entry, taken from its Version value.
    /// </summary>
    private static IEnumerable<RuntimeInfo> GetDotNetCore()
    {
        using var key = Registry.LocalMachine.OpenSubKey(
            @"SOFTWARE\dotnet\Setup\InstalledVersions\x64\sharedhost");

        var version = key?.GetValue("Version")?.ToString();

        if (!string.IsNullOrWhiteSpace(version))
        {
            yield return new RuntimeInfo
            {
                Name = ".NET",
                Version = version,
                Vendor = "Microsoft"
            };
        }
    }

    private static IEnumerable<RuntimeInfo> GetJava()
    {
        // The JDK key is tried only when the Java Runtime Environment key is missing. Either way,
        // the version comes from the CurrentVersion value.
        using var key = Registry.LocalMachine.OpenSubKey(
            @"SOFTWARE\JavaSoft\Java Runtime Environment")
            ??
            Registry.LocalMachine.OpenSubKey(
                @"SOFTWARE\JavaSoft\JDK");

        var version = key?.GetValue("CurrentVersion")?.ToString();

        if (!string.IsNullOrWhiteSpace(version))
        {
            yield return new RuntimeInfo
            {
                Name = "Java",
                Version = version,
                Vendor = "Oracle/OpenJDK"
            };
        }
    }

    private static IEnumerable<RuntimeInfo> GetPython()
    {
        using var pythonKey = Registry.LocalMachine.OpenSubKey(
            @"SOFTWARE\Python\PythonCore");

        if (pythonKey == null)
            yield break;

        // Each subkey with an InstallPath child counts as one Python install, and the subkey name
        // is used as its version. For example, subkeys 3.11 and 3.12 give two entries, while a
        // subkey without InstallPath is skipped.
        foreach (var subKeyName in pythonKey.GetSubKeyNames())
        {
            using var versionKey = pythonKey.OpenSubKey(
                $@"{subKeyName}\InstallPath");

            if (versionKey == null)
                continue;

            yield return new RuntimeInfo
            {
                Name = "Python",
                Version = subKeyName,
                Vendor = "Python Software Foundation"
            };
        }
    }
}
