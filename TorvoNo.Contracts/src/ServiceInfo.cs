/*
 * Holds one service's details as strings that default to empty, not null, when an initializer
 * omits them.
 */
namespace TorvoNo.Contracts;

public sealed record ServiceInfo
{
    public string Name { get; init; } = string.Empty;

    public string DisplayName { get; init; } = string.Empty;

    public string State { get; init; } = string.Empty;

    public string StartMode { get; init; } = string.Empty;

    public string PathName { get; init; } = string.Empty;
}
