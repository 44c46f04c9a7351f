/*
 * Runs the spec editor's file jobs without its windows by calling what the handlers call, on the
 * shared catalog and first spec from EditorFiles.Files(). OpenCatalog and OpenSpec register each
 * opened file in the static CatalogFileCollection and SpecFileCollection. Each test therefore
 * removes its entries and closes its repositories at the end, and the round-trip test removes the
 * spec before opening the same file again. SaveSpec commits pending spec changes and writes the
 * catalog references back, so a reopened spec can find its catalog. The migration test instead
 * builds a new catalog from text tables after pointing the template lookup at the test folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI;
using ClosedXML.Excel;
using Xunit;

/// <summary>
/// The editor's jobs below its windows, each as the window's handler runs them: a catalog and a spec opened into the
/// editor's file collections (as AddCatalog/AddSpec open them), catalog parts added to the spec (the Add to Spec
/// command), a property changed for a whole part family (the property editor), the spec saved (SaveSpecFile) and
/// reopened; the spec exported to Excel (HandleExportToExcel).
/// </summary>
[Collection("SpecFileCollection")]
public class SpecEditorJobTests
{
    /// <summary>
    /// Opens a spec the way the editor does. With AutoAccept off, edits stay pending until SaveSpec
    /// accepts them. The catalog references kept in the spec's package part are read into a new
    /// reference set that is attached to the SpecFileObject. The object is then registered under
    /// its FileName, and the caller must remove and close it.
    /// </summary>
    private static SpecFileObject OpenSpec(string fileName)
    {
        PipePartSpecification spec = PipePartSpecification.OpenSpecification(fileName);
        spec.AutoAccept = false;
        EditorCatalogFileReferences references = new EditorCatalogFileReferences();
        spec.LoadXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, HelperUtils.CatReferenceUri, references);
        SpecFileObject sfo = new SpecFileObject(spec, fileName);
        sfo.CatalogFileReferences = references;
        SpecFileCollection.Add(sfo.FileName, sfo);
        return sfo;
    }

    /// <summary>
    /// Opens the catalog and registers it under its FileName; the caller removes the entry and
    /// closes the repository.
    /// </summary>
    private static CatalogFileObject OpenCatalog(string fileName)
    {
        CatalogFileObject cfo = new CatalogFileObject(PipePartCatalog.OpenCatalog(fileName), fileName);
        CatalogFileCollection.Add(cfo.FileName, cfo);
        return cfo;
    }

    /// <summary>
    /// Commits the pending changes and clears the modified flag that the add set. It then stores
    /// the catalog references in the spec's package part, where OpenSpec reads them again.
    /// </summary>
    private static void SaveSpec(SpecFileObject sfo)
    {
        sfo.PipePartSpecification.AcceptChanges();
        sfo.SpecModified = false;
        sfo.PipePartSpecification.SaveXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, HelperUtils.CatReferenceUri, sfo.CatalogFileReferences);
    }

    [Fact]
    public void CatalogPartsAddedToSpec_PropertyChanged_SavedAndReadBack()
    {
        var (catalogFile, specFiles) = EditorFiles.Files();
        string specFile = specFiles[0];

        CatalogFileObject cfo = OpenCatalog(catalogFile);
        SpecFileObject sfo = OpenSpec(specFile);
        // Both collections return the very objects that were registered, looked up by file name.
        Assert.Same(cfo, CatalogFileCollection.GetCatalogFileObject(catalogFile));
        Assert.Same(sfo, SpecFileCollection.GetSpecFileObject(specFile));

        ArrayList transfer = new ArrayList();
        foreach (string type in new[] { "Pipe", "Flange", "Valve" })
            foreach (Part part in cfo.PartsRepository.SelectParts(type, null))
                transfer.Add(new PartTransferData(part, true));
        // Four parts are added: two pipes, one flange and one valve. The add marks the spec
        // modified.
        Assert.True(Helper.AddCatalogPartsToSpec(ref sfo, transfer, catalogFile, string.Empty, out ArrayList added));
        Assert.Equal(4, added.Count);
        Assert.True(sfo.SpecModified);

        // The copied pipes get a part family id of the spec's own. Each part still keeps the
        // catalog family in CatalogPartFamilyId, which is checked after the reopen.
        string specPipeFamily = sfo.PartsRepository.SelectParts("Pipe", null).First().PartFamilyID;
        Assert.NotEqual(EditorFiles.PipeFamily.ToString(), specPipeFamily, StringComparer.OrdinalIgnoreCase);
        // PartFamily gathers the spec's pipes under that family id, giving both sizes.
        PartFamily family = new PartFamily(sfo, "Pipe", specPipeFamily);
        Assert.Equal(2, family.Parts.Count);
        // A value the family's property refuses changes no part and keeps the parts added before it.
        Assert.False(family.UpdatePartRegularPropertyForWholeFamily("NominalDiameter", "abc"));
        Assert.Equal(4, sfo.PartsRepository.SelectParts("EngineeringItems", null).Count());
        // A value the property accepts is written to both pipes of the family.
        Assert.True(family.UpdatePartRegularPropertyForWholeFamily("ShortDescription", "PIPE SCH40"));
        // The spec is saved, unregistered and closed so that the same file can be opened again
        // below.
        SaveSpec(sfo);
        SpecFileCollection.Remove(specFile);
        sfo.PartsRepository.Close();

        // Everything from here on is read from the saved file: sizes, the family-wide description,
        // catalog family ids, the valve's ports, the flange and the catalog reference by catalog
        // name.
        SpecFileObject reopened = OpenSpec(specFile);
        Part[] pipes = reopened.PartsRepository.SelectParts("Pipe", null).ToArray();
        Assert.Equal(new[] { 2.0, 4.0 }, pipes.Select(p => p.NominalDiameter.Value).OrderBy(v => v));
        Assert.All(pipes, p => Assert.Equal("PIPE SCH40", p["ShortDescription"]));
        Assert.All(pipes, p => Assert.Equal(EditorFiles.PipeFamily, (Guid)p["CatalogPartFamilyId"]));
        Part valve = reopened.PartsRepository.SelectParts("Valve", null).Single();
        Assert.Equal("GATE VALVE", valve["ShortDescription"]);
        Assert.Equal(2, valve.Ports.Count);
        Assert.Equal("FLANGE WN", reopened.PartsRepository.SelectParts("Flange", null).Single()["ShortDescription"]);
        Assert.Equal(catalogFile, reopened.CatalogFileReferences.GetCatalogFileReference("CS150 Catalog"));
        SpecFileCollection.Remove(specFile);
        reopened.PartsRepository.Close();
        CatalogFileCollection.Remove(catalogFile);
        cfo.PartsRepository.Close();
    }

    [Fact]
    public void SpecExportedToExcel_SheetsReadBack()
    {
        var (catalogFile, specFiles) = EditorFiles.Files();
        string specFile = specFiles[0];
        CatalogFileObject cfo = OpenCatalog(catalogFile);
        SpecFileObject sfo = OpenSpec(specFile);
        // Only the two pipes are added, then saved, so the rows fetched below come from committed
        // data.
        ArrayList transfer = new ArrayList(cfo.PartsRepository.SelectParts("Pipe", null).Select(p => new PartTransferData(p, true)).ToList());
        Helper.AddCatalogPartsToSpec(ref sfo, transfer, catalogFile, string.Empty, out ArrayList added);
        SaveSpec(sfo);

        // As HandleExportToExcel exports the spec sheet (SpecSheetV2.GetSpecSheetExportElement); the branch table's
        // source reads the editor's WPF grids and stays out here.
        ArrayList rows = SpecHelper.FetchSpecRows(specFile, sfo.PipePartSpecification);
        // The class separator row goes first, ahead of the fetched rows. One sheet source becomes
        // one sheet named after the source.
        rows.Insert(0, new SpecSheetEditorRow(SpecialRowType.eClassSeparator, string.Empty, string.Empty, string.Empty));
        PnP3dSpecSheetExportSource sheet = new PnP3dSpecSheetExportSource(rows);
        Assert.True(sheet.IsValidExportSource());
        ArrayList sources = new ArrayList { sheet };
        System.Collections.Specialized.StringCollection names = new System.Collections.Specialized.StringCollection { sheet.SheetName };
        // The workbook is written beside the spec, with the same name and an .xlsx extension.
        string excelFile = Path.ChangeExtension(specFile, "xlsx");
        new PnPExportManager(null, new PnPExcelMultiSheetExportTarget(excelFile, names), sources).Export(true, null, true);

        using (XLWorkbook workbook = new XLWorkbook(excelFile))
        {
            IXLWorksheet page = workbook.Worksheet(sheet.SheetName);
            // The header row holds the four spec sheet columns in this order.
            Assert.Equal(new[] { "Size", "Description", "Class", "Category" }, page.Row(PnPExportManager.HeaderRow).CellsUsed().Select(c => c.GetString()));
            // The pipe row is found by its Class cell in column 3. Both sizes, 2 and 4, appear in
            // that row's single Size cell.
            IXLRow pipeRow = page.RowsUsed().First(r => r.Cell(3).GetString() == "Pipe");
            Assert.Contains("2", pipeRow.Cell(1).GetString());
            Assert.Contains("4", pipeRow.Cell(1).GetString());
            Assert.Equal("Pipe, Seamless", pipeRow.Cell(2).GetString());
        }
        SpecFileCollection.Remove(specFile);
        sfo.PartsRepository.Close();
        CatalogFileCollection.Remove(catalogFile);
        cfo.PartsRepository.Close();
    }

    [Fact]
    public void CsvTablesMigratedIntoANewCatalogThroughTheMap()
    {
        // The catalog schema comes from the product folder (VerticalEnvPath under the product's registry root).
        string product = EditorFiles.Folder();
        // The variable and the registry key use the same path. The key's VerticalEnvPath default
        // value holds the test folder, which GetCatalogTemplatePath then resolves into.
        Environment.SetEnvironmentVariable("ProductRegRoot", @"SOFTWARE\SpecEditorTests\R24.3\ACAD-8017:409");
        using (var machine = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\SpecEditorTests\R24.3\ACAD-8017:409"))
            machine.CreateSubKey("VerticalEnvPath").SetValue(null, product);
        File.Copy(EditorFiles.Schema, HelperUtils.GetCatalogTemplatePath());

        string tables = EditorFiles.Folder();
        // The folder gets three tables. The comma-separated pipe table has a quoted description
        // that keeps its comma. The flange table is tab-separated, and the gasket table has only a
        // size column.
        File.WriteAllLines(Path.Combine(tables, "PIPES.csv"), new[] { "Size,Desc,Units,Ends,Ports", "2,\"PIPE, SMLS\",in,PL,2", "4,\"PIPE, SMLS\",in,PL,2" });
        File.WriteAllLines(Path.Combine(tables, "Flange.txt"), new[] { "NominalDiameter\tShortDescription\tEndType_S1\tEndType_S2", "2\tFLG WN\tFL\tBV" });
        File.WriteAllLines(Path.Combine(tables, "Gaskets.csv"), new[] { "Size", "2" });
        // Only the pipe table is mapped, renaming its short headers to part properties. The flange
        // table's headers are already property names.
        PnPMap map = new PnPMap();
        PnPPropertyPairCollection pairs = new PnPPropertyPairCollection();
        pairs.Add(new PnPPropertyPair("NominalDiameter", "Size", true, false, null));
        pairs.Add(new PnPPropertyPair("ShortDescription", "Desc", true, false, null));
        pairs.Add(new PnPPropertyPair("NominalUnit", "Units", true, false, null));
        pairs.Add(new PnPPropertyPair("EndType", "Ends", true, false, null));
        pairs.Add(new PnPPropertyPair("ConnectionPortCount", "Ports", true, false, null));
        map.ClassPropertyMaps.Add(new PnPClassMap("Pipe", "PIPES", pairs, null));

        string catalogFile = Path.Combine(tables, "Migrated.pcat");
        Assert.Equal(3, SpecMigrationTables.ImportFolder(tables, catalogFile, map));
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        {
            // Sorted by size so the asserts don't depend on import order.
            Part[] pipes = catalog.SelectParts("Pipe", null).OrderBy(p => p.NominalDiameter.Value).ToArray();
            Assert.Equal(new[] { 2.0, 4.0 }, pipes.Select(p => p.NominalDiameter.Value));
            Assert.All(pipes, p => Assert.Equal("PIPE, SMLS", p["ShortDescription"]));
            // end types go on the ports S1..Sn: a plain column on every port, "_S<i>" on port i
            Assert.All(pipes, p => Assert.Equal(new[] { "S1:PL:" + p.NominalDiameter.Value, "S2:PL:" + p.NominalDiameter.Value }, p.Ports.Cast<Port>().Select(port => port["PortName"] + ":" + port["EndType"] + ":" + port["NominalDiameter"])));
            Part flange = catalog.SelectParts("Flange", null).Single();
            Assert.Equal("FLG WN", flange["ShortDescription"]);
            // EndType_S1 and EndType_S2 land on ports S1 and S2 only. The port count is 2 even
            // though the table has no ConnectionPortCount column.
            Assert.Equal(new[] { "S1:FL", "S2:BV" }, flange.Ports.Cast<Port>().Select(port => port["PortName"] + ":" + port["EndType"]));
            Assert.Equal(2, flange["ConnectionPortCount"]);
            // The new catalog is named after its file, without the extension.
            Assert.Equal("Migrated", catalog.Name);
        }
    }
}
