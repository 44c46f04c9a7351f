/*
 * Keeps one line list palette set for the session: the first ShowESW makes it with its
 * LineListESW, and later calls only show it again.
 */
using System;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.PnP3dInteropUI.Properties;

namespace Autodesk.ProcessPower.PnP3dInteropUI
{
    /// <summary>The line list palette: one palette set with its LineListESW for the session, shown by PLANTPIDLINELIST.</summary>
    public static class ShowLineListESW
    {
        private static PaletteSet s_ps;
        private static LineListESW s_lineList;

        /// <summary>
        /// Null until ShowESW has run once.
        /// </summary>
        public static LineListESW LineList
        {
            get { return s_lineList; }
        }

        public static void ShowESW()
        {
            if (s_ps == null)
            {
                // The same fixed guid is passed every time the set is made.
                s_ps = new PaletteSet(Resources.IDS_LINELISTESW_NAME, new Guid("6B0C7D9E-2F1A-4C55-9E53-7A1D2B8C4E10"));
                s_lineList = new LineListESW(s_ps);
                s_ps.Add(Resources.IDS_LINELISTESW_NAME, s_lineList);
            }
            s_ps.Visible = true;
        }
    }
}
