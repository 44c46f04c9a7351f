/*
 * Shows validation results in a dockable palette and clears highlighting when Escape is pressed.
 * ValidationReport creates the palette once, keeps it and its report control in static fields, and
 * refreshes the project name and tree on every call. The palette's Load event installs a message
 * hook on the current thread, and its destroy event removes it. The hook watches key-down messages
 * for Escape aimed at a child of the active drawing window and then clears the report's highlight.
 * It always passes the message on to the next hook.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.Validation;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    internal class ShowReport
    {
        #region -- P I N V O K E --
        [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
        static extern int GetCurrentThreadId();

        [DllImport("User32.dll", EntryPoint = "UnhookWindowsHookEx")]
        internal static extern void UnhookWindowsHookEx(IntPtr handle);

        [DllImport("User32.dll", EntryPoint = "SetWindowsHookEx")]
        internal static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hinstance, int threadID);

        [DllImport("User32.dll", EntryPoint = "CallNextHookEx")]
        internal static extern IntPtr CallNextHookEx(IntPtr handle, int code, IntPtr wparam, IntPtr lparam);

        [DllImport("User32.dll", EntryPoint = "GetParent")]
        internal static extern IntPtr GetParent(IntPtr hWnd);
        #endregion

        internal delegate IntPtr HookProc(int code, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// Windows hook ids. Only GetMessage is used, to watch messages as the thread retrieves
        /// them.
        /// </summary>
        private enum HookType : int
        {
            MsgFilter = -1,
            JournalRecord = 0,
            JournalPlayback = 1,
            Keyboard = 2,
            GetMessage = 3,
            CallWndProc = 4,
            CBT = 5,
            SysMsgFilter = 6,
            Mouse = 7,
            Hardware = 8,
            Debug = 9,
            Shell = 10,
            ForegroundIdle = 11,

            CallWndProcRet = 12,
            KeyboardLL = 13,
            MouseLL = 14
        }

        /// <summary>
        /// Holds the delegate given to native code, so it stays referenced for as long as the hook
        /// is installed.
        /// </summary>
        static HookProc MsgHookProc = null;
        /// <summary>
        /// Compared against the message's wParam, the key code for key-down messages.
        /// </summary>
        static readonly int ESCCHARCODE = 0x1B;
        private static readonly short WM_KEYDOWN = 0x100;
        /// <summary>
        /// Byte offsets into the message structure that lParam points to: window handle, then
        /// message id, then wParam. They follow the pointer width: 4 and 8 with 4-byte pointers,
        /// 8 and 16 with 8-byte pointers.
        /// </summary>
        private static readonly int WINDOWHANDLEOFFSET = 0;
        private static readonly int MESSAGEOFFSET = IntPtr.Size;
        private static readonly int CHARCODEOFFSET = IntPtr.Size * 2;
        /// <summary>
        /// Zero means no hook is installed. SetHook and UnHook both test this value, which makes
        /// each of them safe to call twice.
        /// </summary>
        private static nint NextHookPtr;

        /// <summary>
        /// Created on the first ValidationReport call and reused after that. The report control is
        /// built only on that first call.
        /// </summary>
        public static PaletteSet ps;

        //This class is to recevie interations from escape key to tripseline highlighter
        public static ReportSummaryESW oReportSummaryESW;

        /// <summary>
        /// Refresh the TreeView based on instance field
        /// </summary>
        public static void RefreshTreeView()
        {
            if (oReportSummaryESW != null)
                oReportSummaryESW.RefreshTreeView();
        }

        /// <summary>
        /// The first call builds the palette, its events and its report control. Every call then
        /// updates the theme, project name and tree from the manager.
        /// </summary>
        public static void ValidationReport(AcPpValidationManager vmgr)
        {
            bool isNewPalette = (ps == null);
            if (isNewPalette)
            {
                ps = new PaletteSet(
                                LocalResources.IDS_VALIDATION_ESW_TITLE,                // Tool name
                                new Guid("{170643D8-F641-4833-A7B4-7AA442E69AB2}"));

                ps.Load += new PalettePersistEventHandler(ps_Load);
                ps.Save += new PalettePersistEventHandler(ps_Save);
                ps.PaletteSetDestroy += new PaletteSetDestroyEventHandler(ps_PaletteSetDestroy);

                ps.Style = PaletteSetStyles.UsePaletteNameAsTitleForSingle |
                           PaletteSetStyles.ShowCloseButton |
                           PaletteSetStyles.ShowAutoHideButton |
                           PaletteSetStyles.ShowPropertiesMenu;

                ps.MinimumSize = new Size(300, 420);

                oReportSummaryESW = new ReportSummaryESW(vmgr, ps);

                ps.Add(LocalResources.IDS_VALIDATION_ESW_TITLE, oReportSummaryESW);
                ps.Name = LocalResources.IDS_VALIDATION_ESW_TITLE;

                ps.DockEnabled = DockSides.Left | DockSides.Right;
            }

            //Refresh project part name
            PlantProject proj = PlantApplication.CurrentProject;
            // With no current project, an empty name is shown.
            string projName = ((proj == null) ? string.Empty : proj.Name);

            oReportSummaryESW.updateColorTheme();

            oReportSummaryESW.RefreshProjectName(projName);

            oReportSummaryESW.RefreshTreeView();

            //******** make summary reappear **********
            AcPpValidationErrorCollection errors = vmgr.Errors;
			// A new palette is shown only if there are errors. An existing one is shown when there
			// are errors but is never hidden here, so a later run with 0 errors leaves it as it
			// was.
			if (isNewPalette)
			{
				ps.Visible = (errors.Count > 0);
			}
			else if (errors.Count > 0)
            {
                ps.Visible = true;
            }

            //force the state change of the validation window.
            //normally setting the ps.visible = true would have open the validate window, but if the window is auto hiden, no click was get.
            //This alough ensure the validation window is open
            // see NDPROD-4041
            try
            { 
                // Setting this system variable also opens the window when it is auto-hidden, which
                // setting Visible alone does not do. A SystemException is ignored, so failing to
                // set it never stops the report.
                Application.SetSystemVariable("VALIDATESUMMARYSTATE", 1);
            }
            catch (SystemException)
            {
            }
        }

        /// <summary>
        /// Removes the hook when the palette is destroyed, so GetMsgProc no longer runs.
        /// </summary>
        private static void ps_PaletteSetDestroy(object sender, EventArgs e)
        {
            UnHook();
        }

        /// <summary>
        /// Installs the hook when the palette loads its saved state.
        /// </summary>
        private static void ps_Load(object sender, PalettePersistEventArgs e)
        {
            SetHook();
        }

        private static void ps_Save(object sender, PalettePersistEventArgs e)
        {
        }

        /// <summary>
        /// Installs a GetMessage hook for the calling thread only, with no module handle, so it
        /// must run on the thread that pumps AutoCAD's messages.
        /// </summary>
        public static void SetHook()
        {
            //prevent multiple instances
            if (NextHookPtr != IntPtr.Zero)
                return;

            MsgHookProc = new HookProc(GetMsgProc);
            // The delegate is stored in a static field before it is passed in, so that it stays
            // alive while native code holds it.
            NextHookPtr = SetWindowsHookEx((int)HookType.GetMessage, MsgHookProc, IntPtr.Zero, GetCurrentThreadId());
        }

        public static void UnHook()
        {
            if (NextHookPtr != IntPtr.Zero)
            {
                UnhookWindowsHookEx(NextHookPtr);
                NextHookPtr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reads the message id, wParam and window handle from the message structure at the offsets
        /// above. Only Escape key-downs aimed at a direct child of the active document's window
        /// clear the highlight.
        /// </summary>
        private static IntPtr GetMsgProc(int code, IntPtr wparam, IntPtr lparam)
        {
            //Marshal.ReadInt16 for the ASCII char got key down message

            if (Marshal.ReadInt16(lparam, MESSAGEOFFSET) == WM_KEYDOWN)
            {
                if (Marshal.ReadInt32(lparam, CHARCODEOFFSET) == ESCCHARCODE)
                {
                    Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    if (null != acDoc)
                    {
                        IntPtr acDocHwnd = acDoc.Window.Handle;
                        IntPtr hwnd = Marshal.ReadIntPtr(lparam, WINDOWHANDLEOFFSET);

                        //see #11437 the escape key not able to hightlight
                        if (acDocHwnd == GetParent(hwnd))
                        {
                            if (oReportSummaryESW != null)
                                oReportSummaryESW.Unhighlight();
                        }
                    }
                }
            }

            // Every message, Escape or not, is passed along the hook chain unchanged.
            return CallNextHookEx(NextHookPtr, code, wparam, lparam);
        }

    }
}
