using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class ISOUIUtils
    {
        /// <summary>
        /// Tells the drawing's user that the command can't work on what was picked (074's title block attribute setup:
        /// the picked object is no block reference), naming the object when one is given.
        /// </summary>
        public static void ShowAccessErrorMessage(Document doc, string commandName, string objectName)
        {
            if (doc == null)
                return;
            string what = string.IsNullOrEmpty(objectName) ? "the selected object" : objectName;
            doc.Editor.WriteMessage("\n" + commandName + ": " + what + " can't be used here.\n");
        }
    }
}
