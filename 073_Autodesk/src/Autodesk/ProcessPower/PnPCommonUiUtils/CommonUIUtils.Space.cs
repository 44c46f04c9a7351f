using System;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.PnPCommonUiUtils
{
    /// <summary>
    /// Switching a layout between its paper space and the model space of its viewport (the host's MSPACE/PSPACE).
    /// </summary>
    public partial class CommonUIUtils
    {
        /// <summary>Makes paper space current in a layout (viewport 1).</summary>
        public static Autodesk.AutoCAD.Runtime.ErrorStatus acedPspace()
        {
            Application.SetSystemVariable("CVPORT", (short)1);
            return Autodesk.AutoCAD.Runtime.ErrorStatus.OK;
        }

        /// <summary>Makes the layout's first viewport current (viewport 2); in the model tab nothing changes (NotApplicable).</summary>
        public static Autodesk.AutoCAD.Runtime.ErrorStatus acedMspace()
        {
            if (Convert.ToInt16(Application.GetSystemVariable("TILEMODE")) != 0)
                return Autodesk.AutoCAD.Runtime.ErrorStatus.NotApplicable;
            Application.SetSystemVariable("CVPORT", (short)2);
            return Autodesk.AutoCAD.Runtime.ErrorStatus.OK;
        }
    }
}
