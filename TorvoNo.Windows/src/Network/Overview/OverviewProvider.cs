/*
 * Runs ipconfig /all with a 3000 timeout and the encoding from GetOemEncoding, and returns its raw
 * standard output. Any exception returns an empty OverviewSnapshot.
 */
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Network.Overview;

[SupportedOSPlatform("windows")]
public sealed class OverviewProvider
{
    public static OverviewSnapshot GetOverviewInfo()
    {
        try
        {
            var stdOut = ShellCommand.Run("ipconfig", "/all", 3000, ShellCommand.GetOemEncoding()).StdOut;
            return new OverviewSnapshot { RawOutput = stdOut };
        }
        catch
        {
            return new OverviewSnapshot();
        }
    }
}
