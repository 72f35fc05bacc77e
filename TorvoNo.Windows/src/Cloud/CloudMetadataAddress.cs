namespace TorvoNo.Windows.Cloud;

/// <summary>
/// TORVONO_CLOUD_METADATA_URL (e.g. "http://127.0.0.1:8085"), when set, replaces the scheme and
/// host of every cloud metadata address. It is read on each call; unset keeps the address as given.
/// </summary>
internal static class CloudMetadataAddress
{
    public static Uri Resolve(string address)
    {
        var uri = new Uri(address);
        var replacement = Environment.GetEnvironmentVariable("TORVONO_CLOUD_METADATA_URL");
        return string.IsNullOrWhiteSpace(replacement) ? uri : new Uri(new Uri(replacement), uri.PathAndQuery);
    }
}
