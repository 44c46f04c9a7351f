using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnPCommonUiUtils
{
    // The native host objects these helpers reach through pointers, with the fields the helpers use.

    /// <summary>A drawing database of the host (known here only by its address).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AcDbDatabase
    {
        public int Reserved;
    }

    /// <summary>A document of the host: the flags its title shows (0 plain, 1 read only).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AcApDocument
    {
        public int TitleFlags;
    }

    /// <summary>The tool palette set window: rolled up or not.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CAdUiPaletteSet
    {
        public int RolledUp;
    }

    /// <summary>A named view: its centre, size and direction.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AcDbViewTableRecord
    {
        public double CenterX;
        public double CenterY;
        public double Height;
        public double Width;
        public double DirectionX;
        public double DirectionY;
        public double DirectionZ;
    }

    /// <summary>A viewport: the view it shows.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AcDbViewport
    {
        public AcDbViewTableRecord View;
    }
}

/// <summary>The host's native status codes (Acad::ErrorStatus), those these helpers return.</summary>
internal static class Acad
{
    public enum ErrorStatus
    {
        OK = 0,
        NullObjectPointer = 5,
        InvalidInput = 3
    }
}
