/*
 * Declares three user32 functions by platform invoke: reading a window's system menu, showing a
 * popup menu at a point, and posting a window message.
 */
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    /// <summary>The window system calls SystemMenuManager makes.</summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// bRevert false returns the current menu rather than restoring the default one.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        internal static extern int TrackPopupMenuEx(IntPtr hmenu, uint fuFlags, int x, int y, IntPtr hwnd, IntPtr lptpm);

        [DllImport("user32.dll")]
        internal static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
    }
}
