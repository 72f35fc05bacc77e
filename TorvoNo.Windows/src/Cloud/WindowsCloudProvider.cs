/*
 * Builds one cloud snapshot by probing Azure, AWS and GCP in turn. Each probe handles its own
 * failures, so a missing cloud does not stop the others. On no cloud at all, several 300 ms
 * timeouts can add up.
 */
using System.Runtime.Versioning;
using TorvoNo.Contracts;
using TorvoNo.Windows.Cloud.Azure;
using TorvoNo.Windows.Cloud.AWS;
using TorvoNo.Windows.Cloud.GCP;

namespace TorvoNo.Windows.Cloud;

[SupportedOSPlatform("windows")]
public sealed class WindowsCloudProvider : ICloudProvider
{
    public CloudSnapshot GetCloud()
    {
        return new CloudSnapshot
        {
            Azure = AzureProvider.GetAzureInfo(),
            Aws = AwsProvider.GetAwsInfo(),
            Gcp = GcpProvider.GetGcpInfo()
        };
    }
}
