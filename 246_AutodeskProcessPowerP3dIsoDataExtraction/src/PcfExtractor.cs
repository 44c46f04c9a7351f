using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dObjects;

namespace Autodesk.ProcessPower.P3dIsoDataExtraction
{
    /// <summary>
    /// Writes pipelines of a 3D piping drawing as PCF (the iso generator's input): each part of the line with its
    /// ports as end points (a third port as BRANCH1-POINT), its position as CENTRE-POINT for elbows and tees, its
    /// size as bore, an SKEY by part type and its script name as item code.
    /// </summary>
    public static class PcfExtractor
    {
        private static readonly Dictionary<string, string[]> s_types = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            // part type -> PCF component, SKEY, end type
            { "Pipe", new[] { "PIPE", null, "BW" } },
            { "Elbow", new[] { "ELBOW", "ELBW", "BW" } },
            { "Tee", new[] { "TEE", "TEBW", "BW" } },
            { "Flange", new[] { "FLANGE", "FLWN", "FL" } },
            { "Valve", new[] { "VALVE", "VBFL", "FL" } },
            { "Reducer", new[] { "REDUCER-CONCENTRIC", "RCBW", "BW" } },
        };

        /// <summary>The line numbers of the piping parts in the drawing, sorted.</summary>
        public static List<string> GetLineNumbers(Database db)
        {
            return GetParts(db).Select(p => p.LineNumberTag).Where(l => !string.IsNullOrEmpty(l)).Distinct().OrderBy(l => l, StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// Writes the parts of the line as a PCF file; false (nothing written) when the line has no part.
        /// Coordinates and bores are in the drawing's units: mm when metric, else inches.
        /// </summary>
        public static bool WritePipeline(Database db, string lineNumber, string pcfPath, bool metric)
        {
            List<Part> parts = GetParts(db).Where(p => string.Equals(p.LineNumberTag, lineNumber, StringComparison.OrdinalIgnoreCase)).ToList();
            if (parts.Count == 0)
                return false;
            string units = metric ? "MM" : "INCH";
            var pcf = new StringBuilder();
            pcf.AppendLine("ISOGEN-FILES ISOGEN.FLS");
            pcf.AppendLine("UNITS-BORE " + units);
            pcf.AppendLine("UNITS-CO-ORDS " + units);
            pcf.AppendLine("PIPELINE-REFERENCE " + lineNumber);
            foreach (Part part in parts)
            {
                string[] type;
                if (!s_types.TryGetValue(part.PartType ?? string.Empty, out type))
                    continue;
                List<Port> ports = part.GetPorts().ToList();
                if (ports.Count < 2)
                    continue;
                string bore = Bore(part.Size);
                pcf.AppendLine(type[0]);
                pcf.AppendLine("    END-POINT " + Format(ports[0].Position) + " " + bore + " " + type[2]);
                pcf.AppendLine("    END-POINT " + Format(ports[1].Position) + " " + bore + " " + type[2]);
                if (type[0] == "ELBOW" || type[0] == "TEE")
                    pcf.AppendLine("    CENTRE-POINT " + Format(part.Position));
                if (ports.Count > 2)
                    pcf.AppendLine("    BRANCH1-POINT " + Format(ports[2].Position) + " " + bore + " " + type[2]);
                if (type[1] != null)
                    pcf.AppendLine("    SKEY " + type[1]);
                if (!string.IsNullOrEmpty(part.ScriptName))
                    pcf.AppendLine("    ITEM-CODE " + part.ScriptName + bore);
            }
            File.WriteAllText(pcfPath, pcf.ToString());
            return true;
        }

        private static IEnumerable<Part> GetParts(Database db)
        {
            var parts = new List<Part>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
                foreach (ObjectId id in ms)
                {
                    if (tr.GetObject(id, OpenMode.ForRead) is Part part && !(part is Support))
                        parts.Add(part);
                }
                tr.Commit();
            }
            return parts;
        }

        /// <summary>The nominal size's number ("100mm" -> 100, "4\"" -> 4).</summary>
        private static string Bore(string size)
        {
            string digits = new string((size ?? string.Empty).TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
            return digits.Length > 0 ? digits : "0";
        }

        private static string Format(Point3d p) =>
            string.Format(CultureInfo.InvariantCulture, "{0:0.###} {1:0.###} {2:0.###}", p.X, p.Y, p.Z);
    }
}
