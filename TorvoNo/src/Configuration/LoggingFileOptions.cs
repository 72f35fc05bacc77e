using System.ComponentModel.DataAnnotations;

namespace TorvoNo.Configuration;

/// <summary>
/// The log size must be at least 1 MB, while MaxBackupFiles may be zero.
/// </summary>
public sealed class LoggingFileOptions
{
    /// <summary>
    /// Cesta k log souboru.
    /// </summary>
    public string? LogFilePath { get; init; }

    /// <summary>Soft cap velikosti aktuálního log souboru v MB.</summary>
    [Range(1, int.MaxValue)]
    public int LogFileMaxSizeMb { get; init; } = 10;

    /// <summary>Maximum záložních souborů.</summary>
    [Range(0, int.MaxValue)]
    public int MaxBackupFiles { get; init; } = 5;
}
