/*
 * Immutable record of a cloud instance's id, type and region, plus an IsPresent flag; strings
 * default to empty.
 */
namespace TorvoNo.Contracts;

public sealed record AwsSnapshot
{
    public bool IsPresent { get; init; }
    public string InstanceId { get; init; } = string.Empty;
    public string InstanceType { get; init; } = string.Empty;
    public string Region { get; init; } = string.Empty;
}
