/*
 * Immutable records holding a list of antivirus products, each with its name, an enabled flag and
 * an up-to-date flag.
 */
namespace TorvoNo.Contracts;

public sealed record AntivirusSnapshot
{
    public IReadOnlyList<AntivirusProductInfo> Products { get; init; } = [];
}

public sealed record AntivirusProductInfo
{
    public string Name { get; init; } = string.Empty;
    public bool IsEnabled { get; init; }
    public bool IsUpToDate { get; init; }
}
