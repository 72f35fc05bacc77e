using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using TorvoNo.Configuration;

namespace TorvoNo.Pipeline;

/// <summary>
/// Writes each envelope as one JSON file in the transport's output directory.
/// </summary>
internal sealed class FileTransportSink : IPipelineSink
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    private readonly string _directory;

    public FileTransportSink(IOptions<TransportFileOptions> options)
    {
        _directory = string.IsNullOrWhiteSpace(options.Value.OutputDirectory)
            ? ServiceDataPaths.DefaultTransportOutboxDirectory()
            : Directory.CreateDirectory(options.Value.OutputDirectory).FullName;
    }

    public async Task DeliverAsync(PipelineEnvelope envelope, CancellationToken cancellationToken)
    {
        // The time and collector lead the name so a listing sorts by collection time; the GUID
        // keeps two envelopes of the same millisecond apart.
        string fileName = $"{envelope.CollectedAtUtc:yyyyMMddTHHmmssfff}_{envelope.Collector}_{Guid.NewGuid():N}.json";
        await using FileStream stream = File.Create(Path.Combine(_directory, fileName));
        await JsonSerializer.SerializeAsync(stream, envelope, JsonOptions, cancellationToken);
    }
}
