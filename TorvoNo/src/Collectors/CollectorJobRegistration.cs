using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using TorvoNo.Configuration;
using TorvoNo.Contracts;
using TorvoNo.Pipeline;

namespace TorvoNo.Collectors;

internal static class CollectorJobRegistration
{
	/// <summary>
	/// AddSingleton appends rather than replaces, so calling this twice registers every job twice
	/// and each would run and deliver separately.
	/// </summary>
	public static IServiceCollection AddDiagnosticsCollectorJobs(this IServiceCollection services)
	{
		// The collection-version strings below are independent SemVer
		// values, one per collector job, bumped per that collector's own
		// envelope-shape change.
		// Each job's identifier and the shape its data takes:
		//   Os              (OsSnapshot)
		//   Inventory       (InventorySnapshot)
		//   Identity        (IdentitySnapshot)
		//   Security        (SecuritySnapshot)
		//   Network         (NetworkSnapshot)
		//   Software        (SoftwareSnapshot)
		//   Process         (ProcessSnapshot list)
		//   Cloud           (CloudSnapshot)
		//   Virtualization  (VirtualizationSnapshot)
		//   Storage         (StorageSnapshot)
		//   Event           (SystemEvent list)
		AddJob<IOsProvider, OsSnapshot>(services, "Os", static p => p.GetOsInfo(), "1.0.1");
		// The remaining jobs take the default version "1.0.0"; only Os overrides it.
		AddJob<IInventoryProvider, InventorySnapshot>(services, "Inventory", static p => p.GetInventory());
		AddJob<IIdentityProvider, IdentitySnapshot>(services, "Identity", static p => p.GetIdentity());
		AddJob<ISecurityProvider, SecuritySnapshot>(services, "Security", static p => p.GetSecurityState());
		AddJob<INetworkProvider, NetworkSnapshot>(services, "Network", static p => p.GetNetwork());
		AddJob<ISoftwareProvider, SoftwareSnapshot>(services, "Software", static p => p.GetSoftware());
		AddJob<IProcessProvider, IReadOnlyList<ProcessSnapshot>>(services, "Process", static p => p.GetProcesses());
		AddJob<ICloudProvider, CloudSnapshot>(services, "Cloud", static p => p.GetCloud());
		AddJob<IVirtualizationProvider, VirtualizationSnapshot>(services, "Virtualization", static p => p.GetVirtualization());
		AddJob<IStorageProvider, StorageSnapshot>(services, "Storage", static p => p.GetStorage());

		// Event is registered explicitly rather than through AddJob: its
		// capture builds a time-window query from the collector's
		// configured interval on every cycle.
		services.AddSingleton<ICollectorJob>(static sp =>
		{
			IEventProvider provider = sp.GetRequiredService<IEventProvider>();
			IOptions<Dictionary<string, CollectorOptions>> collectorOptions =
				sp.GetRequiredService<IOptions<Dictionary<string, CollectorOptions>>>();
			ILogger logger = sp
				.GetRequiredService<ILoggerFactory>()
				.CreateLogger("Collector.Event");
			IPipelineSink sink = sp.GetRequiredService<IPipelineSink>();
			// Delta mode is off when no "Event" entry is configured. It is fixed when the job is
			// built, while the interval is re-read on every capture.
			bool deltaEnabled = collectorOptions.Value.TryGetValue("Event", out CollectorOptions? evOptions) && evOptions.DeltaEnabled;

			// The capture queries the events of the last interval
			// (the collector's IntervalSeconds, or 60 seconds when the
			// collector is not configured).
			return new SnapshotCollectorJob<IReadOnlyList<SystemEvent>>(
				"Event",
				capture: () =>
				{
					// With IntervalSeconds 300, the window starts 300 s before the first UtcNow
					// read. To comes from a second read, so the window is slightly longer than the
					// interval. An interval of 0 gives a window of almost no width.
					int interval = collectorOptions.Value.TryGetValue("Event", out CollectorOptions? options)
						? options.IntervalSeconds
						: 60;
					EventQuery query = new()
					{
						From = DateTimeOffset.UtcNow.AddSeconds(-interval),
						To = DateTimeOffset.UtcNow,
					};
					return provider.GetEvents(query);
				},
				logger: logger,
				sink: sink,
				deltaEnabled: deltaEnabled,
				version: "1.0.0");
		});
		return services;
	}

	// Resolves this job's per-collector options by name and constructs a
	// SnapshotCollectorJob<TSnapshot> from the given capture delegate,
	// registered as ICollectorJob.
	private static void AddJob<TProvider, TSnapshot>(
		IServiceCollection services,
		string name,
		Func<TProvider, TSnapshot> capture,
		string version = "1.0.0")
		where TProvider : notnull
	{
		services.AddSingleton<ICollectorJob>(sp =>
		{
			// The provider is resolved once, when the job singleton is built. Every later capture
			// reuses that same instance.
			TProvider provider = sp.GetRequiredService<TProvider>();
			ILogger logger = sp
				.GetRequiredService<ILoggerFactory>()
				.CreateLogger("Collector." + name);
			IPipelineSink sink = sp.GetRequiredService<IPipelineSink>();
			// A collector name with no options entry gets delta disabled rather than an error.
			bool deltaEnabled = sp.GetRequiredService<IOptions<Dictionary<string, CollectorOptions>>>().Value
				.TryGetValue(name, out CollectorOptions? options) && options.DeltaEnabled;
			return new SnapshotCollectorJob<TSnapshot>(
				name,
				capture: () => capture(provider),
				logger: logger,
				sink: sink,
				deltaEnabled: deltaEnabled,
				version: version);
		});
	}
}

/// <summary>
/// Cross-thread urgent-collection signal. Callers request an immediate
/// collection run; the collector scheduling loop awaits the signal.
/// </summary>
public sealed class CollectorRefreshSignal
{
	// Semaphore-based so the signal re-arms after each wait rather than
	// firing only once.
	private readonly SemaphoreSlim _signal = new(0, 1);

	/// <summary>
	/// Marks the signal as pending. Idempotent: calling when already
	/// pending is a no-op rather than an error or an accumulating
	/// counter — one wake-and-run pass picks up everything available at
	/// that moment, so N triggers arriving while already pending need
	/// only one wake.
	/// </summary>
	public void RequestImmediateRun()
	{
		// The count check is only a fast path. Another thread can release between the check and
		// Release, and the caught exception covers that race, keeping the call idempotent under
		// the maximum count of 1.
		if (_signal.CurrentCount == 0)
		{
			try
			{
				_signal.Release();
			}
			catch (SemaphoreFullException)
			{
			}
		}
	}

	/// <summary>
	/// Each completed wait consumes the single pending request. Cancelling the token ends the wait
	/// with OperationCanceledException.
	/// </summary>
	public Task WaitAsync(CancellationToken ct) => _signal.WaitAsync(ct);
}
