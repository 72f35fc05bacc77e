/*
 * Reads Azure instance metadata with one GET that returns JSON, then takes vmId, vmSize and
 * location from its "compute" object. A non-success status, a missing "compute" object, a parse
 * error or any other exception gives IsPresent false.
 */
using System.Net.Http;
using System.Runtime.Versioning;
using System.Text.Json;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Cloud.Azure;
[SupportedOSPlatform("windows")]
public sealed class AzureProvider
{
    private const string MetadataUrl =
        "http://169.254.169.254/metadata/instance?api-version=2021-02-01";

    public static AzureSnapshot GetAzureInfo()
    {
        try
        {
            using var client = new HttpClient
            {
                Timeout = TimeSpan.FromMilliseconds(300)
            };

            using var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = CloudMetadataAddress.Resolve(MetadataUrl)
            };

            // The metadata service requires this header and rejects requests that lack it.
            request.Headers.Add("Metadata", "true");

            using var response = client.Send(request);

            if (!response.IsSuccessStatusCode)
                return new AzureSnapshot { IsPresent = false };

            using var stream = response.Content.ReadAsStream();
            using var doc = JsonDocument.Parse(stream);

            // GetProperty throws when "compute" is absent, which lands in the catch below.
            var compute = doc.RootElement.GetProperty("compute");

            return new AzureSnapshot
            {
                IsPresent = true,
                VmId = GetString(compute, "vmId"),
                VmSize = GetString(compute, "vmSize"),
                Location = GetString(compute, "location"),
            };
        }
        catch { }

        return new AzureSnapshot { IsPresent = false };
    }

    /// <summary>
    /// A missing property or a JSON null gives an empty string. A value that is not a string makes
    /// GetString throw, and the catch in GetAzureInfo then marks the whole snapshot as not present.
    /// </summary>
    private static string GetString(JsonElement element, string property)
    {
        return element.TryGetProperty(property, out var value)
            ? value.GetString() ?? string.Empty
            : string.Empty;
    }
}
