// Stand-in for the host's data extraction driver (Autodesk.AutoCAD.DataExtractionWizard.ExtractionManager): loads
// and saves settings files, reads the drawings into the object, property and report tables, and finishes by
// writing the report to its output file (comma separated for .csv, tab separated otherwise) and, from the wizard,
// inserting it as a table.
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
        /// Writes the report to the output file when one is set, and (not from the command line) inserts it as a table
        /// at a point the user gives when IsInsertTable is set.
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
            if (!fromCommandLine && WizardData.OutputPanelData.IsInsertTable && editor != null)
            {
                PromptPointResult point = editor.GetPoint(LocalResources.GetString("Prompt.InsertionPoint"));
                if (point.Status == PromptStatus.OK)
                    InsertTable(report, point.Value);
            }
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

        private static void InsertTable(DataTable report, Geometry.Point3d position)
        {
            Database database = CurDb();
            using (Transaction tr = database.TransactionManager.StartTransaction())
            {
                var table = new Table { Position = position };
                table.SetSize(report.Rows.Count + 1, report.Columns.Count);
                for (int col = 0; col < report.Columns.Count; col++)
                    table.Cells[0, col].TextString = report.Columns[col].ColumnName;
                for (int row = 0; row < report.Rows.Count; row++)
                    for (int col = 0; col < report.Columns.Count; col++)
                        table.Cells[row + 1, col].TextString = DrawingScanner.Format(report.Rows[row][col]);
                var space = (BlockTableRecord)tr.GetObject(database.CurrentSpaceId, OpenMode.ForWrite);
                space.AppendEntity(table);
                tr.AddNewlyCreatedDBObject(table, true);
                tr.Commit();
            }
        }
    }
}
