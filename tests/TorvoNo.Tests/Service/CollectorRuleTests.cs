/*
 * Tests three scheduling rules apart from the full service run: delta mode set from the command
 * line, the time window the event job asks for, and how the scheduler triggers jobs. The doubles
 * below record what the code under test hands them, so each test can assert on it after driving a
 * job or the scheduler directly.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TorvoNo.Collectors;
using TorvoNo.Configuration;
using TorvoNo.Contracts;
using TorvoNo.Pipeline;
using TorvoNo.Windows.Extensions;

namespace TorvoNo.Tests.Service;

public sealed class CollectorRuleTests
{
    /// <summary>
    /// Adds delivered envelopes under a lock because deliveries may come from several threads.
    /// </summary>
    private sealed class RecordingSink : IPipelineSink
    {
        public List<PipelineEnvelope> Delivered { get; } = [];

        public Task DeliverAsync(PipelineEnvelope envelope, CancellationToken cancellationToken)
        {
            lock (Delivered) Delivered.Add(envelope);
            return Task.CompletedTask;
        }
    }

    private sealed class RecordingEventProvider : IEventProvider
    {
        /// <summary>
        /// Holds the last query asked for, so the test can read its From and To bounds afterwards.
        /// </summary>
        public EventQuery? Query { get; private set; }

        public IReadOnlyList<SystemEvent> GetEvents(EventQuery query)
        {
            Query = query;
            return [];
        }
    }

    private sealed class CountingJob(string name, bool fails = false) : ICollectorJob
    {
        public int Runs;

        public string Name => name;

        public Task RunAsync(CancellationToken cancellationToken)
        {
            Interlocked.Increment(ref Runs);
            // A failing job throws before returning a task, so the scheduler meets the exception
            // at the call itself.
            return fails ? throw new InvalidOperationException("job failed") : Task.CompletedTask;
        }
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 2)]
    public async Task Delta_mode_set_on_the_command_line_skips_a_snapshot_equal_to_the_last_delivered(bool deltaEnabled, int delivered)
    {
        string directory = TestSetup.NewTempDirectory();
        string outbox = Path.Combine(directory, "outbox");
        using var host = Program.BuildHost([$"--Collectors:Security:DeltaEnabled={deltaEnabled}",
            "--TransportFile:OutputDirectory=" + outbox, "--LoggingFile:LogFilePath=" + Path.Combine(directory, "service.log")]);
        ICollectorJob job = host.Services.GetServices<ICollectorJob>().Single(j => j.Name == "Security");

        await job.RunAsync(CancellationToken.None);
        await job.RunAsync(CancellationToken.None);

        // With delta on, the second run's snapshot equals the first and is skipped, leaving one
        // file; with it off both runs write, leaving two.
        Assert.Equal(delivered, Directory.GetFiles(outbox, "*_Security_*.json").Length);
    }

    [Theory]
    [InlineData(300, 300)]
    [InlineData(null, 60)]
    public async Task The_event_job_queries_the_window_of_its_interval(int? intervalSeconds, int windowSeconds)
    {
        var events = new RecordingEventProvider();
        // The recording provider is added after AddWindowsPlatformProviders, so a single
        // IEventProvider resolved from the container is this later registration.
        var services = new ServiceCollection()
            .AddLogging()
            .Configure<Dictionary<string, CollectorOptions>>(o =>
            {
                // With no entry for Event the job uses its default interval, which the null case
                // shows gives a 60-second window.
                if (intervalSeconds is int seconds) o["Event"] = new CollectorOptions { IntervalSeconds = seconds };
            })
            .AddSingleton<IPipelineSink>(new RecordingSink())
            .AddWindowsPlatformProviders()
            .AddSingleton<IEventProvider>(events)
            .AddDiagnosticsCollectorJobs()
            .BuildServiceProvider();
        ICollectorJob job = services.GetServices<ICollectorJob>().Single(j => j.Name == "Event");

        await job.RunAsync(CancellationToken.None);

        // The window is To minus From, allowed up to one second over the interval.
        Assert.InRange((events.Query!.To - events.Query.From).TotalSeconds, windowSeconds, windowSeconds + 1);
        Assert.InRange(events.Query.To, DateTimeOffset.UtcNow.AddSeconds(-5), DateTimeOffset.UtcNow);
    }

    [Fact]
    public async Task The_scheduler_runs_all_jobs_at_start_each_on_its_interval_and_all_on_the_refresh_signal()
    {
        var fast = new CountingJob("Fast");
        var slow = new CountingJob("Slow");
        var failing = new CountingJob("Failing", fails: true);
        var signal = new CollectorRefreshSignal();
        var options = Microsoft.Extensions.Options.Options.Create(new Dictionary<string, CollectorOptions>
        {
            ["Fast"] = new() { IntervalSeconds = 1 },
            ["Failing"] = new() { IntervalSeconds = 1 },
        });
        using var scheduler = new CollectorScheduler([fast, slow, failing], options, signal, NullLogger<CollectorScheduler>.Instance);

        await scheduler.StartAsync(CancellationToken.None);
        await Task.Delay(2500);
        var afterInterval = (fast.Runs, slow.Runs, failing.Runs);
        signal.RequestImmediateRun();
        await Task.Delay(300);
        await scheduler.StopAsync(CancellationToken.None);

        // Fast runs once at start and again each second, so about three times in 2.5 s; the range
        // 2 to 4 allows for timer drift. Slow has no interval entry and runs only at start, and
        // Failing keeps pace with Fast, so a throwing job stays on its schedule.
        Assert.InRange(afterInterval.Item1, 2, 4);
        Assert.Equal(1, afterInterval.Item2);
        Assert.Equal(afterInterval.Item1, afterInterval.Item3);
        // The refresh signal runs every job at once, which brings Slow to its second run.
        Assert.Equal(2, slow.Runs);
    }
}
