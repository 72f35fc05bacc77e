/*
 * Groups the Azure, AWS and GCP snapshots, and an object initializer must set all three.
 */
namespace TorvoNo.Contracts;

public sealed record CloudSnapshot
{
    public required AzureSnapshot Azure { get; init; }
    public required AwsSnapshot Aws { get; init; }
    public required GcpSnapshot Gcp { get; init; }
}
