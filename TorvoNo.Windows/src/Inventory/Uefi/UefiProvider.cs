using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Inventory.Uefi;

[SupportedOSPlatform("windows")]
public sealed class UefiProvider
{
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool GetFirmwareType(out FIRMWARE_TYPE firmwareType);

    /// <summary>
    /// Has no catch of its own, so a failed firmware probe propagates to the caller. UefiVersion is
    /// left empty, as Windows offers no simple source for it.
    /// </summary>
    public static UefiSnapshot GetUefiInfo()
    {
        // A call that returns false reads as an unknown firmware type.
        if (!GetFirmwareType(out var firmwareType))
        {
            firmwareType = FIRMWARE_TYPE.Unknown;
        }

        return new UefiSnapshot
        {
            IsUefi = firmwareType == FIRMWARE_TYPE.Uefi,
            FirmwareType = firmwareType.ToString()
        };
    }

    private enum FIRMWARE_TYPE
    {
        Unknown = 0,
        Bios = 1,
        Uefi = 2,
        Max = 3
    }
}
