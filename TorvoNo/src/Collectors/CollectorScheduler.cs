using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using TorvoNo.Configuration;
using TorvoNo.Contracts;

namespace TorvoNo.Collectors;

/// <summary>
/// Runs every collector job at start, then each again once its IntervalSeconds has passed (60 when
/// the collector has no entry), and all of them at once when the refresh signal is set.
/// </summary>
internal sealed class CollectorScheduler : BackgroundService
{
	private readonly IReadOnlyList<ICollectorJob> _jobs;
	private readonly IOptions<Dictionary<string, CollectorOptions>> _options;
	private readonly CollectorRefreshSignal _signal;
	private readonly ILogger<CollectorScheduler> _logger;

	public CollectorScheduler(
		IEnumerable<ICollectorJob> jobs,
		IOptions<Dictionary<string, CollectorOptions>> options,
		CollectorRefreshSignal signal,
		ILogger<CollectorScheduler> logger)
	{
		_jobs = jobs.ToList();
		_options = options;
		_signal = signal;
		_logger = logger;
	}

	protected override async Task ExecuteAsync(CancellationToken stoppingToken)
	{
		// Jobs are keyed by position, as the same name may be registered twice.
		var nextRun = new DateTimeOffset[_jobs.Count];
		while (!stoppingToken.IsCancellationRequested)
		{
			for (int i = 0; i < _jobs.Count; i++)
			{
				if (nextRun[i] > DateTimeOffset.UtcNow)
				{
					continue;
				}

				nextRun[i] = DateTimeOffset.UtcNow.AddSeconds(IntervalSeconds(_jobs[i].Name));
				await RunJobAsync(_jobs[i], stoppingToken);
			}

			TimeSpan delay = nextRun.Min() - DateTimeOffset.UtcNow;
			if (await WaitForSignalAsync(delay < TimeSpan.Zero ? TimeSpan.Zero : delay, stoppingToken))
			{
				Array.Clear(nextRun);
			}
		}
	}

	private int IntervalSeconds(string name) =>
		_options.Value.TryGetValue(name, out CollectorOptions? options) ? options.IntervalSeconds : 60;

	private async Task RunJobAsync(ICollectorJob job, CancellationToken stoppingToken)
	{
		try
		{
			await job.RunAsync(stoppingToken);
		}
		catch (Exception ex) when (!stoppingToken.IsCancellationRequested)
		{
			_logger.LogError(ex, "Collector job {Collector} failed.", job.Name);
		}
	}

	// True when the refresh signal was set before the delay ran out.
	private async Task<bool> WaitForSignalAsync(TimeSpan delay, CancellationToken stoppingToken)
	{
		using var waitCancellation = CancellationTokenSource.CreateLinkedTokenSource(stoppingToken);
		Task signalled = _signal.WaitAsync(waitCancellation.Token);
		await Task.WhenAny(signalled, Task.Delay(delay, waitCancellation.Token));
		waitCancellation.Cancel();
		try
		{
			// A signal that arrived as the delay ended has been consumed and still counts.
			await signalled;
			return true;
		}
		catch (OperationCanceledException)
		{
			return false;
		}
	}
}
