using System;
using System.Drawing;
using System.Runtime.InteropServices;

/// <summary>A monitor of the native side: its dots per inch across and down.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct HMONITOR__
{
    public uint DpiX;
    public uint DpiY;
}

/// <summary>An icon handle of the native side (made by GDI+ from a bitmap).</summary>
[StructLayout(LayoutKind.Sequential)]
public struct HICON__
{
    public int Unused;
}

/// <summary>
/// The native functions behind the HiPPI and interop helpers: monitor DPI and its scale against the standard
/// 96, freeing icon and bitmap handles, keeping a managed object alive across a native call.
/// </summary>
internal static unsafe class NativeMethods
{
    private const double StandardDpi = 96.0;

    // The primary monitor, which a null monitor handle stands for, at the screen's resolution.
    private static readonly HMONITOR__* s_primaryMonitor = CreatePrimaryMonitor();

    private static HMONITOR__* CreatePrimaryMonitor()
    {
        HMONITOR__* monitor = (HMONITOR__*)Marshal.AllocHGlobal(sizeof(HMONITOR__)).ToPointer();
        using (Graphics screen = Graphics.FromHwnd(IntPtr.Zero))
        {
            monitor->DpiX = (uint)screen.DpiX;
            monitor->DpiY = (uint)screen.DpiY;
        }
        return monitor;
    }

    internal static uint GetDpiX(HMONITOR__* monitor)
    {
        return (monitor == null ? s_primaryMonitor : monitor)->DpiX;
    }

    internal static uint GetDpiY(HMONITOR__* monitor)
    {
        return (monitor == null ? s_primaryMonitor : monitor)->DpiY;
    }

    internal static double GetDpiXScale(HMONITOR__* monitor)
    {
        return GetDpiX(monitor) / StandardDpi;
    }

    internal static double GetDpiYScale(HMONITOR__* monitor)
    {
        return GetDpiY(monitor) / StandardDpi;
    }

    /// <summary>Frees an icon handle made by Bitmap.GetHicon (under Mono, GDI+ makes it as an image).</summary>
    internal static void DestroyIcon(HICON__* icon)
    {
        if (Type.GetType("Mono.Runtime") != null)
            GdipDisposeImage((IntPtr)icon);
        else
            Win32DestroyIcon((IntPtr)icon);
    }

    /// <summary>Frees a bitmap handle made by Bitmap.GetHbitmap (under Mono, GDI+ makes it as an image).</summary>
    internal static void DeleteObject(void* handle)
    {
        if (Type.GetType("Mono.Runtime") != null)
            GdipDisposeImage((IntPtr)handle);
        else
            Win32DeleteObject((IntPtr)handle);
    }

    internal static void KeepReference(object value)
    {
        GC.KeepAlive(value);
    }

    [DllImport("gdiplus.dll")]
    private static extern int GdipDisposeImage(IntPtr image);

    [DllImport("user32.dll", EntryPoint = "DestroyIcon")]
    private static extern bool Win32DestroyIcon(IntPtr icon);

    [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
    private static extern bool Win32DeleteObject(IntPtr handle);
}
