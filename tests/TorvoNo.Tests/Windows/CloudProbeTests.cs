/*
 * Tests the Azure, AWS and GCP probes against a local server that stands in for each metadata
 * service. Serve starts the server and points TORVONO_CLOUD_METADATA_URL at it, and Dispose puts
 * back the closed address, so probes in later tests find no cloud again; the variable is
 * process-wide, which is why the assembly runs tests one at a time.
 */
using System.Net;
using TorvoNo.Windows.Cloud.AWS;
using TorvoNo.Windows.Cloud.Azure;
using TorvoNo.Windows.Cloud.GCP;

namespace TorvoNo.Tests.Windows;

public sealed class CloudProbeTests : IDisposable
{
    private LoopbackHttpServer? _server;

    private void Serve(Func<HttpListenerRequest, (int, string)> handler)
    {
        _server = new LoopbackHttpServer(handler);
        Environment.SetEnvironmentVariable("TORVONO_CLOUD_METADATA_URL", _server.Url);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("TORVONO_CLOUD_METADATA_URL", TestSetup.ClosedMetadataUrl);
        _server?.Dispose();
    }

    [Fact]
    public void Azure_is_present_with_the_compute_values_when_the_metadata_header_is_sent()
    {
        // Answers only the instance path with the Metadata: true header, so presence shows the
        // probe sends both.
        Serve(r => r.Url!.AbsolutePath == "/metadata/instance" && r.Headers["Metadata"] == "true"
            ? (200, """{"compute":{"vmId":"vm-1","vmSize":"Standard_B2s","location":"westeurope"}}""")
            : (400, ""));

        var azure = AzureProvider.GetAzureInfo();

        Assert.Equal(new() { IsPresent = true, VmId = "vm-1", VmSize = "Standard_B2s", Location = "westeurope" }, azure);
    }

    [Fact]
    public void Azure_is_absent_when_the_answer_has_no_compute_object()
    {
        Serve(_ => (200, """{"network":{}}"""));

        Assert.False(AzureProvider.GetAzureInfo().IsPresent);
    }

    [Fact]
    public void Aws_is_present_when_the_metadata_is_asked_for_with_the_token_it_was_given()
    {
        // After the token PUT, any request not carrying token-1 is refused, so the three values
        // only come back when the probe passes on the token it was issued.
        Serve(r => (r.HttpMethod, r.Url!.AbsolutePath) switch
        {
            ("PUT", "/latest/api/token") when r.Headers["X-aws-ec2-metadata-token-ttl-seconds"] != null => (200, "token-1"),
            (_, var path) when r.Headers["X-aws-ec2-metadata-token"] != "token-1" => (401, path),
            ("GET", "/latest/meta-data/instance-id") => (200, "i-0abc"),
            ("GET", "/latest/meta-data/instance-type") => (200, "t3.micro"),
            ("GET", "/latest/meta-data/placement/region") => (200, "eu-central-1"),
            _ => (404, "")
        });

        var aws = AwsProvider.GetAwsInfo();

        Assert.Equal(new() { IsPresent = true, InstanceId = "i-0abc", InstanceType = "t3.micro", Region = "eu-central-1" }, aws);
    }

    [Fact]
    public void Aws_is_absent_when_the_token_is_refused()
    {
        // The GETs would answer 200 here, but with the token refused the probe still reports no
        // AWS.
        Serve(r => r.HttpMethod == "PUT" ? (403, "") : (200, "i-0abc"));

        Assert.False(AwsProvider.GetAwsInfo().IsPresent);
    }

    [Fact]
    public void Gcp_is_present_only_when_the_flavor_header_is_sent()
    {
        Serve(r => r.Headers["Metadata-Flavor"] != "Google" ? (403, "") : r.Url!.AbsolutePath switch
        {
            "/computeMetadata/v1/instance/id" => (200, "1234"),
            "/computeMetadata/v1/instance/machine-type" => (200, "e2-medium"),
            "/computeMetadata/v1/instance/zone" => (200, "europe-west3-a"),
            _ => (404, "")
        });

        var gcp = GcpProvider.GetGcpInfo();

        Assert.Equal(new() { IsPresent = true, InstanceId = "1234", MachineType = "e2-medium", Zone = "europe-west3-a" }, gcp);
    }

    [Fact]
    public void Gcp_is_absent_with_empty_values_when_no_instance_id_is_served()
    {
        Serve(_ => (404, ""));

        // With no instance id served, the result carries empty strings, not nulls, alongside
        // IsPresent false.
        Assert.Equal(new() { IsPresent = false, InstanceId = "", MachineType = "", Zone = "" }, GcpProvider.GetGcpInfo());
    }
}
