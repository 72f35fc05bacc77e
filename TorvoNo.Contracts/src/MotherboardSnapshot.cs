/*
 * Immutable record of the baseboard's manufacturer, product, serial number and version; each field
 * defaults to an empty string.
 */
namespace TorvoNo.Contracts;

public sealed record MotherboardSnapshot
{
    public string Manufacturer { get; init; } = string.Empty;
    public string Product { get; init; } = string.Empty;
    public string SerialNumber { get; init; } = string.Empty;
    public string Version { get; init; } = string.Empty;
}
