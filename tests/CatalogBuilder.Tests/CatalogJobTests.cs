using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using CatalogBuilderUI;
using CatalogBuilderUI.Models;
using ClosedXML.Excel;
using Xunit;
using Helpers = CatalogBuilderUI.HelperUtils;

/// <summary>
/// The two jobs below their windows (both open a WPF progress dialog first, which Mono cannot show): the
/// template's export to a workbook, and the catalog build from that workbook.
/// </summary>
public class CatalogJobTests
{
    [Fact]
    public void TemplateWithTwoFamiliesExportsOneSheetPerFamilyReadBack()
    {
        string folder = CatalogFiles.Folder();
        string ctpl = Path.Combine(folder, "Demo.ctpl");
        CatalogFiles.Template().Save(ctpl);
        CatalogTemplate template = CatalogTemplate.LoadFromXml(ctpl);
        string xlsx = Path.Combine(folder, "Demo.xlsx");
        using (PipePartCatalog schema = PipePartCatalog.OpenCatalog(CatalogFiles.Schema(folder)))
            CatalogFiles.Export(template, schema, xlsx);

        using (XLWorkbook workbook = ExcelUtils.GetWorkbook(xlsx, false))
        {
            Assert.Equal(new List<string> { "PIPE", "FLANGE WN" }, ExcelUtils.GetSheets(workbook));
            PnPExcelSheetImportSource pipes = new PnPExcelSheetImportSource(xlsx, "PIPE", workbook);
            pipes.Prepare(null);
            Assert.True(pipes.getPropertyNames().Contains(ExcelWrapper.CURRENT_G2_EXCEL_FORMAT_VERSION));
            pipes.Next();
            List<string> sizes = new List<string>();
            while (pipes.Next())
                sizes.Add(pipes["NominalDiameter"] + " " + pipes["PnPClassName"]);
            Assert.Equal(new[] { "2 Pipe", "2.5 Pipe" }, sizes);
        }
    }

    [Fact]
    public void WorkbookBuildsIntoANewCatalogWithPortsAndLongDescriptionsReadBack()
    {
        string folder = CatalogFiles.Folder();
        string schemaFile = CatalogFiles.Schema(folder);
        string xlsx = Path.Combine(folder, "Demo.xlsx");
        using (PipePartCatalog schema = PipePartCatalog.OpenCatalog(schemaFile))
            CatalogFiles.Export(CatalogFiles.Template(), schema, xlsx);
        string styles = Path.Combine(folder, "Plain.lds");
        File.WriteAllText(styles, "<LongDescriptionStyles><LongDescriptionStyle Name=\"Plain\">"
            + "<Formula PartType=\"EngineeringItems\">[ShortDescription], [NominalDiameter] [NominalUnit]</Formula>"
            + "</LongDescriptionStyle></LongDescriptionStyles>");
        LongDescriptionStyle sizeStyle = LongDescriptionStyles.FromXmlFile(styles)[0];

        // BuildCatalog's steps: a new catalog from the schema beside the program, then per sheet and row a
        // part of the row's class in the sheet's family, its ports S1..Sn, added, then its long description.
        string catalogFile = Path.Combine(folder, "Demo.pcat");
        using (XLWorkbook workbook = ExcelUtils.GetWorkbook(xlsx, false))
        using (PipePartCatalog catalog = PipePartCatalog.CreateCatalog("Demo.pcat", CatalogFiles.Link(catalogFile), schemaFile))
        {
            catalog.AutoAccept = false;
            foreach (string sheet in ExcelUtils.GetSheets(workbook))
            {
                PnPExcelSheetImportSource source = new PnPExcelSheetImportSource(xlsx, sheet, workbook);
                source.Prepare(null);
                source.Next();
                while (source.Next())
                {
                    Part part = catalog.NewPart(source["PnPClassName"]);
                    part["PartFamilyId"] = source["PartFamilyId"];
                    part["ShortDescription"] = source["ShortDescription"];
                    part["NominalDiameter"] = double.Parse(source["NominalDiameter"], System.Globalization.CultureInfo.InvariantCulture);
                    part["NominalUnit"] = source["NominalUnit"];
                    part.Geometry.Domain = "P3D";
                    int portCount = int.Parse(source["ConnectionPortCount"]);
                    for (int i = 1; i <= portCount; i++)
                    {
                        Port port = part.NewPort("S" + i);
                        port["SizeRecordId"] = Guid.NewGuid().ToString();
                        if (string.IsNullOrEmpty(part.PartGuid) || i == 1)
                            part.PartGuid = port["SizeRecordId"].ToString();
                        part.Ports.Add(port);
                    }
                    catalog.AddPart(part);
                    Helpers.UpdateLongDescription(null, sizeStyle, part, catalog);
                }
            }
            catalog.AcceptChanges();
        }

        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        {
            List<Part> pipes = catalog.SelectParts("Pipe", null).ToList();
            Assert.Equal(new[] { "PIPE, 2 in", "PIPE, 2.5 in" }, pipes.Select(p => p["PartSizeLongDesc"]).OrderBy(s => s));
            Assert.Equal(new[] { "S1", "S2" }, pipes[0].Ports.Select(p => p["PortName"]));
            Assert.Equal(pipes[0].PartGuid, pipes[0].Ports["S1"]["SizeRecordId"].ToString(), StringComparer.OrdinalIgnoreCase);
            Assert.Equal("P3D", pipes[0].Geometry.Domain);
            Part flange = catalog.SelectParts("Flange", null).Single();
            Assert.Equal("FLANGE WN, 2 in", flange["PartSizeLongDesc"]);
            Assert.Equal(3, catalog.SelectParts("EngineeringItems", null).Count());
        }
    }
}
