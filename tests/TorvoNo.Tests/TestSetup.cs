using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;

// The cloud metadata setting is process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorvoNo.Tests;

internal static class TestSetup
{
    /// <summary>
    /// Nothing listens on the discard port, so a probe that falls back to this address finds no cloud
    /// and no run reaches a fixed metadata address.
    /// </summary>
    public const string ClosedMetadataUrl = "http://127.0.0.1:9";

    [ModuleInitializer]
    internal static void PointCloudProbesAtThisMachine()
    {
        Environment.SetEnvironmentVariable("TORVONO_CLOUD_METADATA_URL", ClosedMetadataUrl);
        // The probes block a thread while the test's listener answers on the pool within their
        // 300 ms time-out; on two cores the pool would otherwise be slow to grow.
        ThreadPool.SetMinThreads(16, 16);
    }

    public static string NewTempDirectory() =>
        Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "torvono-tests", Guid.NewGuid().ToString("N"))).FullName;
}

/// <summary>
/// An HTTP listener on 127.0.0.1 that answers each request with what the handler returns.
/// </summary>
internal sealed class LoopbackHttpServer : IDisposable
{
    private readonly HttpListener _listener = new();

    public LoopbackHttpServer(Func<HttpListenerRequest, (int Status, string Body)> handler)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
        probe.Stop();
        _listener.Prefixes.Add(Url + "/");
        _listener.Start();
        _ = Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch { return; }
                var (status, body) = handler(context.Request);
                context.Response.StatusCode = status;
                context.Response.Close(Encoding.UTF8.GetBytes(body), willBlock: false);
            }
        });
    }

    public string Url { get; }

    public void Dispose() => _listener.Close();
}
