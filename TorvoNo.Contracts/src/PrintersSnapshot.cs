/*
 * Immutable records listing printers by name and driver name, with a flag that marks the default
 * printer.
 */
namespace TorvoNo.Contracts;

public sealed record PrintersSnapshot
{
    public IReadOnlyList<PrinterInfo> Printers { get; init; } = [];
}

public sealed record PrinterInfo
{
    public string Name { get; init; } = string.Empty;
    public string DriverName { get; init; } = string.Empty;
    public bool IsDefault { get; init; }
}
