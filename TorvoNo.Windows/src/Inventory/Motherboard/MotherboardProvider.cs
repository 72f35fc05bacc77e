/*
 * Reads the manufacturer, product, serial number and version from the WMI baseboard class into an
 * immutable snapshot. Each property is converted to text, and a missing value becomes an empty
 * string.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Motherboard;

[SupportedOSPlatform("windows")]
public sealed class MotherboardProvider
{
    /// <summary>
    /// Reports the first baseboard only; no rows or a failed query gives an all-empty snapshot.
    /// </summary>
    public static MotherboardSnapshot GetMotherboardInfo()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Manufacturer, Product, SerialNumber, Version FROM Win32_BaseBoard");
            searcher.Options = WmiQueryOptions.Default;

            // The loop body returns on the first row, so any further rows are ignored and the
            // using declaration disposes the searcher on that exit.
            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                return new MotherboardSnapshot
                {
                    Manufacturer = obj["Manufacturer"]?.ToString() ?? string.Empty,
                    Product = obj["Product"]?.ToString() ?? string.Empty,
                    SerialNumber = obj["SerialNumber"]?.ToString() ?? string.Empty,
                    Version = obj["Version"]?.ToString() ?? string.Empty
                };
            }
        }
        catch
        {
        }

        return new MotherboardSnapshot();
    }
}
