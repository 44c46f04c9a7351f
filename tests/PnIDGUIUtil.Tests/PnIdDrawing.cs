using System;
using System.IO;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIdProjectParts;
using Autodesk.ProcessPower.ProjectManager;
using PnIdProject.Tests;
using PnIdPart = Autodesk.ProcessPower.ProjectManager.PnIdProject;

namespace PnIDGUIUtil.Tests
{
    /// <summary>
    /// A plant project with a P&amp;ID part made from the template (painter style "Color by Service": Water 5, Steam 1)
    /// and one drawing D1.dwg holding the given lines (the stand-in's drawing text), each linked to a PipeLines row
    /// with the Service given for its handle.
    /// </summary>
    internal static class PnIdDrawing
    {
        public static string Make(string folder, string drawingText, params (string Handle, string Service)[] lines)
        {
            new PnIdProjectPartsApplication().Initialize();
            string projectFolder = Path.Combine(folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant", "P&ID plant");
            PnIdTemplate.AddPart(plant, projectFolder, Path.Combine(folder, "Template"));
            plant.Close();

            Project part = PlantApplication.OpenProject(Path.Combine(projectFolder, PlantProject.ProjectFileName)).ProjectPart("PnId");
            string drawing = Path.Combine(projectFolder, "PnId", "Drawings", "D1.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(drawing));
            File.WriteAllText(drawing, drawingText);
            // The drawing names P&ID classes: their wrappers' assembly is loaded first, as the host loads object enablers.
            GC.KeepAlive(typeof(Autodesk.ProcessPower.PnIDObjects.LineSegment).Assembly);
            var db = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
            db.ReadDwgFile(drawing, FileShare.Read, true, null);
            DataLinksManager dlm = part.DataLinksManager;
            dlm.EnlistDrawing(db);
            int drawingId = dlm.GetDrawingId(db);
            File.WriteAllText(drawing, "# fingerprint " + dlm.GetDrawingGuid(drawingId) + "\n" + drawingText);

            PnPDatabase cache = part.CacheDatabase;
            foreach (var line in lines)
            {
                int row = AddRow(cache, "PipeLines", "Service", line.Service);
                AddRow(cache, "PnPDataLinks", "DwgId", drawingId, "RowId", row, "DwgHandle", line.Handle);
            }
            cache.AcceptChanges();
            part.Save();
            return drawing;
        }

        /// <summary>
        /// PipeLines of the open project get a Tag, the tag format "Line" ("{Service}") and, in the style drawing, the
        /// annotation style "Tag" (block TagAnnotation).
        /// </summary>
        public static void AddLineTagFormat()
        {
            var part = (PnIdPart)PlantApplication.ProjectPart("PnId");
            File.WriteAllText(part.SymbolAndStyleCacheFile,
                "DBDictionary handle=40 key=Autodesk_PNP\n" +
                "DBDictionary handle=41 owner=40 key=PNP_TAGFORMAT\n" +
                "AcPpTagFormat owner=41 key=Line class=PipeLines format=\"{Service}\"\n" +
                "DBDictionary handle=42 owner=40 key=PNP_ANNOTATIONSTYLES\n" +
                "BlockTableRecord handle=100 name=TagAnnotation\n" +
                "AcPpAnnotationStyle owner=42 key=Tag name=Tag class=PipeLines block=#100\n");
            part.CacheDatabase.Tables["PipeLines"].Columns.Add(new PnPColumn("Tag", typeof(string), 64));
            part.CacheDatabase.Tables["PipeLines"].SetTableAttribute("TagFormatName", "Line", "string");
            part.CacheDatabase.AcceptSchemaChanges();
        }

        public static int AddRow(PnPDatabase db, string table, params object[] values)
        {
            PnPRow row = db.Tables[table].NewRow();
            for (int i = 0; i < values.Length; i += 2)
                row[(string)values[i]] = values[i + 1];
            db.Tables[table].Rows.Add(row);
            return row.RowId;
        }
    }
}
