using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.P3dProjectParts
{
    /// <summary>Which part of the plant project a document's drawing belongs to, for the ortho commands.</summary>
    public static class OrthoDocUtils
    {
        /// <summary>Whether the document is a drawing of the ortho part; its file name (without folder) in dwgName.</summary>
        public static bool IsValidOrthoDrawing(string documentName, Project orthoPart, ref string dwgName)
        {
            return IsDrawingOf(documentName, orthoPart, ref dwgName);
        }

        /// <summary>Whether the document is a drawing of the plant project's piping (3D) part; its file name in dwgName.</summary>
        public static bool IsValid3dDrawing(string documentName, Project orthoPart, ref string dwgName)
        {
            Project piping = orthoPart == null || orthoPart.OwnerPlantProject == null ? null : orthoPart.OwnerPlantProject.ProjectParts["Piping"];
            return IsDrawingOf(documentName, piping, ref dwgName);
        }

        private static bool IsDrawingOf(string documentName, Project part, ref string dwgName)
        {
            if (part == null || string.IsNullOrEmpty(documentName))
                return false;
            string fullName = Path.GetFullPath(documentName);
            PnPProjectDrawing drawing = part.GetPnPDrawingFiles().FirstOrDefault(d => !string.IsNullOrEmpty(d.AbsoluteFileName)
                && string.Equals(Path.GetFullPath(d.AbsoluteFileName), fullName, StringComparison.OrdinalIgnoreCase));
            if (drawing == null)
                return false;
            dwgName = Path.GetFileName(fullName);
            return true;
        }
    }
}
