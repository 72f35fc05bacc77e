/*
 * Reads the OpenGL version string that becomes available once a rendering context is current.
 * GetOpenGlVersion walks a fixed chain in which each step needs the one before: create a window,
 * get its device context, choose and set a pixel format, create a rendering context and make it
 * current, and only then query GL_VERSION. The finally block undoes the steps in reverse order and
 * checks each handle first, so an early return releases only what was actually acquired. The
 * nested struct mirrors the native pixel format descriptor that is passed by reference to both
 * pixel format calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace TorvoNo.Windows.Inventory.Gpu;

[SupportedOSPlatform("windows")]
internal static class GpuOpenGlVersionReader
{
    /// <summary>
    /// The GL_VERSION token passed to glGetString to request the version string.
    /// </summary>
    private const uint GlVersion = 0x1F02;
    /// <summary>
    /// These bit flags are OR'd into dwFlags below, so ChoosePixelFormat looks for a
    /// double-buffered format that can draw to a window and supports OpenGL.
    /// </summary>
    private const uint PfdDoubleBuffer = 0x0000_0001;
    private const uint PfdDrawToWindow = 0x0000_0004;
    private const uint PfdSupportOpenGl = 0x0000_0020;
    /// <summary>
    /// Zero values for the pixel type and layer fields, which select RGBA and the main plane.
    /// </summary>
    private const byte PfdTypeRgba = 0;
    private const byte PfdMainPlane = 0;

    [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern IntPtr CreateWindowExW(
        uint exStyle,
        string className,
        string windowName,
        uint style,
        int x,
        int y,
        int width,
        int height,
        IntPtr parent,
        IntPtr menu,
        IntPtr instance,
        IntPtr param);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool DestroyWindow(IntPtr hwnd);

    [DllImport("user32.dll")]
    private static extern IntPtr GetDC(IntPtr hwnd);

    [DllImport("user32.dll")]
    private static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

    [DllImport("gdi32.dll", SetLastError = true)]
    private static extern int ChoosePixelFormat(IntPtr hdc, ref PIXELFORMATDESCRIPTOR descriptor);

    [DllImport("gdi32.dll", SetLastError = true)]
    private static extern bool SetPixelFormat(IntPtr hdc, int format, ref PIXELFORMATDESCRIPTOR descriptor);

    [DllImport("opengl32.dll", SetLastError = true)]
    private static extern IntPtr wglCreateContext(IntPtr hdc);

    [DllImport("opengl32.dll", SetLastError = true)]
    private static extern bool wglMakeCurrent(IntPtr hdc, IntPtr hglrc);

    [DllImport("opengl32.dll", SetLastError = true)]
    private static extern bool wglDeleteContext(IntPtr hglrc);

    [DllImport("opengl32.dll")]
    private static extern IntPtr glGetString(uint name);

    /// <summary>
    /// GL_VERSION needs a current context, which needs a window with a pixel format set, so a hidden
    /// window is created for the query. Any failed step gives empty.
    /// </summary>
    public static string GetOpenGlVersion()
    {
        // Each handle starts at zero so the finally block can tell which resources were actually
        // obtained before a return or an exception.
        var hwnd = IntPtr.Zero;
        var hdc = IntPtr.Zero;
        var hglrc = IntPtr.Zero;
        try
        {
            // No WS_VISIBLE style and no ShowWindow call, so the window never appears.
            hwnd = CreateWindowExW(0, "STATIC", string.Empty, 0, 0, 0, 1, 1,
                IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (hwnd == IntPtr.Zero)
            {
                return string.Empty;
            }

            // This device context belongs to the new window and is released with the same window
            // handle in the finally block.
            hdc = GetDC(hwnd);
            if (hdc == IntPtr.Zero)
            {
                return string.Empty;
            }

            // nSize must hold the marshalled size of the struct. The fields not set here stay
            // zero, which leaves ChoosePixelFormat free to pick the closest available match for
            // them.
            var descriptor = new PIXELFORMATDESCRIPTOR
            {
                nSize = (ushort)Marshal.SizeOf<PIXELFORMATDESCRIPTOR>(),
                nVersion = 1,
                dwFlags = PfdDrawToWindow | PfdSupportOpenGl | PfdDoubleBuffer,
                iPixelType = PfdTypeRgba,
                cColorBits = 32,
                cDepthBits = 24,
                iLayerType = PfdMainPlane
            };

            // ChoosePixelFormat returns a one-based index, so zero means no match was found. A
            // window's pixel format can be set only once, and this freshly created window has none
            // yet.
            var format = ChoosePixelFormat(hdc, ref descriptor);
            if (format == 0 || !SetPixelFormat(hdc, format, ref descriptor))
            {
                return string.Empty;
            }

            // The context must be current on this thread before any gl call; without a current
            // context glGetString yields a null pointer, which is handled below.
            hglrc = wglCreateContext(hdc);
            if (hglrc == IntPtr.Zero || !wglMakeCurrent(hdc, hglrc))
            {
                return string.Empty;
            }

            // The returned string belongs to the driver, so it is copied into a managed string and
            // the pointer itself is never freed.
            var version = glGetString(GlVersion);
            return version == IntPtr.Zero
                ? string.Empty
                : Marshal.PtrToStringAnsi(version) ?? string.Empty;
        }
        finally
        {
            if (hglrc != IntPtr.Zero)
            {
                // The context is detached from the thread before it is deleted.
                wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
                wglDeleteContext(hglrc);
            }

            if (hdc != IntPtr.Zero)
            {
                // Released before DestroyWindow, while the window handle is still valid.
                ReleaseDC(hwnd, hdc);
            }

            if (hwnd != IntPtr.Zero)
            {
                DestroyWindow(hwnd);
            }
        }
    }

    /// <summary>
    /// The field order and types follow the native layout, relying on sequential struct layout.
    /// Reordering or resizing any field changes nSize and breaks both pixel format calls.
    /// </summary>
    private struct PIXELFORMATDESCRIPTOR
    {
        public ushort nSize;
        public ushort nVersion;
        public uint dwFlags;
        public byte iPixelType;
        public byte cColorBits;
        public byte cRedBits;
        public byte cRedShift;
        public byte cGreenBits;
        public byte cGreenShift;
        public byte cBlueBits;
        public byte cBlueShift;
        public byte cAlphaBits;
        public byte cAlphaShift;
        public byte cAccumBits;
        public byte cAccumRedBits;
        public byte cAccumGreenBits;
        public byte cAccumBlueBits;
        public byte cAccumAlphaBits;
        public byte cDepthBits;
        public byte cStencilBits;
        public byte cAuxBuffers;
        public byte iLayerType;
        public byte bReserved;
        public uint dwLayerMask;
        public uint dwVisibleMask;
        public uint dwDamageMask;
    }
}
