/*
 * Reads AWS instance metadata with the token-based scheme: a PUT first fetches a session token,
 * then GETs with that token read the instance id, instance type and region. A failed token
 * response, a blank instance id or any exception gives a snapshot with IsPresent false, so callers
 * never see an exception. The single client bounds each request to 300 ms.
 */
using System.Net.Http;
using System.Runtime.Versioning;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Cloud.AWS;
[SupportedOSPlatform("windows")]
public sealed class AwsProvider
{
    private const string BaseUrl = "http://169.254.169.254/latest";

    public static AwsSnapshot GetAwsInfo()
    {
        try
        {
            using var client = new HttpClient
            {
                Timeout = TimeSpan.FromMilliseconds(300)
            };

            // Step 1: Get IMDSv2 token
            using var tokenRequest = new HttpRequestMessage
            {
                Method = HttpMethod.Put,
                RequestUri = CloudMetadataAddress.Resolve($"{BaseUrl}/api/token")
            };

            // The token request must state a lifetime; 21600 seconds is six hours, far longer than
            // the three reads that follow.
            tokenRequest.Headers.Add("X-aws-ec2-metadata-token-ttl-seconds", "21600");

            using var tokenResponse = client.Send(tokenRequest);

            if (!tokenResponse.IsSuccessStatusCode)
                return new AwsSnapshot { IsPresent = false };

            var tokenStream = tokenResponse.Content.ReadAsStream();
            var token = new StreamReader(tokenStream).ReadToEnd();

            // Step 2: Get metadata
            var instanceId = GetMetadata(client, token, "instance-id");
            // The instance id is the presence test, since GetMetadata turns a failed or
            // non-success read into an empty string.
            if (string.IsNullOrWhiteSpace(instanceId))
                return new AwsSnapshot { IsPresent = false };

            // A failed type or region read does not clear IsPresent; that field is just left
            // empty.
            var instanceType = GetMetadata(client, token, "instance-type");
            var region = GetMetadata(client, token, "placement/region");

            return new AwsSnapshot
            {
                IsPresent = true,
                InstanceId = instanceId,
                InstanceType = instanceType,
                Region = region
            };
        }
        catch { }

        // Reached only when something in the try throws, such as a timeout or an unreachable host.
        return new AwsSnapshot { IsPresent = false };
    }

    /// <summary>
    /// Returns the response body as text, or an empty string on a non-success status or any
    /// exception, so the result is never null.
    /// </summary>
    private static string GetMetadata(HttpClient client, string token, string path)
    {
        try
        {
            using var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = CloudMetadataAddress.Resolve($"{BaseUrl}/meta-data/{path}")
            };

            request.Headers.Add("X-aws-ec2-metadata-token", token);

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
