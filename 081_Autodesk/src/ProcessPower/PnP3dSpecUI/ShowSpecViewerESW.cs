/*
 * Keeps one docked spec viewer palette for the whole session, held in static fields. The palette
 * set and its viewer are built on the first ShowSpecViewer call, and every later call reuses them.
 * Later calls clear the viewer, load the requested spec and make sure the palette is showing and
 * unrolled. The palette's state-change handler ties the viewer's lifetime to visibility: hiding
 * clears the viewer and saves its settings, and showing loads a spec if none is open and then
 * refreshes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    public class ShowSpecViewerESW
    {
        /// <summary>
        /// Null until the first ShowSpecViewer call. HideSpecViewer and IsSpecViewerVisible treat
        /// null as not shown.
        /// </summary>
        private static PaletteSet ps;
        private static SpecViewerESW s_specViewer;
        public static bool IsBusy;

        private static void PaletteSetDockStatusChanged(object sender, System.EventArgs args)
        {
            // Other event-argument types carry no show or hide state, so they are ignored.
            if (args is not PaletteSetStateEventArgs pssea)
            {
                return;
            }

            if (pssea.NewState == StateEventIndex.Hide)
            {
                s_specViewer.ClearESW();
                s_specViewer.SaveSettings();
            }
            else
            {
                if (pssea.NewState == StateEventIndex.Show)
                {
                    // open specviewer when palette set show
                    if (s_specViewer.CurrentSpecificiation == null)
                    {
                        // A null spec name is passed here. The viewer decides which spec to open
                        // in that case.
                        s_specViewer.OpenNewSpecFileAndRefresh(null);
                    }
                    s_specViewer.Refresh();
                }
            }
        }

        public static void HideSpecViewer()
        {
            if (ps != null && ps.Visible == true)
            {
                ps.Visible = false;
            }
        }
        public static bool IsSpecViewerVisible()
        {
            if (ps != null && ps.Visible == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static void ShowSpecViewer(string specName=null)
        {
			// The palette set and the viewer are created together, so s_specViewer is non-null
			// whenever ps is non-null.
			if (ps == null)
			{
                ps = new PaletteSet("", new Guid("D3BFE2B1-D685-4E4B-978C-C9965E267F20"));
                ps.Name = LocalResources.IDS_SPECVIEWERESW_NAME;
                // Subscribed before the first Visible = true, so show and hide transitions from
                // then on reach the handler.
                ps.StateChanged += PaletteSetDockStatusChanged;
                ps.Style = PaletteSetStyles.ShowPropertiesMenu |
								PaletteSetStyles.ShowAutoHideButton |
								PaletteSetStyles.ShowCloseButton |
                                PaletteSetStyles.UsePaletteNameAsTitleForSingle;
                ps.DockEnabled = DockSides.Left | DockSides.Right;

                s_specViewer = new SpecViewerESW(ps,specName);
                ps.Add(LocalResources.IDS_SPECVIEWERESW_P_NAME, s_specViewer);

                ps.MinimumSize = new Size(400, 700);

                s_specViewer.updateColorTheme();

                ps.Visible = true;
				if (ps.RolledUp)
				{
					ps.RolledUp = false;
				}
				// A size is set only when the palette floats, scaled per axis by monitor DPI. For
				// example, a 1.5 scale gives 900 by 900 pixels. A docked palette keeps the size
				// its dock gives it.
				if (ps.Dock == DockSides.None)
				{
                    double dpiXScale = HiPPI.HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
                    double dpiYScale = HiPPI.HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
                    ps.Size = new Size(Convert.ToInt32(600*dpiXScale), Convert.ToInt32(600*dpiYScale));
                }
            }
            else
            {
                // Clearing first keeps content from the previous spec from staying on screen while
                // the new one loads.
                s_specViewer.ClearESW();
                s_specViewer.OpenNewSpecFileAndRefresh(specName);

                // show the palette when it's not visible when user launches the command
                if (!ps.Visible)
                {
                    ps.Visible = true;
                }
                if (ps.RolledUp)
                {
                    ps.RolledUp = false;
                }
            }
        }
    }
}
