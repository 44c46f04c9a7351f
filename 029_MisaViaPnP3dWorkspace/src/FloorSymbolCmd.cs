/*
 * Ribbon command that, once the active document and its editor exist and IsoCommand's shared ISO
 * checks pass, sends two cancel characters and then PLANTISOADDINFO with the _F option to the
 * command line.
 */
using acAppSerVices = Autodesk.AutoCAD.ApplicationServices;
using AcEd = Autodesk.AutoCAD.EditorInput;

namespace MisaVia.PnP3dWorkspace
{
    public class FloorSymbolCmd : IsoCommand
    {
        public override void Execute(object parameter)
        {
            acAppSerVices.Document doc = acAppSerVices.Core.Application.DocumentManager.MdiActiveDocument;

            if (null == doc)
                return;

            AcEd.Editor editor = doc.Editor;

            if (editor == null)
                return;

            if (!CanIsoInfoCmdsBeExectued(editor))
                return;

            doc.SendStringToExecute("\u0003\u0003_.PLANTISOADDINFO _F\n", true, false, false);
        }
    }
}
