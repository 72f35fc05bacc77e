/*
 * Runs whoami /priv in CSV form as a hidden child process, decodes its output with the console's
 * OEM code page, and turns each data row into a PrivilegeInfo holding name, description and state.
 * The static constructor registers the code-page provider so that the OEM encoding lookup can
 * succeed. If the process fails to start or read, the snapshot holds whatever rows were parsed.
 */
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace TorvoNo.Windows.Identity.Privileges;

using TorvoNo.Contracts;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class PrivilegesProvider
{
    /// <summary>
    /// On .NET, Encoding.GetEncoding supports most legacy code pages only after
    /// CodePagesEncodingProvider is registered. If registration fails, it is ignored, and
    /// GetOemEncoding may then fall back to UTF-8.
    /// </summary>
    static PrivilegesProvider()
    {
        try
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
        catch
        {
        }
    }

    public static PrivilegesSnapshot GetPrivilegesInfo()
    {
        var privileges = new List<PrivilegeInfo>();

        try
        {
            using var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "whoami.exe",
                    Arguments = "/priv /fo csv",
                    RedirectStandardOutput = true,
                    StandardOutputEncoding = GetOemEncoding(),
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };
            process.Start();

            // The output is read to the end before waiting, so the child never blocks on a full
            // pipe. The wait after that is capped at 5000 ms.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit(5000);

            var lines = output.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            // Row 0 is the CSV header. A row such as "SeShutdownPrivilege","Shut down the
            // system","Disabled" splits on "," into three parts that keep a stray quote only at
            // the outer ends, and Trim('"') removes it. Rows that don't split into exactly three
            // parts are ignored.
            for (int i = 1; i < lines.Length; i++)
            {
                var columns = lines[i].Split("\",\"");
                if (columns.Length == 3)
                {
                    privileges.Add(new PrivilegeInfo
                    {
                        Name = columns[0].Trim('"'),
                        Description = columns[1].Trim('"'),
                        State = columns[2].Trim('"')
                    });
                }
            }
        }
        catch
        {
            // whoami.exe may be missing on trimmed images; return whatever (possibly empty) data we have.
        }

        return new PrivilegesSnapshot
        {
            Privileges = privileges
        };
    }

    /// <summary>
    /// Uses the current culture's OEM code page because console tools write in it. UTF-8 is used if
    /// that code page can't be resolved.
    /// </summary>
    private static Encoding GetOemEncoding()
    {
        try
        {
            return Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage);
        }
        catch (Exception)
        {
            return Encoding.UTF8;
        }
    }
}
