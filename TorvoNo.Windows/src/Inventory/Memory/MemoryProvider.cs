/*
 * Derives total memory, available memory and the percentage in use from one WMI operating-system
 * row, converting kilobytes to bytes. A failed query, or a query with no rows, yields a snapshot
 * of all zeros.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Memory;

[SupportedOSPlatform("windows")]
public sealed class MemoryProvider
{
    public static MemorySnapshot GetMemoryInfo()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT TotalVisibleMemorySize, FreePhysicalMemory FROM Win32_OperatingSystem");
            searcher.Options = WmiQueryOptions.Default;

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                // Both values are reported in KB, so 16777216 KB gives 17179869184 bytes.
                var totalBytes = Convert.ToInt64(obj["TotalVisibleMemorySize"] ?? 0L) * 1024;
                // A missing property is replaced by zero before the conversion, so the product is
                // zero rather than an exception.
                var availableBytes = Convert.ToInt64(obj["FreePhysicalMemory"] ?? 0L) * 1024;

                // Usage is rounded to one decimal place. With 16777216 KB total and 4194304 KB
                // free, (17179869184 - 4294967296) * 100 / 17179869184 gives 75.0. A zero total
                // skips the division and reports 0.
                return new MemorySnapshot
                {
                    TotalBytes = totalBytes,
                    AvailableBytes = availableBytes,
                    UsagePercent = totalBytes > 0
                        ? Math.Round((totalBytes - availableBytes) * 100d / totalBytes, 1)
                        : 0d
                };
            }
        }
        catch
        {
        }

        return new MemorySnapshot();
    }
}
