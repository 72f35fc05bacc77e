// Stand-in for the Central server's pairing endpoint and the Azure/AWS/GCP instance metadata
// services, for runs on this machine. Not part of the product.
// It answers on 127.0.0.1 only, with the values given on the command line.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

var opts = new Dictionary<string, string>();
for (var i = 0; i < args.Length; i++)
{
    if (!args[i].StartsWith("--") || i + 1 >= args.Length) return Usage();
    opts[args[i][2..]] = args[++i];
}
string[] known = ["port", "admin-key", "cloud", "instance-id", "type", "region"];
if (opts.Keys.Any(k => !known.Contains(k))
    || !opts.TryGetValue("port", out var portText) || !int.TryParse(portText, out var port) || port is < 1 or > 65535
    || !opts.TryGetValue("admin-key", out var adminKey) || adminKey.Length == 0)
    return Usage();
var cloud = opts.GetValueOrDefault("cloud");
if (cloud is not (null or "azure" or "aws" or "gcp")) return Usage();
var instanceId = opts.GetValueOrDefault("instance-id", "");
var type = opts.GetValueOrDefault("type", "");
var region = opts.GetValueOrDefault("region", "");
var awsTokens = new ConcurrentDictionary<string, bool>();

var prefix = $"http://127.0.0.1:{port}/";
using var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"Stand-in server listening on {prefix} (cloud: {cloud ?? "none"})");
Console.CancelKeyPress += (_, e) => { e.Cancel = true; listener.Stop(); };

while (listener.IsListening)
{
    HttpListenerContext ctx;
    try { ctx = await listener.GetContextAsync(); }
    catch (Exception) when (!listener.IsListening) { break; }
    _ = Task.Run(() => Handle(ctx));
}
return 0;

void Handle(HttpListenerContext ctx)
{
    var req = ctx.Request;
    var path = req.Url!.AbsolutePath;
    try
    {
        var (status, body, contentType) = (req.HttpMethod, path, cloud) switch
        {
            ("POST", "/pair", _) => Pair(req),
            ("GET", "/metadata/instance", "azure") => req.Headers["Metadata"] == "true"
                ? (200, JsonSerializer.Serialize(new { compute = new { vmId = instanceId, vmSize = type, location = region } }), "application/json")
                : (400, "Metadata header required", "text/plain"),
            ("PUT", "/latest/api/token", "aws") => req.Headers["X-aws-ec2-metadata-token-ttl-seconds"] is null
                ? (400, "X-aws-ec2-metadata-token-ttl-seconds header required", "text/plain")
                : (200, IssueToken(), "text/plain"),
            ("GET", "/latest/meta-data/instance-id", "aws") => Aws(req, instanceId),
            ("GET", "/latest/meta-data/instance-type", "aws") => Aws(req, type),
            ("GET", "/latest/meta-data/placement/region", "aws") => Aws(req, region),
            ("GET", "/computeMetadata/v1/instance/id", "gcp") => Gcp(req, instanceId),
            ("GET", "/computeMetadata/v1/instance/machine-type", "gcp") => Gcp(req, type),
            ("GET", "/computeMetadata/v1/instance/zone", "gcp") => Gcp(req, region),
            _ => (404, "Not found", "text/plain"),
        };
        var bytes = Encoding.UTF8.GetBytes(body);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = contentType + "; charset=utf-8";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes);
    }
    catch (Exception) { }
    finally { ctx.Response.Close(); }
}

(int, string, string) Pair(HttpListenerRequest req)
{
    string? apiKey, clientId, publicKey;
    try
    {
        using var reader = new StreamReader(req.InputStream, Encoding.UTF8);
        using var doc = JsonDocument.Parse(reader.ReadToEnd());
        if (doc.RootElement.ValueKind != JsonValueKind.Object) return Error(400, "body must be a JSON object");
        apiKey = Str(doc.RootElement, "api_key");
        clientId = Str(doc.RootElement, "client_id");
        publicKey = Str(doc.RootElement, "public_key");
    }
    catch (JsonException) { return Error(400, "malformed JSON body"); }
    if (apiKey != adminKey) return Error(401, "invalid api_key");
    if (string.IsNullOrEmpty(publicKey)) return Error(400, "public_key missing");
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
    var json = JsonSerializer.Serialize(new { client_token = token, client_id = clientId, server_version = "stand-in" });
    return (200, json, "application/json");
}

static string? Str(JsonElement obj, string name) =>
    obj.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

static (int, string, string) Error(int status, string reason) =>
    (status, JsonSerializer.Serialize(new { error = reason }), "application/json");

string IssueToken()
{
    var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
    // The TTL header is only checked for presence, and tokens never expire here, unlike real AWS,
    // which rejects a TTL outside 1 to 21600 seconds and drops a token once its TTL passes.
    awsTokens[token] = true;
    return token;
}

(int, string, string) Aws(HttpListenerRequest req, string value) =>
    req.Headers["X-aws-ec2-metadata-token"] is { } t && awsTokens.ContainsKey(t)
        ? (200, value, "text/plain")
        : (401, "Unauthorized", "text/plain");

static (int, string, string) Gcp(HttpListenerRequest req, string value) =>
    req.Headers["Metadata-Flavor"] == "Google"
        ? (200, value, "text/plain")
        : (403, "Metadata-Flavor: Google header required", "text/plain");

static int Usage()
{
    Console.Error.WriteLine("usage: StandInServer --port <port> --admin-key <key> [--cloud azure|aws|gcp] [--instance-id <id>] [--type <size>] [--region <region>]");
    return 2;
}
