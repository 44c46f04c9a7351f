/*
 * Fixture that builds a linked P&ID project for the common UI tests. It creates the plant and
 * closes it, reopens it as the current project, and adds classes and relationship types, accepting
 * the schema before any rows go in. It then adds four rows, relates three of them to the line,
 * writes a text drawing with four entities, enlists it, and adds one link row for each row and
 * handle pair. Dispose closes the drawing, then the project, then deletes the folder.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIdProjectParts;
using Autodesk.ProcessPower.ProjectManager;

namespace PnPCommonUIMgd.Tests
{
    /// <summary>
    /// A plant project with a P&amp;ID part made through 054's part factory from a template, opened as the current project,
    /// its classes (EngineeringItems: Equipment/Pump, InlineAssets/Valve; PipeLines) and the line relationships, a line
    /// with an inline valve, a pump at its start and a valve at its end, and a drawing D1.dwg holding them, linked.
    /// </summary>
    internal sealed class PnIdPlant : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "pnpcommonui-" + Guid.NewGuid().ToString("N"));
        public PlantProject Plant;
        public Project Part;
        public DataLinksManager Links;
        /// <summary>
        /// These are the row ids returned by Row, which tests use to look up the linked data.
        /// </summary>
        public int Line, InlineValve, StartPump, EndValve;
        public Document Drawing;

        public PnIdPlant()
        {
            new PnIdProjectPartsApplication().Initialize();
            string projectFolder = Path.Combine(Folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant", "P&ID plant");
            // The P&ID part is added by a helper from the P&ID project tests, with the template
            // kept in its own folder.
            global::PnIdProject.Tests.PnIdTemplate.AddPart(plant, projectFolder, Path.Combine(Folder, "Template"));
            plant.Close();

            Plant = PlantApplication.OpenProject(Path.Combine(projectFolder, PlantProject.ProjectFileName));
            Part = PlantApplication.ProjectPart("PnId");
            Links = Part.DataLinksManager;
            PnPDatabase db = Links.GetPnPDatabase();
            // EngineeringItems is abstract and holds the Tag column, which Equipment, Pump,
            // InlineAssets and Valve inherit.
            PnPTable items = Table(db, db.Tables[PnPDatabase.PnPBase], "EngineeringItems", true, "Tag");
            PnPTable equipment = Table(db, items, "Equipment", true);
            Table(db, equipment, "Pump", false).SetTableAttribute(PnPDatabase.DisplayNameAttribute, "Centrifugal Pump", "string");
            Table(db, Table(db, items, "InlineAssets", true), "Valve", false);
            // Each relationship type relates many lines to many engineering items, through the
            // roles Line and Asset.
            foreach (string relationship in new[] { "LineInlineAsset", "LineStartAsset", "LineEndAsset" })
            {
                PnPRelationshipType type = new PnPRelationshipType(relationship);
                type.RoleTypes.Add(new PnPRoleType("Line", "PipeLines", RoleCardinality.Many));
                type.RoleTypes.Add(new PnPRoleType("Asset", "EngineeringItems", RoleCardinality.Many));
                db.RelationshipTypes.Add(type);
            }
            // The schema is accepted before rows are added, so the new tables and relationship
            // types can be used.
            db.AcceptSchemaChanges();
            Line = Row(db, "PipeLines", "Service", "Water");
            InlineValve = Row(db, "Valve", "Tag", "V-1");
            StartPump = Row(db, "Pump", "Tag", "P-1");
            EndValve = Row(db, "Valve", "Tag", "V-2");
            Relate(db, "LineInlineAsset", Line, InlineValve);
            Relate(db, "LineStartAsset", Line, StartPump);
            Relate(db, "LineEndAsset", Line, EndValve);
            db.AcceptChanges();

            string dwg = Path.Combine(projectFolder, "PnId", "Drawings", "D1.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(dwg));
            File.WriteAllLines(dwg, new[]
            {
                "Line handle=2A start=0,0,0 end=20,0,0",
                "Circle handle=2B center=5,0,0 radius=1",
                "Circle handle=2C center=0,0,0 radius=2",
                "Circle handle=2D center=20,0,0 radius=1",
            });
            Drawing = Application.DocumentManager.Open(dwg);
            Links.EnlistDrawing(Drawing.Database);
            // The drawing id exists only after enlisting, and each link row needs it.
            int dwgId = Links.GetDrawingId(Drawing.Database);
            foreach (var link in new[] { (Line, "2A"), (InlineValve, "2B"), (StartPump, "2C"), (EndValve, "2D") })
            {
                PnPRow row = db.Tables[DataLinksManager.LinksTable].NewRow();
                row[DataLinksManager.DrawingIdColumn] = dwgId;
                row[DataLinksManager.RowIdColumn] = link.Item1;
                row[DataLinksManager.HandleColumn] = link.Item2;
                db.Tables[DataLinksManager.LinksTable].Rows.Add(row);
            }
            db.AcceptChanges();
        }

        public ObjectId Entity(string handle)
        {
            // The handle is read as hex, so "2A" is 42. The bool result is ignored, so an unknown
            // handle returns the id the failed lookup leaves instead of throwing.
            Drawing.Database.TryGetObjectId(new Handle(Convert.ToInt64(handle, 16)), out ObjectId id);
            return id;
        }

        /// <summary>
        /// The columns are strings of the default length. The table is added but its schema is not
        /// accepted here.
        /// </summary>
        private static PnPTable Table(PnPDatabase db, PnPTable baseTable, string name, bool isAbstract, params string[] columns)
        {
            PnPTable table = new PnPTable(name, baseTable, isAbstract);
            foreach (string column in columns)
                table.Columns.Add(new PnPColumn(column, typeof(string), PnPDatabase.DefaultStringValueLength));
            db.Tables.Add(table);
            return table;
        }

        private static int Row(PnPDatabase db, string table, string column, string value)
        {
            PnPRow row = db.Tables[table].NewRow();
            row[column] = value;
            db.Tables[table].Rows.Add(row);
            // The row id is read after the row is added, and the caller accepts the changes later.
            return row.RowId;
        }

        private static void Relate(PnPDatabase db, string type, int line, int asset)
        {
            PnPRelationship relationship = new PnPRelationship(db.RelationshipTypes[type]);
            relationship["Line"] = line;
            relationship["Asset"] = asset;
            db.RelationshipTypes[type].Relationships.Add(relationship);
        }

        public void Dispose()
        {
            Drawing.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            // An IOException during the delete is ignored, so leftover files do not fail the run.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
