/*
 * Runs an external program with both output streams redirected and a timeout, and reports the exit
 * code plus trimmed text instead of throwing. Exists asks where.exe whether a tool can be found,
 * and GetOemEncoding supplies the console code page that callers can pass to Run to decode output.
 * The static constructor registers code-page encodings first, so GetEncoding can resolve OEM
 * pages.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace TorvoNo.Windows.Common;

internal static class ShellCommand
{
    static ShellCommand()
    {
        try { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); }
        catch { }
    }

    public readonly record struct Result(int ExitCode, string StdOut, string StdErr)
    {
        public bool Success => ExitCode == 0;
    }

    /// <summary>
    /// Both streams are read asynchronously before the wait, so neither pipe can fill and stall the
    /// child. A timeout kills the whole process tree and returns -1 with "timeout" in StdErr. Any
    /// other exception returns -1 with empty streams. A null encoding keeps the default decoding.
    /// </summary>
    public static Result Run(string fileName, string arguments = "", int timeoutMs = 3000, Encoding? standardOutputEncoding = null)
    {
        try
        {
            using var process = new Process();
            process.StartInfo = new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = standardOutputEncoding,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            process.Start();
            var stdoutTask = process.StandardOutput.ReadToEndAsync();
            var stderrTask = process.StandardError.ReadToEndAsync();
            if (!process.WaitForExit(timeoutMs))
            {
                try { process.Kill(entireProcessTree: true); } catch { }
                return new Result(-1, string.Empty, "timeout");
            }
            return new Result(process.ExitCode, stdoutTask.Result.Trim(), stderrTask.Result.Trim());
        }
        catch
        {
            return new Result(-1, string.Empty, string.Empty);
        }
    }

    public static bool Exists(string toolName)
    {
        var result = Run("where", toolName, 1000);
        // A zero exit that printed nothing still counts as not found.
        return result.Success && !string.IsNullOrWhiteSpace(result.StdOut);
    }

    public static Encoding GetOemEncoding()
    {
        // If the OEM code page can't be resolved, UTF-8 is used instead.
        try { return Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.OEMCodePage); }
        catch { return Encoding.UTF8; }
    }
}
