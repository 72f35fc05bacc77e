using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Inventory.Gpu;

[SupportedOSPlatform("windows")]
internal static class GpuDirectXVersionReader
{
    private const int D3dDriverTypeHardware = 1;
    private const uint D3d11SdkVersion = 7;
    private const int EInvalidArg = unchecked((int)0x80070057);

    // Highest first, so the runtime picks the best level the adapter supports.
    private static readonly int[] AllFeatureLevels =
    [
        0xc100, 0xc000, 0xb100, 0xb000, 0xa100, 0xa000, 0x9300, 0x9200, 0x9100
    ];

    [DllImport("d3d11.dll")]
    private static extern int D3D11CreateDevice(
        IntPtr adapter,
        int driverType,
        IntPtr software,
        uint flags,
        int[] featureLevels,
        uint featureLevelCount,
        uint sdkVersion,
        out IntPtr device,
        out int featureLevel,
        out IntPtr immediateContext);

    /// <summary>
    /// Returns the highest feature level as "major.minor", so 0xc100 gives "12.1"; a failed device
    /// creation gives empty.
    /// </summary>
    public static string GetMaxSupportedVersion()
    {
        var hr = TryCreateDevice(AllFeatureLevels, out var featureLevel);

        // Runtimes before Direct3D 11.3 (before Windows 10) reject an array containing the 12_x levels with E_INVALIDARG.
        if (hr == EInvalidArg)
        {
            hr = TryCreateDevice(AllFeatureLevels[2..], out featureLevel);
        }

        if (hr < 0 || featureLevel == 0)
        {
            return string.Empty;
        }

        return $"{featureLevel >> 12}.{(featureLevel >> 8) & 0xf}";
    }

    private static int TryCreateDevice(int[] featureLevels, out int featureLevel)
    {
        var hr = D3D11CreateDevice(
            IntPtr.Zero,
            D3dDriverTypeHardware,
            IntPtr.Zero,
            0,
            featureLevels,
            (uint)featureLevels.Length,
            D3d11SdkVersion,
            out var device,
            out featureLevel,
            out var context);

        // Only the feature level is needed; the device and context are released straight away.
        if (context != IntPtr.Zero)
        {
            Marshal.Release(context);
        }

        if (device != IntPtr.Zero)
        {
            Marshal.Release(device);
        }

        return hr;
    }
}
