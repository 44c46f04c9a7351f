// The wizard's extraction driver: loads and saves settings files, reads the drawings (through the host's
// extraction engine) into the object, property and report tables, and finishes by writing the report to its output
// file (comma separated for .csv, tab separated otherwise) and, from the wizard, inserting it as a table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public class ExtractionManager
    {
        public ExtractionManager()
        {
            WizardData = new WizardData();
        }

        public WizardData WizardData { get; }
        public IDxExtractionSettings ExtractionSettings { get; set; } = new DxExtractionSettings();
        public FileStream Stream { get; private set; }

        public static Database CurDb() => HostApplicationServices.WorkingDatabase;

        /// <summary>The settings in a .dxe file, or null when the file cannot be read as one.</summary>
        public IDxExtractionSettings LoadDxFile(string fileName)
        {
            try
            {
                return DxExtractionSettings.Load(fileName);
            }
            catch (Exception e) when (e is IOException || e is System.Xml.XmlException || e is InvalidDataException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>Opens (or creates) the settings file for writing; another holder makes this throw IOException.</summary>
        public void OpenStream(string fileName)
        {
            CloseStream();
            Stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            ExtractionSettings.Filename = Path.GetFullPath(fileName);
        }

        public void CloseStream()
        {
            Stream?.Dispose();
            Stream = null;
        }

        /// <summary>The listed drawings that do not exist.</summary>
        public List<string> ValidateDxDrawingList() => WizardData.SourcePanelData.Drawings.Where(d => !File.Exists(d)).ToList();

        private List<ScannedObject> ScanDrawings()
        {
            var objects = new List<ScannedObject>();
            if (WizardData.SourcePanelData.UseCurrentDrawing)
                objects.AddRange(DrawingScanner.Scan(CurDb()));
            foreach (string drawing in WizardData.SourcePanelData.Drawings)
            {
                using (var database = new Database(false, true))
                {
                    database.ReadDwgFile(drawing, FileOpenMode.OpenForReadAndAllShare, true, null);
                    objects.AddRange(DrawingScanner.Scan(database));
                }
            }
            return objects;
        }

        /// <summary>One row per object type found; chosen types are checked (all when SelectAllType).</summary>
        public void PopulateTypeTable(bool fromSettings)
        {
            ObjectPanelData data = WizardData.ObjectPanelData;
            data.ObjectTable.Rows.Clear();
            foreach (var type in ScanDrawings().GroupBy(o => o.TypeKey).OrderBy(g => g.Key, StringComparer.OrdinalIgnoreCase))
            {
                ScannedObject first = type.First();
                string display = data.ObjectDisplayNamePair.TryGetValue(type.Key, out string name) ? name : first.TypeName;
                data.ObjectTable.Rows.Add(data.SelectAllType || data.SelectedTypes.Contains(type.Key), type.Key, first.TypeName, display,
                    LocalResources.GetString(first.IsBlock ? "Block" : "Nonblock"), true,
                    first.IsBlock && !type.Any(o => o.Properties.Keys.Any(k => DrawingScanner.CategoryOf(k) == DrawingScanner.AttributeCategory)));
            }
        }

        /// <summary>One row per property of the chosen types; chosen properties are checked.</summary>
        public void PopulatePropertyTable(bool fromSettings)
        {
            PropertyPanelData data = WizardData.PropertyPanelData;
            data.PropertyTable.Rows.Clear();
            List<string> types = WizardData.ObjectPanelData.SelectedTypes;
            var keys = ScanDrawings().Where(o => types.Contains(o.TypeKey)).SelectMany(o => o.Properties.Keys).Distinct()
                .OrderBy(k => DrawingScanner.CategoryOf(k), StringComparer.Ordinal).ThenBy(k => k, StringComparer.OrdinalIgnoreCase);
            foreach (string key in keys)
            {
                string property = DrawingScanner.PropertyName(key);
                string display = data.PropertyDisplayPair.TryGetValue(key, out string name) ? name : property;
                data.PropertyTable.Rows.Add(data.SelectedProperties.Contains(key), key, property, display, DrawingScanner.CategoryOf(key));
            }
        }

        /// <summary>The raw report: one row per object of a chosen type with its count (1), name and chosen properties.</summary>
        /// <summary>False when no object of a chosen type was found.</summary>
        public bool PopulateReportTable(bool fromSettings)
        {
            var raw = new DataTable("RawReport");
            raw.Columns.Add(TableLook.CountColumn, typeof(int)).Caption = "Count";
            raw.Columns.Add(TableLook.NameColumn, typeof(string)).Caption = "Name";
            List<string> properties = WizardData.PropertyPanelData.SelectedProperties;
            List<ScannedObject> objects = ScanDrawings().Where(o => WizardData.ObjectPanelData.SelectedTypes.Contains(o.TypeKey)).ToList();
            foreach (string key in properties)
            {
                bool numeric = objects.Any(o => o.Properties.ContainsKey(key)) && objects.Where(o => o.Properties.ContainsKey(key)).All(o => o.Properties[key] is double);
                raw.Columns.Add(key, numeric ? typeof(double) : typeof(string)).Caption =
                    WizardData.PropertyPanelData.PropertyDisplayPair.TryGetValue(key, out string display) ? display : DrawingScanner.PropertyName(key);
            }
            foreach (ScannedObject obj in objects)
            {
                DataRow row = raw.NewRow();
                row[TableLook.CountColumn] = 1;
                row[TableLook.NameColumn] = obj.TypeKey;
                foreach (string key in properties)
                    row[key] = obj.Properties.TryGetValue(key, out object value) ? (raw.Columns[key].DataType == typeof(double) ? value : DrawingScanner.Format(value)) : (object)DBNull.Value;
                raw.Rows.Add(row);
            }
            bool aggregate = WizardData.RefinePanelData.TableLook.InAggregateMode;
            var look = new TableLook(raw) { InAggregateMode = aggregate };
            look.UpdateDxReport(WizardData.ObjectPanelData.ObjectDisplayNamePair, WizardData.PropertyPanelData.PropertyDisplayPair);
            WizardData.RefinePanelData.TableLook = look;
            WizardData.RefinePanelData.AcDbTable = look.CreateAcDbTable();
            return objects.Count > 0;
        }

        /// <summary>
        /// Writes the report to the output file when one is set, and (from the wizard) inserts it as a table when
        /// IsInsertTable is set. Editing an extraction table inserts none: the command updates that table.
        /// </summary>
        public void Finish(bool fromCommandLine)
        {
            DataTable report = WizardData.RefinePanelData.TableLook.CreateAcDbTable();
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor;
            string outputFile = WizardData.OutputPanelData.IsOutputToFile ? WizardData.OutputPanelData.OutputFileName : ExtractionSettings.OutputSettings.FileName;
            if (!string.IsNullOrEmpty(outputFile))
            {
                WriteReport(report, outputFile);
                editor?.WriteMessage("\nExtracted " + report.Rows.Count + " row(s) to " + outputFile + "\n");
            }
            if (!fromCommandLine && !WizardData.IsEditMode && WizardData.OutputPanelData.IsInsertTable && editor != null)
                InsertTable(report);
        }

        private static void WriteReport(DataTable report, string fileName)
        {
            char separator = string.Equals(Path.GetExtension(fileName), ".csv", StringComparison.OrdinalIgnoreCase) ? ',' : '\t';
            var text = new StringBuilder();
            text.AppendLine(string.Join(separator.ToString(), report.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName, separator))));
            foreach (DataRow row in report.Rows)
                text.AppendLine(string.Join(separator.ToString(), row.ItemArray.Select(v => Quote(DrawingScanner.Format(v), separator))));
            File.WriteAllText(fileName, text.ToString());
        }

        private static string Quote(string value, char separator) =>
            value.IndexOf(separator) >= 0 || value.Contains("\"") ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;

        /// <summary>
        /// Builds the table in the settings' table style (title row with the Table Style page's title, header row,
        /// data rows; sizes from TableInfo and TableBuilder), lets the user place it, and links its cells to the
        /// settings file, which makes it an extraction table that Commands.EditDataExtraction can edit.
        /// </summary>
        private void InsertTable(DataTable report)
        {
            Database database = CurDb();
            ObjectId styleId = ExtractionSettings.OutputSettings.TableStyleId.IsNull ? database.Tablestyle : ExtractionSettings.OutputSettings.TableStyleId;
            TableInfo info;
            using (Transaction tr = database.TransactionManager.StartTransaction())
            {
                info = new TableInfo(styleId, report, WizardData.TStylePanelData.Title);
                tr.Commit();
            }
            int columns = report.Columns.Count;
            int first = (info.HasTitleRow ? 1 : 0) + (info.HasHeaderRow ? 1 : 0);
            var table = new Table();
            table.TableStyle = styleId;
            table.SetSize(first + report.Rows.Count, columns);
            if (info.HasTitleRow)
            {
                table.Cells[0, 0].TextString = info.Title;
                table.MergeCells(CellRange.Create(table, 0, 0, 0, columns - 1));
            }
            if (info.HasHeaderRow)
                for (int col = 0; col < columns; col++)
                    table.Cells[first - 1, col].TextString = report.Columns[col].ColumnName;
            for (int row = 0; row < report.Rows.Count; row++)
                for (int col = 0; col < columns; col++)
                    table.Cells[first + row, col].TextString = DrawingScanner.Format(report.Rows[row][col]);
            table.SetRowHeight(info.DataRowHeight);
            double[] widths = TableBuilder.ComputeColumnWidths(info);
            if (widths != null && widths.Length > 0)
                table.SetColumnWidth(widths.Max());   // one width for all columns: the widest, so every column fits

            var jig = new AcDxTableJig(table);
            if (jig.PlaceTable().Status != PromptStatus.OK)
                return;
            ObjectId tableId = jig.Append();
            using (Transaction tr = database.TransactionManager.StartTransaction())
            {
                var link = new DataLink { ConnectionString = ExtractionSettings.Filename };
                ObjectId linkId = database.DataLinkManager.AddDataLink(link);
                tr.AddNewlyCreatedDBObject(link, true);
                var placed = (Table)tr.GetObject(tableId, OpenMode.ForWrite);
                for (int row = 0; row < placed.Rows.Count; row++)
                    for (int col = 0; col < columns; col++)
                        placed.Cells[row, col].DataLink = linkId;
                tr.Commit();
            }
        }
    }
}
