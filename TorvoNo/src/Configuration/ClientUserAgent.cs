using System;

namespace TorvoNo.Configuration;

/// <summary>
/// User-Agent posílaný klientem na Central server v HTTP requestech.
/// Verze je odvozená z <c>AssemblyVersion</c> a platforma z <c>OperatingSystem</c>,
/// takže se sám aktualizuje při každém buildu / na každém OS.
/// </summary>
public static class ClientUserAgent
{
    /// <summary>
    /// Verze programu z <c>AssemblyVersion</c> (tři složky).
    /// </summary>
    public static readonly string Version = typeof(ClientUserAgent).Assembly
        .GetName()
        .Version?
        .ToString(3)
        ?? "0.0.0";

    /// <summary>
    /// Hodnota User-Agent hlavičky.
    /// </summary>
    public static readonly string Value = Build();

    /// <summary>
    /// Build reads Version, so Version must stay declared above Value, because static field
    /// initializers run in textual order.
    /// </summary>
    private static string Build()
    {
        var os = OperatingSystem.IsWindows() ? "Windows"
            : OperatingSystem.IsMacOS() ? "macOS"
            : OperatingSystem.IsLinux() ? "Linux"
            : "Unknown";
        return $"TorvoNoClient/{Version} ({os})";
    }
}
