/*
 * Tests the pairing client and the pair command against a local HTTP server whose handler plays
 * the central server's role. PairingClient.PairAsync posts the key, client id and public key and
 * returns the token and id; Program.PairAsync wraps it for the command line, writing results to
 * the given writers and returning an exit code.
 */
using System.Net;
using System.Text.Json;
using TorvoNo.Pairing;

namespace TorvoNo.Tests.Service;

public sealed class PairingTests
{
    private static readonly byte[] PublicKey = [1, 2, 3];

    private static Task<PairingResult> Pair(LoopbackHttpServer server) =>
        PairingClient.PairAsync(server.Url + "/pair", "admin-key", "client-1", PublicKey, TimeSpan.FromSeconds(10), CancellationToken.None);

    [Fact]
    public async Task Pairing_sends_the_key_and_returns_the_token_and_the_id_the_server_assigns()
    {
        JsonElement? sent = null;
        using var server = new LoopbackHttpServer(r =>
        {
            sent = JsonDocument.Parse(new StreamReader(r.InputStream).ReadToEnd()).RootElement;
            return (200, """{"client_token":"token-1","client_id":"server-id","server_version":"1"}""");
        });

        var result = await Pair(server);

        Assert.Equal(new PairingResult("token-1", "server-id"), result);
        // The public key travels as base64: bytes 1, 2, 3 encode to AQID.
        Assert.Equal(("admin-key", "client-1", "AQID"), (sent!.Value.GetProperty("api_key").GetString(),
            sent.Value.GetProperty("client_id").GetString(), sent.Value.GetProperty("public_key").GetString()));
    }

    [Fact]
    public async Task Pairing_keeps_the_sent_client_id_when_the_server_gives_none()
    {
        // A client id of only white space counts as none, so the id the client sent is kept.
        using var server = new LoopbackHttpServer(_ => (200, """{"client_token":"token-1","client_id":" "}"""));

        Assert.Equal(new PairingResult("token-1", "client-1"), await Pair(server));
    }

    [Fact]
    public async Task Pairing_fails_on_a_missing_token_and_on_an_error_status()
    {
        using var noToken = new LoopbackHttpServer(_ => (200, """{"client_id":"server-id"}"""));
        using var refused = new LoopbackHttpServer(_ => (401, "{}"));

        // A 200 answer lacking client_token gives InvalidOperationException, while an error status
        // surfaces as HttpRequestException carrying the status code.
        await Assert.ThrowsAsync<InvalidOperationException>(() => Pair(noToken));
        var error = await Assert.ThrowsAsync<HttpRequestException>(() => Pair(refused));
        Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
    }

    [Fact]
    public async Task The_pair_command_prints_the_id_and_token_or_the_reason_and_a_failing_exit_code()
    {
        string keyFile = Path.Combine(TestSetup.NewTempDirectory(), "key.pub");
        File.WriteAllBytes(keyFile, PublicKey);
        // This server answers 400 unless the request is sent as JSON, so the successful run also
        // shows the command's content type.
        using var server = new LoopbackHttpServer(r => r.Headers["Content-Type"]!.StartsWith("application/json")
            ? (200, """{"client_token":"token-1","client_id":"server-id"}""") : (400, ""));
        using var refused = new LoopbackHttpServer(_ => (401, ""));
        var output = new StringWriter();
        var error = new StringWriter();

        int paired = await Program.PairAsync([server.Url, "admin-key", keyFile], output, new StringWriter());
        int failed = await Program.PairAsync([refused.Url, "wrong-key", keyFile], new StringWriter(), error);

        // Carriage returns are removed so the expected text matches on any line-ending convention.
        Assert.Equal((0, "client_id: server-id\nclient_token: token-1\n"), (paired, output.ToString().Replace("\r", "")));
        Assert.Equal(1, failed);
        Assert.Contains("401", error.ToString());
    }
}
