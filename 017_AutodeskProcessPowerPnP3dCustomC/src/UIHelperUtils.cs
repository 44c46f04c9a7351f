/*
 * Removes the minimize and maximize buttons from a WPF window. It reads the native window style,
 * clears both button bits and writes the style back. SetWindowPos then redraws the frame in place
 * so the change takes effect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.InteropServices;


using Autodesk.ProcessPower.PartsRepository;
using System;


namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class UIHelperUtils
    {
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hwnd, int nIndex);
        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hMenu, int nIndex, int dwNewLong);
        [DllImport("user32.dll")]
        static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        public static void DisableMaxmizeAndMinimizBox(Window win)
        {
            int GWL_STYLE = -16;
            int WS_MINIMIZEBOX = 0x00020000;      //minimize button
            int WS_MAXIMIZEBOX = 0x00010000;      //maxmize button
            uint SWP_NOSIZE = 0x0001;
            uint SWP_NOMOVE = 0x0002;
            uint SWP_FRAMECHANGED = 0x0020;

            // The window must already have a native handle, such as after SourceInitialized.
            // Before that, WindowInteropHelper.Handle is zero.
            IntPtr hwnd = new WindowInteropHelper(win).Handle;
            int style = GetWindowLong(hwnd, GWL_STYLE);
            style &= ~WS_MINIMIZEBOX;
            style &= ~WS_MAXIMIZEBOX;

            SetWindowLong(hwnd, GWL_STYLE, style);
            // FRAMECHANGED makes the style change show. NOSIZE and NOMOVE keep the window's size
            // and position unchanged.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_FRAMECHANGED);
        }
    }
}
