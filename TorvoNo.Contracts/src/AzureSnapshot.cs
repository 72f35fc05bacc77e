/*
 * Immutable record of a virtual machine's id, size and location, plus an IsPresent flag; strings
 * default to empty.
 */
namespace TorvoNo.Contracts;

public sealed record AzureSnapshot
{
    public bool IsPresent { get; init; }
    public string VmId { get; init; } = string.Empty;
    public string VmSize { get; init; } = string.Empty;
    public string Location { get; init; } = string.Empty;
}
