/*
 * Immutable records listing installed runtimes with name, version and vendor, each defaulting to
 * an empty string.
 */
namespace TorvoNo.Contracts;

public sealed record RuntimesSnapshot
{
    public IReadOnlyList<RuntimeInfo> Runtimes { get; init; } = [];
}

public sealed record RuntimeInfo
{
    public string Name { get; init; } = string.Empty;
    public string Version { get; init; } = string.Empty;
    public string Vendor { get; init; } = string.Empty;
}
