/*
 * Builds on disk a P&ID template part the way a user's template folder stands, for PnIdPartTests
 * and SpecNotifyTests. Make writes ProcessPower.xml, an empty projSymbolStyle.dwg and a SQLite
 * ProcessPower.dcf. It first creates the tables from PnPBase and commits the schema, then adds the
 * rows and commits them, disposes the database, and opens the files as a PnIdProject. AddPart
 * makes that template, creates the part through the factory registered under "PnId" in the
 * project's "PnId" folder, and closes the template once the part exists. Table and AddColor are
 * small helpers for the schema and the colour rows.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;

namespace PnIdProject.Tests
{
    /// <summary>
    /// A P&amp;ID template part made in a folder as a user's template stands: its settings file
    /// naming its symbol and style drawing, the drawing, and its cache database with the painter
    /// style tables, one style ("Color by Service", current) with two colour settings, and the
    /// Service picklist.
    /// </summary>
    internal static class PnIdTemplate
    {
        /// <summary>
        /// Returns the template open with its ProjectDirectory set to folder; throws
        /// InvalidOperationException if Open fails on the files just written.
        /// </summary>
        public static Autodesk.ProcessPower.ProjectManager.PnIdProject Make(string folder)
        {
            Directory.CreateDirectory(folder);
            string xml = Path.Combine(folder, "ProcessPower.xml");
            // File paths are relative to the template folder; the "&amp;" in the description is
            // how XML writes "&".
            File.WriteAllText(xml,
                "<Project Name=\"Template\" Description=\"P&amp;ID template\">" +
                "<ProjectFiles><SymbolAndStyleCacheFile fileName=\"projSymbolStyle.dwg\" relativeFileName=\"projSymbolStyle.dwg\" uncFileName=\"\" /></ProjectFiles>" +
                "<ProjectDirectories><ToolPaletteDirectory fileName=\"Tool Palette\" relativeFileName=\"Tool Palette\" uncFileName=\"\" /></ProjectDirectories>" +
                "</Project>");
            // An empty file is enough here; the part created from the template is expected to end
            // up with a file of this name (see PnIdPartTests).
            File.WriteAllText(Path.Combine(folder, "projSymbolStyle.dwg"), string.Empty);
            string dcf = Path.Combine(folder, "ProcessPower.dcf");
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", dcf);
            // The database is disposed at the end of this block, before template.Open reads the
            // same .dcf file.
            using (PnPDatabase db = PnPDatabase.Create(link))
            {
                PnPTable baseTable = db.Tables[PnPDatabase.PnPBase];
                // Column names are kept as they stand, since the part reads its styles by these
                // names.
                PnPTable styles = Table(db, baseTable, "PnPPainterStyles", "StyleName", "ColorBy", "StyleDecription", "PropertyTableName");
                PnPTable colors = Table(db, baseTable, "PnPPainterColorSettings", "StyleName", "PropValue", "ColorValue");
                colors.Columns.Add(new PnPColumn("TransparencyValue", typeof(double), 0));
                PnPTable global = Table(db, baseTable, "PnPGlobalPainterStyle", "CurrentStyle");
                PnPTable lists = Table(db, baseTable, "PnPPickLists", "PickListName", "DisplayName", "Type");
                PnPTable values = Table(db, baseTable, "PnPPicklistValues", "PicklistValue", "Description");
                // PicklistId holds the RowId of the picklist row each value belongs to.
                values.Columns.Add(new PnPColumn("PicklistId", typeof(int), 0));
                PnPTable pipeLines = Table(db, baseTable, "PipeLines", "Service", "Size");
                // Ties PipeLines.Service to the Service picklist, which is what lets colour
                // settings follow that picklist's values.
                pipeLines.SetColumnAttribute("Service", "PickListName", "Service");
                Table(db, baseTable, "Nozzles", "Tag");
                Table(db, baseTable, "PnPProjectVariables", "Name", "Value");
                // The schema must be accepted before rows are added to the new tables.
                db.AcceptSchemaChanges();

                PnPRow style = styles.NewRow();
                style["StyleName"] = "Color by Service";
                style["ColorBy"] = "Service";
                style["StyleDecription"] = "Lines by service";
                style["PropertyTableName"] = "PipeLines";
                styles.Rows.Add(style);
                // Water ACI 5 and Steam ACI 1 are the starting colours the tests check against.
                AddColor(colors, "Color by Service", "Water", Color.FromColorIndex(ColorMethod.ByAci, 5));
                AddColor(colors, "Color by Service", "Steam", Color.FromColorIndex(ColorMethod.ByAci, 1));
                PnPRow current = global.NewRow();
                current["CurrentStyle"] = "Color by Service";
                global.Rows.Add(current);
                PnPRow list = lists.NewRow();
                list["PickListName"] = "Service";
                list["DisplayName"] = "Service";
                list["Type"] = "Regular";
                lists.Rows.Add(list);
                // Air is in the picklist but gets no colour setting, unlike Water and Steam.
                foreach (string v in new[] { "Water", "Steam", "Air" })
                {
                    PnPRow value = values.NewRow();
                    value["PicklistValue"] = v;
                    value["PicklistId"] = list.RowId;
                    values.Rows.Add(value);
                }
                // A single commit for every row added above.
                db.AcceptChanges();
            }
            Autodesk.ProcessPower.ProjectManager.PnIdProject template = new Autodesk.ProcessPower.ProjectManager.PnIdProject();
            if (!template.Open(xml, dcf))
            {
                throw new InvalidOperationException("The template did not open.");
            }
            template.ProjectDirectory = folder;
            return template;
        }

        /// <summary>
        /// Creates a table derived from baseTable with one string column per name at the default
        /// length, and adds it to the database. The caller still has to accept the schema, and can
        /// add more typed columns to the returned table first.
        /// </summary>
        private static PnPTable Table(PnPDatabase db, PnPTable baseTable, string name, params string[] columns)
        {
            PnPTable table = new PnPTable(name, baseTable, false);
            foreach (string column in columns)
            {
                table.Columns.Add(new PnPColumn(column, typeof(string), PnPDatabase.DefaultStringValueLength));
            }
            db.Tables.Add(table);
            return table;
        }

        /// <summary>
        /// The colour is stored as text through PnIdProject.GetColorString, with no transparency
        /// (0.0).
        /// </summary>
        private static void AddColor(PnPTable colors, string style, string value, Color color)
        {
            PnPRow row = colors.NewRow();
            row["StyleName"] = style;
            row["PropValue"] = value;
            row["ColorValue"] = Autodesk.ProcessPower.ProjectManager.PnIdProject.GetColorString(color);
            row["TransparencyValue"] = 0.0;
            colors.Rows.Add(row);
        }

        /// <summary>
        /// Adds a P&amp;ID part to the plant project in projectFolder through 054's part factory, from a template made in
        /// templateFolder, in the part's folder "PnId".
        /// </summary>
        public static Project AddPart(PlantProject plant, string projectFolder, string templateFolder, string name = "Plant P&ID")
        {
            // The template is made in its own folder; the part is created from it in
            // projectFolder\PnId, with drawings in PnId\Drawings.
            Autodesk.ProcessPower.ProjectManager.PnIdProject template = Make(templateFolder);
            Directory.CreateDirectory(Path.Combine(projectFolder, "PnId"));
            Project part = plant.CreateProjectPart("PnId", Autodesk.ProcessPower.PlantInstance.PnPProjectPartFactoryRegistry.GetFactory("PnId"), new CreateProjectSettings
            {
                Name = name,
                Description = "P&ID part",
                ProjectFolder = Path.Combine(projectFolder, "PnId"),
                DrawingFolder = Path.Combine(projectFolder, "PnId", "Drawings"),
                Template = template,
                Owner = plant
            });
            // The template is closed as soon as the part has been created from it.
            template.Close();
            return part;
        }
    }
}
