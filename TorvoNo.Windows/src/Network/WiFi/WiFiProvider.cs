/*
 * Runs netsh wlan show interfaces and parses its key: value lines into a WiFiSnapshot. Any
 * exception returns an empty snapshot.
 */
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Network.WiFi;

[SupportedOSPlatform("windows")]
public sealed class WiFiProvider
{
    public static WiFiSnapshot GetWiFiInfo()
    {
        try
        {
            return Parse(RunNetsh("wlan show interfaces"));
        }
        catch
        {
            return new WiFiSnapshot();
        }
    }

    private static string RunNetsh(string arguments)
    {
        var result = ShellCommand.Run("netsh", arguments, 3000);
        return result.StdOut;
    }

    private static WiFiSnapshot Parse(string output)
    {
        var ssid       = string.Empty;
        var state      = string.Empty;
        var authType   = string.Empty;
        var signal     = 0;

        foreach (var rawLine in output.Split('\n'))
        {
            var line  = rawLine.Trim();
            // Splitting on the first colon only keeps values that contain colons intact. Lines
            // without a colon are skipped.
            var parts = line.Split(':', 2);

            if (parts.Length != 2)
            {
                continue;
            }

            var key   = parts[0].Trim();
            var value = parts[1].Trim();

            // Keys are matched whole, so "BSSID" does not set the SSID. With several wireless
            // interfaces, each later value overwrites the earlier one.
            if (key.Equals("SSID", StringComparison.OrdinalIgnoreCase))
            {
                ssid = value;
            }
            else if (key.Equals("State", StringComparison.OrdinalIgnoreCase))
            {
                state = value;
            }
            else if (key.Equals("Signal", StringComparison.OrdinalIgnoreCase))
            {
                // For example, "87%" becomes 87. A value that does not parse gives 0.
                signal = int.TryParse(value.TrimEnd('%'), out var s) ? s : 0;
            }
            else if (key.Equals("Authentication", StringComparison.OrdinalIgnoreCase))
            {
                authType = value;
            }
        }

        return new WiFiSnapshot
        {
            IsConnected        = state.Equals("connected", StringComparison.OrdinalIgnoreCase),
            Ssid               = ssid,
            SignalPercent      = signal,
            State              = state,
            AuthenticationType = authType
        };
    }
}
