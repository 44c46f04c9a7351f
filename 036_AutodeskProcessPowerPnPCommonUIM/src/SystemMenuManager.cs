using System;
using System.Windows.Interop;
using System.Windows;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public static class SystemMenuManager
    {
        /// <summary>
        /// Shows the window's system menu at a screen point and runs the chosen command on that
        /// window.
        /// </summary>
        public static void ShowMenu(Window targetWindow, Point menuLocation)
        {
            // Test to see if targetWindow is valid.
            if (targetWindow == null)
                throw new ArgumentNullException("TargetWindow is null.");

            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even one.
            // Too-large values fall back to the screen's top-left corner.
            int menuX;
            int menuY;
            try
            {
                // Try to convert the doubles into integers.
                menuX = Convert.ToInt32(menuLocation.X);
                menuY = Convert.ToInt32(menuLocation.Y);
            }
            catch (OverflowException)
            {
                // If there is an overflow because of a double being too large, 
                // then just default the x,y coordinates to 0.
                menuX = 0;
                menuY = 0;
            }
           

            // Define our constants for this method.
            uint WM_SYSCOMMAND = 0x112;
            // MF_BYCOMMAND is zero, so only TPM_RETURNCMD takes effect. It makes the call return
            // the chosen command ID instead of sending it.
            uint MF_BYCOMMAND = 0x00000000;
            uint TPM_RETURNCMD = 0x100;

            // Get the window handle to the WPF window we passed in. (Remember we need IntPtr.)
            IntPtr hWnd = new WindowInteropHelper(targetWindow).Handle;

            // Get the system menu of the window.
            IntPtr WindowMenu = NativeMethods.GetSystemMenu(hWnd, false);

            // Showing our SystemMenu an getting the command selected.
            // This method call blocks until the menu is closed.
            int cmd = NativeMethods.TrackPopupMenuEx(WindowMenu,
                                                    (TPM_RETURNCMD | MF_BYCOMMAND),
                                                    menuX,
                                                    menuY,
                                                    hWnd,
                                                    IntPtr.Zero);

            // A return value of 0 means no command was selected.
            if (cmd == 0)
                return;

            // Posted rather than sent, so the window handles the command after this method
            // returns, as if chosen from its own system menu.
            NativeMethods.PostMessage(hWnd, WM_SYSCOMMAND, new IntPtr(cmd), IntPtr.Zero);
        }
    }
}
