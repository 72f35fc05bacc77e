namespace TorvoNo.Contracts;

/// <summary>
/// İşletim sisteminin statik özelliklerini barındıran momenti.
/// </summary>
public sealed record OsSnapshot
{
    /// <summary>
    /// Ürün adı.
    /// </summary>
    public required string ProductName { get; init; }

    /// <summary>
    /// Ekranda gösterilen versiyon.
    /// </summary>
    public string DisplayVersion { get; init; } = string.Empty;

    /// <summary>
    /// Mimari.
    /// </summary>
    public string Architecture { get; init; } = string.Empty;

    /// <summary>
    /// Lisans türü.
    /// </summary>
    public string LicenseType { get; init; } = string.Empty;

    /// <summary>
    /// Aktivasyon statüsü.
    /// </summary>
    public string ActivationStatus { get; init; } = string.Empty;

    /// <summary>
    /// Aktif ise <see langword="true"/>.
    /// </summary>
    public bool IsActivated { get; init; }

    /// <summary>
    /// Sistemin kurulduğu zaman.
    /// </summary>
    public DateTimeOffset? InstallDate { get; init; }

    /// <summary>
    /// İç sürüm derleme.
    /// </summary>
    public required string Build { get; init; }

    /// <summary>
    /// Kernel sürümü.
    /// </summary>
    public required string Kernel { get; init; }

    /// <summary>
    /// Yama seviyesi.
    /// </summary>
    public required string PatchLevel { get; init; }

    /// <summary>
    /// Sistemin uptime'sı.
    /// </summary>
    public TimeSpan Uptime { get; init; }

    /// <summary>
    /// Saat dilimi.
    /// </summary>
    public string TimeZoneId { get; init; } = string.Empty;

    /// <summary>
    /// Dil.
    /// </summary>
    public string Language { get; init; } = string.Empty;

    /// <summary>
    /// UTC offset'i.
    /// </summary>
    public TimeSpan UtcOffset { get; init; }
}
