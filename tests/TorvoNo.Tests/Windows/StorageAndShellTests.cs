/*
 * Checks storage and shell helpers on a system whose root volume is mounted at "/". The volume
 * tests compare the provider's figures with DriveInfo, both directly and through the service host.
 * The shell tests check exit codes, trimmed output, and how failures are reported.
 */
using Microsoft.Extensions.DependencyInjection;
using TorvoNo.Contracts;
using TorvoNo.Windows.Common;
using TorvoNo.Windows.Storage;

namespace TorvoNo.Tests.Windows;

public sealed class StorageAndShellTests
{
    [Fact]
    public void Volumes_include_the_root_volume_with_its_sizes()
    {
        var root = new DriveInfo("/");

        var volume = Assert.Single(WindowsStorageProvider.GetVolumes(), v => v.Name == "/");

        Assert.Equal((root.DriveFormat, root.TotalSize, "/"), (volume.FileSystem, volume.TotalBytes, volume.DriveLetter));
        Assert.InRange(volume.FreeBytes, 0, volume.TotalBytes);
    }

    [Fact]
    public void Live_metrics_from_the_service_host_hold_the_root_volume()
    {
        string directory = TestSetup.NewTempDirectory();
        // Command-line overrides put the outbox and the log file in a new temporary directory.
        using var host = Program.BuildHost(["--TransportFile:OutputDirectory=" + Path.Combine(directory, "outbox"),
            "--LoggingFile:LogFilePath=" + Path.Combine(directory, "service.log")]);

        var metrics = host.Services.GetRequiredService<ILiveMetricsProvider>().GetLiveMetrics();

        var volume = Assert.Single(metrics.Volumes, v => v.Name == "/");
        Assert.Equal(new DriveInfo("/").DriveFormat, volume.FileSystem);
        Assert.True(volume.TotalBytes > 0);
    }

    [Fact]
    public void Shell_command_returns_the_exit_code_and_trimmed_output()
    {
        // The script prints " out " with padding and writes "err" to standard error, then exits
        // with 3.
        var result = ShellCommand.Run("sh", "-c \"echo ' out '; echo err >&2; exit 3\"");

        Assert.Equal(new ShellCommand.Result(3, "out", "err"), result);
        Assert.False(result.Success);
    }

    [Fact]
    public void Shell_command_tells_a_time_out_from_a_missing_program()
    {
        var timedOut = ShellCommand.Run("sleep", "5", timeoutMs: 200);
        var missing = ShellCommand.Run("no-such-program-torvono");

        // Both failures give exit code -1 and empty output; only the error text, "timeout" or
        // empty, tells them apart.
        Assert.Equal(new ShellCommand.Result(-1, "", "timeout"), timedOut);
        Assert.Equal(new ShellCommand.Result(-1, "", ""), missing);
    }
}
