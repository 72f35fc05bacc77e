/*
 * Lists installed printers from WMI with their name, driver name and a default flag. A failure
 * anywhere in the query or the loop is swallowed, and the printers read so far are returned.
 */
using System.Management;
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;

namespace TorvoNo.Windows.Inventory.Printers;

[SupportedOSPlatform("windows")]
public sealed class PrintersProvider
{
    public static PrintersSnapshot GetPrintersInfo()
    {
        var printers = new List<PrinterInfo>();

        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name, DriverName, Default FROM Win32_Printer");
            searcher.Options = WmiQueryOptions.Default;

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                // The default flag is true only when the Default property is a boxed bool holding
                // true; null or any other type reads as false.
                printers.Add(new PrinterInfo
                {
                    Name = obj["Name"]?.ToString() ?? string.Empty,
                    DriverName = obj["DriverName"]?.ToString() ?? string.Empty,
                    IsDefault = obj["Default"] is bool isDefault && isDefault
                });
            }
        }
        catch
        {
        }

        return new PrintersSnapshot { Printers = printers };
    }
}
