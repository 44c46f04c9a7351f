// Stand-in for the host's colour dialog (Autodesk.AutoCAD.Windows.ColorDialog): without a window to show, the colour
// is asked on the active document's command line as a colour index (1-255); cancelling keeps the colour.
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.Windows
{
    public class ColorDialog
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        public bool IncludeByBlockByLayer { get; set; } = true;

        public bool? ShowModal()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return false;
            var options = new PromptIntegerOptions("\nColor index") { LowerLimit = IncludeByBlockByLayer ? 0 : 1, UpperLimit = IncludeByBlockByLayer ? 256 : 255 };
            PromptIntegerResult result = doc.Editor.GetInteger(options);
            if (result.Status != PromptStatus.OK)
                return false;
            Color = Color.FromColorIndex(ColorMethod.ByAci, (short)result.Value);
            return true;
        }

        public System.Windows.Forms.DialogResult ShowDialog()
        {
            return ShowModal() == true ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
        }
    }
}
