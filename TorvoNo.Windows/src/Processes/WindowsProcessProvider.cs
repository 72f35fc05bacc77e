using System.Diagnostics;
using System.Runtime.Versioning;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Processes;

[SupportedOSPlatform("windows")]
public sealed class WindowsProcessProvider : IProcessProvider
{
    /// <summary>
    /// Each value is read on its own, so a process that denies access to its path or start time,
    /// or exits meanwhile, keeps the values that could be read.
    /// </summary>
    public IReadOnlyList<ProcessSnapshot> GetProcesses()
    {
        var processes = new List<ProcessSnapshot>();

        foreach (var process in Process.GetProcesses())
        {
            using (process)
            {
                processes.Add(new ProcessSnapshot
                {
                    ProcessId = process.Id,
                    Name = TryRead(() => process.ProcessName, string.Empty),
                    Path = TryRead(() => process.MainModule?.FileName ?? string.Empty, string.Empty),
                    StartTime = TryRead<DateTimeOffset?>(() => process.StartTime, null),
                    WorkingSetBytes = TryRead(() => process.WorkingSet64, 0L)
                });
            }
        }

        return processes;
    }

    private static T TryRead<T>(Func<T> read, T fallback)
    {
        try
        {
            return read();
        }
        catch
        {
            return fallback;
        }
    }
}
