using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.ProcessPower.PnPCommonUiUtils
{
    public partial class CommonUIUtils
    {
        /// <summary>The objects selected in the active drawing before the command (pickfirst); null when there are none.</summary>
        public static ObjectIdCollection GetCurrentSelection()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            PromptSelectionResult res = doc == null ? null : doc.Editor.SelectImplied();
            if (res == null || res.Status != PromptStatus.OK || res.Value == null)
                return null;
            return new ObjectIdCollection(res.Value.GetObjectIds());
        }
    }
}
