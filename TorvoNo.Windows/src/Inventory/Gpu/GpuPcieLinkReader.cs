/*
 * Reads a GPU's current PCIe link generation and lane width from the Windows device property store
 * through SetupAPI. GetPcieLink creates an empty device info set and opens the device into it by
 * its PnP instance id. It then calls ReadUInt32Property twice against that same set and element,
 * and tears the set down in its finally block. A failure while opening the device, including an
 * exception, yields (null, null). A property that alone cannot be read leaves only its own half
 * null.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Inventory.Gpu;

[SupportedOSPlatform("windows")]
internal static class GpuPcieLinkReader
{
    /// <summary>
    /// Type code the returned property must carry before its four bytes are read as an unsigned
    /// integer; checked in ReadUInt32Property.
    /// </summary>
    private const uint DevPropTypeUInt32 = 7;
    private static readonly Guid PciExpressFmtId = new("3ab22e31-8264-4b4e-9af5-a8d2d8e33e62");
    /// <summary>
    /// Passed as the open flags to SetupDiOpenDeviceInfo, so no option bits are set.
    /// </summary>
    private const uint DigcfDefault = 0x0000_0000;

    [DllImport("setupapi.dll", SetLastError = true)]
    private static extern IntPtr SetupDiCreateDeviceInfoList(IntPtr classGuid, IntPtr hwndParent);

    [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool SetupDiOpenDeviceInfo(
        IntPtr deviceInfoSet,
        string deviceInstanceId,
        IntPtr hwndParent,
        uint openFlags,
        ref SP_DEVINFO_DATA deviceInfoData);

    [DllImport("setupapi.dll", SetLastError = true)]
    private static extern bool SetupDiGetDevicePropertyW(
        IntPtr deviceInfoSet,
        ref SP_DEVINFO_DATA deviceInfoData,
        ref DEVPROPKEY propertyKey,
        out uint propertyType,
        byte[] propertyBuffer,
        uint propertyBufferSize,
        out uint requiredSize,
        uint flags);

    [DllImport("setupapi.dll", SetLastError = true)]
    private static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

    /// <summary>
    /// Returns (null, null) for a blank id, when the set cannot be created or when the device
    /// cannot be opened; otherwise each part is the property value cast to int, or null if that
    /// property was unreadable.
    /// </summary>
    public static (int? Generation, int? LinkWidth) GetPcieLink(string? pnpDeviceId)
    {
        if (string.IsNullOrWhiteSpace(pnpDeviceId))
        {
            return (null, null);
        }

        var deviceInfoSet = IntPtr.Zero;
        try
        {
            deviceInfoSet = SetupDiCreateDeviceInfoList(IntPtr.Zero, IntPtr.Zero);
            // SetupDiCreateDeviceInfoList reports failure as INVALID_HANDLE_VALUE (-1); zero is
            // treated the same way.
            if (deviceInfoSet == IntPtr.Zero || deviceInfoSet == new IntPtr(-1))
            {
                return (null, null);
            }

            // cbSize must hold the struct's own size before SetupAPI will fill the element.
            var devInfoData = new SP_DEVINFO_DATA
            {
                cbSize = (uint)Marshal.SizeOf<SP_DEVINFO_DATA>()
            };
            // Adds the device named by the PnP id to the set and fills devInfoData, which both
            // property reads below then reuse.
            if (!SetupDiOpenDeviceInfo(deviceInfoSet, pnpDeviceId, IntPtr.Zero, DigcfDefault, ref devInfoData))
            {
                return (null, null);
            }

            // Property ids 9 and 10 under this key set are the current link speed (1 = Gen1,
            // 2 = Gen2, ...) and link width; either may be missing on its own, so each stays nullable.
            var generation = ReadUInt32Property(deviceInfoSet, ref devInfoData, pid: 9);
            var linkWidth = ReadUInt32Property(deviceInfoSet, ref devInfoData, pid: 10);

            return (
                generation is null ? null : (int)generation.Value,
                linkWidth is null ? null : (int)linkWidth.Value);
        }
        catch
        {
            // Any exception is reported the same as a missing device rather than reaching the
            // inventory caller.
            return (null, null);
        }
        finally
        {
            if (deviceInfoSet != IntPtr.Zero)
            {
                SetupDiDestroyDeviceInfoList(deviceInfoSet);
            }
        }
    }

    /// <summary>
    /// Reads one property under PciExpressFmtId into a fixed 4-byte buffer; null when the call
    /// fails, for example on a missing property or a value too large for the buffer.
    /// </summary>
    private static uint? ReadUInt32Property(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA devInfoData, uint pid)
    {
        var key = new DEVPROPKEY { fmtid = PciExpressFmtId, pid = pid };
        var buffer = new byte[4];
        if (!SetupDiGetDevicePropertyW(
                deviceInfoSet,
                ref devInfoData,
                ref key,
                out var propertyType,
                buffer,
                (uint)buffer.Length,
                out var requiredSize,
                0))
        {
            return null;
        }

        // Rejects a value of another type whose bytes happen to fit in the buffer, or one that did
        // not fill exactly four bytes.
        if (propertyType != DevPropTypeUInt32 || requiredSize != 4)
        {
            return null;
        }

        // Decodes in machine byte order; for example bytes 04 00 00 00 on a little-endian machine
        // give 4.
        return BitConverter.ToUInt32(buffer, 0);
    }

    /// <summary>
    /// Mirrors the native DEVPROPKEY layout: a format GUID plus a property id within it.
    /// </summary>
    private struct DEVPROPKEY
    {
        public Guid fmtid;
        public uint pid;
    }

    /// <summary>
    /// Mirrors the native SP_DEVINFO_DATA layout; field order and types must match for marshaling
    /// to work.
    /// </summary>
    private struct SP_DEVINFO_DATA
    {
        public uint cbSize;
        public Guid ClassGuid;
        public uint DevInst;
        public IntPtr Reserved;
    }
}
