namespace TorvoNo.Contracts;

/// <summary>
/// Firmware mode information.
/// </summary>
public sealed record UefiSnapshot
{
    /// <summary>
    /// Gets a value indicating whether Windows reports UEFI firmware.
    /// </summary>
    public bool IsUefi { get; init; }

    /// <summary>
    /// Gets the Windows firmware type name.
    /// </summary>
    public string FirmwareType { get; init; } = string.Empty;

    /// <summary>
    /// Gets the reported UEFI version, when available.
    /// </summary>
    public string UefiVersion { get; init; } = string.Empty;
}
