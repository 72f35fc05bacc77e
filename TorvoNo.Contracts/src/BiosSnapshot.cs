namespace TorvoNo.Contracts;

/// <summary>
/// Filled field by field after construction, so its members are settable.
/// </summary>
public sealed record BiosSnapshot
{
    public string Manufacturer { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public string ReleaseDate { get; set; } = string.Empty;
    public string SerialNumber { get; set; } = string.Empty;
}
