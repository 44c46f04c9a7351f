using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Migrates specs and catalogs of other programs into a new catalog: their files are converted to part tables
    /// (one CSV or tab-separated file per class, by the converter programs beside the editor: AutoPLANT .mdb files,
    /// CADWorx .spc files), then each table's rows become parts of the class its file names, through the migration
    /// map of the use case (class maps pair a class with a file, property pairs its properties with the columns).
    /// </summary>
    public static class SpecMigration
    {
        public const string APConverter = "Autodesk.ProcessPower.PnP3dAPtoCSVConverter.exe";
        public const string CWConverter = "Autodesk.ProcessPower.PnP3dCWtoCSVConverter.exe";

        /// <summary>The window the migration's dialogs belong to.</summary>
        public static Window ParentWindow { get; set; }

        /// <summary>Where the converters write their tables.</summary>
        public static string MigrationFolder
        {
            get { return Path.Combine(Path.GetTempPath(), "SpecMigration"); }
        }

        /// <summary>Converts the files the user picks with the use case's converter, then imports its tables.</summary>
        public static void MigrateContent(SpecMigration_ConversionDialog_UseCase useCase)
        {
            bool fromMdb = useCase == SpecMigration_ConversionDialog_UseCase.eImportFromMDB;
            Microsoft.Win32.OpenFileDialog open = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = true,
                Filter = fromMdb ? "AutoPLANT specs (*.mdb)|*.mdb" : "CADWorx specs (*.spc)|*.spc"
            };
            if (open.ShowDialog(ParentWindow) != true)
                return;
            List<string> arguments = new List<string>();
            if (fromMdb)
            {
                arguments.Add(string.Empty);
                arguments.AddRange(open.FileNames);
            }
            else
            {
                System.Windows.Forms.FolderBrowserDialog library = new System.Windows.Forms.FolderBrowserDialog();
                if (library.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                arguments.AddRange(open.FileNames);
                arguments.Add(library.SelectedPath);
                arguments.Add(Path.Combine(library.SelectedPath, "DataFile.tbl"));
            }
            if (!RunConverter(fromMdb ? APConverter : CWConverter, arguments))
                return;
            string catalog = AskCatalogFile();
            if (catalog != null)
                ReportImport(SpecMigrationTables.ImportFolder(MigrationFolder, catalog, SpecMigrationTables.LoadMap(useCase)), catalog);
        }

        /// <summary>Imports the tables of a folder of CSV files the user picks into a new catalog.</summary>
        public static void MigrateContentFromCSV()
        {
            System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();
            if (folder.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            string catalog = AskCatalogFile();
            if (catalog != null)
                ReportImport(SpecMigrationTables.ImportFolder(folder.SelectedPath, catalog, SpecMigrationTables.LoadMap(SpecMigration_ConversionDialog_UseCase.eImportFromCSV)), catalog);
        }

        /// <summary>Opens the use case's map for editing (written first, empty, when there is none).</summary>
        public static void EditMigrationMapping(SpecMigration_ConversionDialog_UseCase useCase)
        {
            string file = SpecMigrationTables.MapFileName(useCase);
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                new PnPMap { Name = useCase.ToString() }.ToXmlFile(file);
            }
            Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
        }

        private static bool RunConverter(string converter, List<string> arguments)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, converter);
            if (!File.Exists(exe))
            {
                MessageBox.Show(exe, Properties.Resources.IDS_EXPORT_ERROR);
                return false;
            }
            string args = string.Join(" ", arguments.Select(a => "\"" + a + "\""));
            using (Process process = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false }))
            {
                process.WaitForExit();
                return process.ExitCode == 0 || Directory.Exists(MigrationFolder);
            }
        }

        private static string AskCatalogFile()
        {
            Microsoft.Win32.SaveFileDialog save = new Microsoft.Win32.SaveFileDialog { Filter = "Catalogs (*.pcat)|*.pcat", DefaultExt = "pcat" };
            return save.ShowDialog(ParentWindow) == true ? save.FileName : null;
        }

        private static void ReportImport(int count, string catalog)
        {
            MessageBox.Show(ParentWindow, string.Format(CultureInfo.CurrentCulture, "{0}: {1}", catalog, count));
        }
    }

    /// <summary>The data side of the migration: its maps, and the import of a folder of tables into a new catalog.</summary>
    public static class SpecMigrationTables
    {
        /// <summary>The migration map of a use case (in the user's settings folder).</summary>
        public static string MapFileName(SpecMigration_ConversionDialog_UseCase useCase)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PnP3dSpecEditor", "SpecMigration_" + useCase + ".xml");
        }

        /// <summary>The use case's map; an empty one (files and columns by their own names) when none was saved.</summary>
        public static PnPMap LoadMap(SpecMigration_ConversionDialog_UseCase useCase)
        {
            string file = MapFileName(useCase);
            return File.Exists(file) ? PnPMap.FromXmlFile(file) : new PnPMap();
        }

        /// <summary>
        /// Makes the catalog (from the catalog schema) and adds a part for each row of each table of the folder (and its
        /// subfolders: *.csv comma-separated, *.txt tab-separated). A table's class is the one its class map pairs with
        /// the file name, else the file name when the catalog has such a part type; tables of no class are skipped.
        /// Returns the number of parts added.
        /// </summary>
        public static int ImportFolder(string folder, string catalogFile, PnPMap map)
        {
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", catalogFile);
            int count = 0;
            using (PipePartCatalog catalog = PipePartCatalog.CreateCatalog(Path.GetFileNameWithoutExtension(catalogFile), link, HelperUtils.GetCatalogTemplatePath()))
            {
                catalog.AutoAccept = false;
                foreach (string file in Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories)
                             .Where(f => f.EndsWith(".csv", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
                             .OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    string table = Path.GetFileNameWithoutExtension(file);
                    PnPClassMap classMap = map == null ? null : map.FindClassPropertyMapByExternalObjectName(table).FirstOrDefault();
                    string className = classMap != null ? classMap.Name : table;
                    if (!catalog.PartTypeExists(className))
                        continue;
                    using (PnPCsvImportSource source = new PnPCsvImportSource(file, className, file.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)))
                    {
                        source.Prepare(map);
                        count += ImportRows(catalog, className, source);
                    }
                }
                catalog.AcceptChanges();
            }
            return count;
        }

        /// <summary>
        /// Adds a part for each row: part properties on the part; port properties (the end type and the others the port
        /// table has, also those the part holds too) on its ports S1..Sn, as catalogs are built: "Name_S2" on port S2,
        /// "Name" or "Name_S-ALL" on every port. n is the row's ConnectionPortCount, else the highest port a column
        /// names, else 1 when the row has a port value.
        /// </summary>
        private static int ImportRows(PipePartCatalog catalog, string className, PnPImportSource source)
        {
            StringCollection columns = source.getPropertyNames();
            PnPTable partTable = catalog.GetPartTable(className);
            PnPTable portTable = catalog.GetPortTable();
            int count = 0;
            source.Reset();
            while (source.Next())
            {
                Part part = catalog.NewPart(className);
                // (port number, 0 for every port; property; text)
                List<Tuple<int, string, string>> portValues = new List<Tuple<int, string, string>>();
                foreach (string column in columns)
                {
                    string text = source[column];
                    if (string.IsNullOrEmpty(text))
                        continue;
                    if (partTable.AllColumns.Contains(column))
                        part[column] = ToValue(text, partTable.AllColumns[column].ColumnType);
                    Match suffix = Regex.Match(column, "^(.+)_S([0-9]+|-ALL)$", RegexOptions.IgnoreCase);
                    string property = suffix.Success ? suffix.Groups[1].Value : column;
                    if (portTable != null && portTable.AllColumns.Contains(property) && !string.Equals(property, HelperUtils.PortName, StringComparison.OrdinalIgnoreCase))
                        portValues.Add(Tuple.Create(suffix.Success && suffix.Groups[2].Value != "-ALL" ? int.Parse(suffix.Groups[2].Value, CultureInfo.InvariantCulture) : 0, property, text));
                }
                bool hasPortCount = partTable.AllColumns.Contains(HelperUtils.ConnectionPortCount);
                int portCount = hasPortCount && part[HelperUtils.ConnectionPortCount] != null ? Convert.ToInt32(part[HelperUtils.ConnectionPortCount], CultureInfo.InvariantCulture) : 0;
                if (portCount == 0 && portValues.Count > 0)
                    portCount = Math.Max(1, portValues.Max(v => v.Item1));
                for (int i = 1; i <= portCount; i++)
                {
                    Port port = part.NewPort("S" + i.ToString(CultureInfo.InvariantCulture));
                    foreach (Tuple<int, string, string> value in portValues.Where(v => v.Item1 == 0 || v.Item1 == i).OrderBy(v => v.Item1))
                        port[value.Item2] = ToValue(value.Item3, portTable.AllColumns[value.Item2].ColumnType);
                    part.Ports.Add(port);
                }
                if (hasPortCount && portCount > 0)
                    part[HelperUtils.ConnectionPortCount] = portCount;
                catalog.AddPart(part);
                count++;
            }
            return count;
        }

        private static object ToValue(string text, Type type)
        {
            if (type == null || type == typeof(string))
                return text;
            if (type == typeof(Guid))
                return new Guid(text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
