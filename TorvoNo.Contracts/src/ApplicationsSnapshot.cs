/*
 * Immutable records listing installed applications with name, version, publisher and install
 * location. InstallDate is nullable, so an unknown date stays null instead of taking a default
 * time.
 */
namespace TorvoNo.Contracts;

public sealed record ApplicationsSnapshot
{
    public IReadOnlyList<ApplicationInfo> Applications { get; init; } = [];
}

public sealed record ApplicationInfo
{
    public string Name { get; init; } = string.Empty;
    public string Version { get; init; } = string.Empty;
    public string Publisher { get; init; } = string.Empty;
    public DateTimeOffset? InstallDate { get; init; }
    public string InstallLocation { get; init; } = string.Empty;
}
