/*
 * Runs "arp -a" with a 3-second limit and parses its text into ARP entries. Each entry is tagged
 * with the interface whose table it appears under. Any failure returns the entries gathered so
 * far, possibly none.
 */
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;
using System.Net;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Network.ARP;

[SupportedOSPlatform("windows")]
public sealed class ArpProvider
{
    public static ArpSnapshot GetArpInfo()
    {
        var entries = new List<ArpEntryInfo>();

        try
        {
            // arp writes in the console's OEM code page, as ipconfig does.
            var stdOut = ShellCommand.Run("arp", "-a", 3000, ShellCommand.GetOemEncoding()).StdOut;
            // Rows that appear before any interface header get an empty interface address.
            var interfaceAddress = string.Empty;

            foreach (var rawLine in stdOut.Split('\n'))
            {
                // RemoveEmptyEntries drops the column padding, and TrimEntries removes the
                // trailing \r left by splitting CRLF output on '\n'.
                var parts = rawLine.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                // "Interface: 192.168.1.10 --- 0x4" opens the table of that interface; the label is
                // localized, the "---" is not.
                if (parts.Length >= 3 && parts[2] == "---")
                {
                    interfaceAddress = parts[1];
                }
                else if (parts.Length == 3 && IPAddress.TryParse(parts[0], out _))
                {
                    entries.Add(new ArpEntryInfo
                    {
                        InterfaceAddress = interfaceAddress,
                        IpAddress        = parts[0],
                        MacAddress       = parts[1],
                        Type             = parts[2]
                    });
                }
            }
        }
        catch
        {
            // ignore
        }

        return new ArpSnapshot { Entries = entries };
    }
}
