using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.P3dProjectParts
{
    /// <summary>The isometric part of a plant project: the iso drawings, one folder per iso style.</summary>
    public class IsoProject : Project
    {
        /// <summary>The style's drawings of the line (their file names start with the line number).</summary>
        public List<PnPProjectDrawing> SelectDrawingsByLinenumberType(string isoStyle, string lineNumber)
        {
            return GetPnPDrawingFiles().Where(d =>
                    Path.GetFileName(d.RelativeFileName ?? string.Empty).StartsWith(lineNumber ?? string.Empty, StringComparison.OrdinalIgnoreCase) &&
                    (d.RelativeFileName ?? string.Empty).Split('\\', '/').Contains(isoStyle, StringComparer.OrdinalIgnoreCase))
                .ToList();
        }
    }
}
