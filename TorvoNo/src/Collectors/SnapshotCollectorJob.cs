using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TorvoNo.Contracts;
using TorvoNo.Pipeline;

namespace TorvoNo.Collectors;

/// <summary>
/// Captures one snapshot per run and delivers it to the sink in an envelope.
/// </summary>
internal sealed class SnapshotCollectorJob<TSnapshot> : ICollectorJob
{
	private readonly Func<TSnapshot> _capture;
	private readonly ILogger _logger;
	private readonly IPipelineSink _sink;
	private readonly bool _deltaEnabled;
	private readonly string _version;

	// The JSON of the last delivered snapshot. Snapshots are compared as JSON because record
	// equality compares their lists by reference.
	private string? _lastDelivered;

	public SnapshotCollectorJob(string name, Func<TSnapshot> capture, ILogger logger, IPipelineSink sink, bool deltaEnabled, string version)
	{
		Name = name;
		_capture = capture;
		_logger = logger;
		_sink = sink;
		_deltaEnabled = deltaEnabled;
		_version = version;
	}

	public string Name { get; }

	public async Task RunAsync(CancellationToken cancellationToken)
	{
		TSnapshot snapshot;
		try
		{
			snapshot = _capture();
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Collector {Collector} failed to capture a snapshot.", Name);
			return;
		}

		string json = JsonSerializer.Serialize(snapshot);
		if (_deltaEnabled && json == _lastDelivered)
		{
			_logger.LogDebug("Collector {Collector}: snapshot unchanged, not delivered.", Name);
			return;
		}

		await _sink.DeliverAsync(
			new PipelineEnvelope(Name, _version, DateTimeOffset.UtcNow, Environment.MachineName, snapshot!),
			cancellationToken);
		_lastDelivered = json;
	}
}
