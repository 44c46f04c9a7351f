// Stand-in for the host's internal drawing-modified flag and prompt utilities (Autodesk.AutoCAD.Internal.Utils
// GetDbmodFromDocument, SetDbmod, PostCommandPrompt): DBMOD is 1 while the drawing has unsaved changes, 0 when not.
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Internal
{
    public static partial class Utils
    {
        public static int GetDbmodFromDocument(Document doc) => doc != null && doc.Database.IsModified ? 1 : 0;

        /// <summary>Sets the drawing's DBMOD bits: any bit set marks it modified, 0 marks it saved.</summary>
        public static void SetDbmod(int value, Database db) => db.IsModified = value != 0;

        /// <summary>Shows the command prompt again on the active document's command line.</summary>
        public static void PostCommandPrompt() => Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("\nCommand: ");
    }
}
