/*
 * Reads GCP instance metadata by host name, one GET per field, each with the header the metadata
 * server requires and no token step. The instance id is the presence test. Machine type and zone
 * are read only after the id is found, and a failure on either leaves that field empty. Both
 * not-present paths set every string field to empty.
 */
using System.Net.Http;
using System.Runtime.Versioning;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Cloud.GCP;

[SupportedOSPlatform("windows")]
public sealed class GcpProvider
{
    private const string BaseUrl =
        "http://metadata.google.internal/computeMetadata/v1/instance";

    public static GcpSnapshot GetGcpInfo()
    {
        try
        {
            using var client = new HttpClient
            {
                Timeout = TimeSpan.FromMilliseconds(300)
            };

            var id = GetMetadata(client, "id");

            if (string.IsNullOrWhiteSpace(id))
                return new GcpSnapshot { IsPresent = false, InstanceId = string.Empty, MachineType = string.Empty, Zone = string.Empty };

            return new GcpSnapshot
            {
                IsPresent = true,
                InstanceId = id,
                MachineType = GetMetadata(client, "machine-type"),
                Zone = GetMetadata(client, "zone")
            };
        }
        catch { }

        return new GcpSnapshot { IsPresent = false, InstanceId = string.Empty, MachineType = string.Empty, Zone = string.Empty };
    }

    /// <summary>
    /// Returns the body text, or an empty string on a non-success status or any exception.
    /// </summary>
    private static string GetMetadata(HttpClient client, string path)
    {
        try
        {
            using var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = CloudMetadataAddress.Resolve(BaseUrl + "/" + path)
            };

            request.Headers.Add("Metadata-Flavor", "Google");

            using var response = client.Send(request);

            return response.IsSuccessStatusCode
                ? new StreamReader(response.Content.ReadAsStream()).ReadToEnd()
                : string.Empty;
        }
        catch
        {
            return string.Empty;
        }
    }
}
