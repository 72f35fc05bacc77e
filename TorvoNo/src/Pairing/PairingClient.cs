/*
 * Pairs this client with the server: the admin API key, client id, machine hostname and Base64
 * public key are posted as JSON, and a client token is read back. Each call creates and disposes
 * its own HttpClient with the given timeout and the client User-Agent. An error status, a body of
 * JSON null or a blank token ends in an exception.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using TorvoNo.Configuration;

namespace TorvoNo.Pairing;

internal static class PairingClient
{
    /// <summary>
    /// Case-insensitive matching also accepts reply keys that differ only in letter case from the
    /// JsonPropertyName values.
    /// </summary>
    private static readonly JsonSerializerOptions ResponseJsonOptions = new()
    {
        PropertyNameCaseInsensitive = true,
    };

    private sealed class PairingResponseDto
    {
        [JsonPropertyName("client_token")]
        public string? ClientToken { get; set; }

        [JsonPropertyName("client_id")]
        public string? ClientId { get; set; }

        [JsonPropertyName("server_version")]
        public string? ServerVersion { get; set; }
    }

    public static async Task<PairingResult> PairAsync(
        string pairingUrl,
        string adminApiKey,
        string clientId,
        byte[] publicKey,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        using var http = new HttpClient { Timeout = timeout };
        http.DefaultRequestHeaders.UserAgent.ParseAdd(ClientUserAgent.Value);
        var body = new
        {
            api_key = adminApiKey,
            client_id = clientId,
            hostname = Environment.MachineName,
            public_key = Convert.ToBase64String(publicKey),
        };
        var json = JsonSerializer.Serialize(body);
        using var content = new StringContent(json, Encoding.UTF8, "application/json");
        using var response = await http.PostAsync(pairingUrl, content, cancellationToken);
        // An error status throws here, before the body is read.
        response.EnsureSuccessStatusCode();
        var responseJson = await response.Content.ReadAsStringAsync(cancellationToken);
        var dto = JsonSerializer.Deserialize<PairingResponseDto>(responseJson, ResponseJsonOptions)
            ?? throw new InvalidOperationException("Pairing: server vrátil prázdnou odpověď.");

        if (string.IsNullOrWhiteSpace(dto.ClientToken))
        {
            throw new InvalidOperationException("Pairing: odpověď serveru neobsahuje client_token.");
        }

        // A blank client_id in the reply keeps the id that was sent, e.g. sending "pc-1" and
        // getting client_id "" gives "pc-1".
        return new PairingResult(dto.ClientToken, string.IsNullOrWhiteSpace(dto.ClientId) ? clientId : dto.ClientId);
    }
}
