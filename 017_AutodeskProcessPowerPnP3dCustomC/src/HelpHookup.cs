/*
 * Opens the help page for a context id: RegUtils supplies the URL, and Windows Forms Help shows it
 * without a parent control.
 */
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    internal static class HelpHookup
    {
        public const string P3D_TOPIC_ID_SPEC_CATALOG_EDITLONGDESCRIPTIONSTYLESDIALOG =
                "EditLongDescriptionStylesDialog";

        public static void InvokeHelpTopic(string contextId)
        {
            string strHelpURL = RegUtils.GetWBHUrl(contextId);
            System.Windows.Forms.Help.ShowHelp(null, strHelpURL);
        }
    }
}
