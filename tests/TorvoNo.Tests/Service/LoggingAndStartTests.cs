/*
 * Checks the rotating file log and the start-up check of log options. Each line written is over 1
 * MB, so with a 1 MB cap every line after the first moves the current file to a backup before it
 * is written.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Logging;
using TorvoNo.Logging;

namespace TorvoNo.Tests.Service;

public sealed class LoggingAndStartTests
{
    private static string WriteMegabyteLines(int backups, int lines)
    {
        string path = Path.Combine(TestSetup.NewTempDirectory(), "logs", "service.log");
        using var provider = new RotatingFileLoggerProvider(path, maxSizeMb: 1, maxBackupFiles: backups);
        ILogger logger = provider.CreateLogger("Test");
        for (int i = 1; i <= lines; i++)
        {
            logger.LogInformation("line {Number} {Padding}", i, new string('x', 1024 * 1024));
        }
        return path;
    }

    [Fact]
    public void The_log_moves_to_backups_newest_first_and_keeps_at_most_the_cap()
    {
        string path = WriteMegabyteLines(backups: 2, lines: 4);

        Assert.Contains("[Information] Test: line 4 ", File.ReadAllText(path));
        Assert.Contains("line 3 ", File.ReadAllText(path + ".1"));
        Assert.Contains("line 2 ", File.ReadAllText(path + ".2"));
        Assert.False(File.Exists(path + ".3"));
    }

    [Fact]
    public void With_no_backups_the_full_log_is_dropped()
    {
        string path = WriteMegabyteLines(backups: 0, lines: 2);

        Assert.Contains("line 2 ", File.ReadAllText(path));
        Assert.DoesNotContain("line 1 ", File.ReadAllText(path));
        Assert.Single(Directory.GetFiles(Path.GetDirectoryName(path)!));
    }

    [Theory]
    [InlineData("--LoggingFile:LogFileMaxSizeMb=0")]
    [InlineData("--LoggingFile:MaxBackupFiles=-1")]
    public void A_log_option_out_of_its_range_stops_the_start(string option)
    {
        string log = Path.Combine(TestSetup.NewTempDirectory(), "service.log");

        // BuildHost checks the options while building, so a size of 0 MB or a negative backup
        // count throws before anything starts.
        Assert.Throws<ValidationException>(() => Program.BuildHost([option, "--LoggingFile:LogFilePath=" + log]));
    }
}
