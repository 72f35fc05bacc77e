using System;
using System.Threading;
using System.Threading.Tasks;

namespace TorvoNo.Pipeline;

/// <summary>
/// One collected snapshot with what identifies it: the collector, its envelope version, the UTC
/// collection time and the machine.
/// </summary>
public sealed record PipelineEnvelope(
    string Collector,
    string Version,
    DateTimeOffset CollectedAtUtc,
    string MachineName,
    object Data);

/// <summary>
/// Where collector jobs deliver their envelopes.
/// </summary>
public interface IPipelineSink
{
    Task DeliverAsync(PipelineEnvelope envelope, CancellationToken cancellationToken);
}
