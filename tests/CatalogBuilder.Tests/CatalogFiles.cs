using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using CatalogBuilderUI.Models;
using Helpers = CatalogBuilderUI.HelperUtils;

/// <summary>
/// What the tests build on: the catalog schema 024 ships (part types Pipe, Flange, Valve ... under
/// EngineeringItems, a Port table related to parts by PartPort), a template of two families (a pipe in two
/// sizes, 2" to 2 1/2", and a 2" flange), and the workbook the template export writes for it.
/// </summary>
internal static class CatalogFiles
{
    public static string Folder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "catbuilder-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static PnPDatabaseLink Link(string fileName)
    {
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", fileName);
        return link;
    }

    /// <summary>
    /// A copy of the schema 024 ships beside its exe.
    /// </summary>
    public static string Schema(string folder)
    {
        string fileName = Path.Combine(folder, "Pn3DCatalogSchema.dcfx");
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pn3DCatalogSchema.dcfx"), fileName);
        return fileName;
    }

    public static CatalogTemplate Template()
    {
        CatalogTemplate template = new CatalogTemplate();
        template.Settings = new TemplateSettings();
        template.AddFamily(Family("Pipe", "Pipes", "PIPE", "2\"", "2 1/2\"", "PE"));
        template.AddFamily(Family("Flange", "Flanges", "FLANGE WN", "2\"", "2\"", "FL"));
        return template;
    }

    private static FamilyTemplate Family(string className, string category, string shortDescription, string from, string to, string endType)
    {
        return new FamilyTemplate
        {
            ClassName = className,
            Category = category,
            ShortDescription = shortDescription,
            PrimaryEndType = endType,
            SizeRange = new FamilySizeRange("in", from, to, false),
            GraphicMode = new P3DParamMode { ScriptName = "CPFLR", PortNum = 2 }
        };
    }

    /// <summary>
    /// The template's export as the exporter composes it: per valid family a sheet (named by its short
    /// description) of the class's columns from a schema part, a row of display names, then one row per size;
    /// written through the export manager to the workbook (its base: the exporter's own holds a WPF progress dialog).
    /// </summary>
    public static void Export(CatalogTemplate template, PartsRepository schema, string xlsx)
    {
        StringCollection sheetNames = new StringCollection();
        ArrayList sources = new ArrayList();
        Dictionary<string, ISheetDescription> descriptions = new Dictionary<string, ISheetDescription>();
        foreach (FamilyTemplate family in template.FamilyTemplates)
        {
            if (!family.IsValid())
                continue;
            Part part = schema.NewPart(family.ClassName);
            Dictionary<string, ExportViewColumnDsc> columns = new Dictionary<string, ExportViewColumnDsc>();
            G2ExcelFileDecorator.AddColumnDescription(columns, HelperUtils.Sizes, HelperUtils.SizesDisp);
            foreach (string name in new[] { "ShortDescription", "NominalDiameter", "NominalUnit", "PartFamilyId", "PnPClassName", "ConnectionPortCount" })
                G2ExcelFileDecorator.AddColumnDescription(columns, part, name);
            G2ExcelFileDecorator.AddColumnDescription(columns, ExcelWrapper.CURRENT_G2_EXCEL_FORMAT_VERSION, ExcelWrapper.CURRENT_G2_EXCEL_FORMAT_VERSION, string.Empty, string.Empty, true);
            StringCollection names = new StringCollection();
            DataTable table = new DataTable(family.ShortDescription);
            foreach (string name in columns.Keys)
            {
                names.Add(name);
                table.Columns.Add(name);
            }
            DataRow header = table.NewRow();
            foreach (KeyValuePair<string, ExportViewColumnDsc> column in columns)
                header[column.Key] = column.Value.DisplayName;
            table.Rows.Add(header);
            foreach (NominalDiameter nd in Helpers.GetNDRangeList(family.SizeRange))
            {
                DataRow row = table.NewRow();
                row[HelperUtils.Sizes] = nd.ToDisplayString((NominalDiameterMap)null);
                row["ShortDescription"] = family.ShortDescription;
                row["NominalDiameter"] = nd.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                row["NominalUnit"] = nd.Units;
                row["PartFamilyId"] = family.Guid;
                row["PnPClassName"] = family.ClassName;
                row["ConnectionPortCount"] = family.GraphicMode.PortNum.ToString();
                table.Rows.Add(row);
            }
            G2ExportSource source = new G2ExportSource(family.ShortDescription, names, table, false);
            source.ColumnDscs = columns;
            sheetNames.Add(family.ShortDescription);
            sources.Add(source);
            descriptions.Add(family.ShortDescription, new SheetDescriptionData { ColumnDescriptions = columns });
        }
        PnPExcelMultiSheetExportTarget target = new PnPExcelMultiSheetExportTarget(xlsx, sheetNames);
        // The exporter's PnP3dExportManager adds a progress dialog (WPF) and sheet decorations to this base.
        new PnPExportManager(null, target, sources).Export(false, descriptions, true);
    }
}
