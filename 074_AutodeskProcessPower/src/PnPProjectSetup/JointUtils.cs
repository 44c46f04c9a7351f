/*
 * Joins the checked entries of a Windows Forms checked list box into one comma-separated string,
 * in the order the box lists its checked items.
 */
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnPObjects;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnPProjectStandard;
using PnP3dParts = Autodesk.ProcessPower.PartsLib;
using Autodesk.ProcessPower.InteropUtils;
using PnID.Utilities;
using ObjLib = Autodesk.ProcessPower.PnPObjects;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    //========================================================================
    //
    //   Static Class:  JointUtils
    //
    //========================================================================
    static internal class JointUtils
    {
        public static string GetCheckedEndConditionsString(CheckedListBox clistbox)
        {
            StringBuilder sb = new StringBuilder();
            foreach (object li in clistbox.CheckedItems)
            {
                // The separator goes in only before the second and later entries, so checked items
                // A and B give "A, B", and no checked items give an empty string.
                if (sb.Length > 0)
                    sb.Append(", ");

                // Each entry's text comes from its own ToString override, so the result shows
                // whatever that method returns for the stored objects.
                sb.Append(li.ToString());
            }

            return (sb.ToString());
        }
    }
}
