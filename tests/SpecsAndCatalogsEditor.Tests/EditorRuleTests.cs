/*
 * Each test builds its own data and checks one editor rule through the library calls the editor
 * makes, with no window involved. Most tests start from CatalogAndSpec, which opens the shared
 * catalog and the first spec and copies catalog parts of the named types into the spec. Those
 * tests close the spec's repository and the catalog at the end. The reimport test compares an
 * in-memory DataTable with a workbook written through ClosedXML. The sort tests set values on an
 * open catalog's parts, and SortedValues disposes that catalog before returning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI;
using ClosedXML.Excel;
using Xunit;

/// <summary>The rules the editor's jobs rest on: branch table cells, bolt lengths, spec update from the catalog, Excel reimport, the parts list's sort.</summary>
public class EditorRuleTests
{
    /// <summary>
    /// Returns the catalog and a SpecFileObject over the first spec, after copying every catalog
    /// part of each named type into the spec. With no types the transfer list is empty and the spec
    /// is left as opened. Both repositories stay open, so the caller must close them.
    /// </summary>
    private static (PipePartCatalog, SpecFileObject) CatalogAndSpec(params string[] types)
    {
        var (catalogFile, specFiles) = EditorFiles.Files();
        PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile);
        string specFile = specFiles[0];
        SpecFileObject sfo = new SpecFileObject(PipePartSpecification.OpenSpecification(specFile), specFile);
        // Gives the spec a new, empty EditorCatalogFileReferences instead of reading the
        // references from the spec's package part, as OpenSpec in SpecEditorJobTests does.
        sfo.CatalogFileReferences = new EditorCatalogFileReferences();
        ArrayList transfer = new ArrayList();
        foreach (string type in types)
            foreach (Part part in catalog.SelectParts(type, null))
                transfer.Add(new PartTransferData(part, true));
        // The bool result and the added list are dropped; the tests check the spec's contents
        // instead.
        Helper.AddCatalogPartsToSpec(ref sfo, transfer, catalog.Name, string.Empty, out ArrayList added);
        return (catalog, sfo);
    }

    [Fact]
    public void BranchSymbolFitsOnlyTheCellsItsFamilyHasBothSizesFor()
    {
        (PipePartCatalog catalog, SpecFileObject sfo) = CatalogAndSpec("Tee");
        PipePartSpecification spec = sfo.PipePartSpecification;
        Part tee = spec.SelectParts("Tee", null).Single();
        // The symbol "T" points at the spec tee's part family through its PartFamilyID, so the
        // fitness checks below look at that family's sizes.
        spec.BranchTable.BranchSymbols.Add(new BranchSymbol("T", "Reducing tee", new BranchPartReference(new SpecPartReference("Tee", "Tee, Reducing", tee.PartFamilyID))));
        BranchTableHelper.ReleaseCachedSymbolFamily();

        // A 4" run with a 2" branch fits, because the family has a part for that pair, and deleted
        // stays false.
        Assert.True(BranchTableHelper.IsSymbolFitForBranchCell(spec, "T", "4\"", "2\"", true, out bool deleted));
        Assert.False(deleted);
        // 4" by 3" is refused because the family has no part for that pair. The unknown symbol
        // name "X" is refused as well.
        Assert.False(BranchTableHelper.IsSymbolFitForBranchCell(spec, "T", "4\"", "3\"", true, out deleted));
        Assert.False(BranchTableHelper.IsSymbolFitForBranchCell(spec, "X", "4\"", "2\"", true, out deleted));

        tee.Delete();
        // The cache is refreshed after the delete, so the check that follows fails for "T" and
        // reports through deleted that its family's part is gone.
        BranchTableHelper.UpdateCachedPartsByFamilyID();
        Assert.False(BranchTableHelper.IsSymbolFitForBranchCell(spec, "T", "4\"", "2\"", true, out deleted));
        Assert.True(deleted);
        BranchTableHelper.ReleaseCachedSymbolFamily();
        sfo.PartsRepository.Close();
        catalog.Close();
    }

    [Fact]
    public void BoltLengthsGoFromTheFirstToTheLastByTheIncrementAndAreNotAddedTwiceToASpec()
    {
        (PipePartCatalog catalog, SpecFileObject sfo) = CatalogAndSpec();
        catalog.AutoAccept = true;
        // Lengths run from 2 to 3 in steps of 0.5 for the 5/8 size, giving 2, 2.5 and 3. That adds
        // three entries, and AddLengths returns the count.
        Assert.Equal(3, StandardBoltLengthTable.AddLengths(catalog, "ASME", "in", "5/8", 2, 3, 0.5));
        Assert.Equal(new[] { new System.Collections.Generic.KeyValuePair<string, string>("ASME", "in") }, StandardBoltLengthTable.Standards(catalog));
        Assert.Equal(3, catalog.SelectStandardBoltLengthEntry("ASME", "5/8").Length);

        // Each length entry is also a catalog part of type StandardBoltLength, so the entries
        // transfer to the spec like any other part.
        ArrayList bolts = new ArrayList(catalog.SelectParts("StandardBoltLength", null).Select(p => new PartTransferData(p, true)).ToList());
        Assert.True(Helper.AddCatalogPartsToSpec(ref sfo, bolts, catalog.Name, string.Empty, out ArrayList specParts));
        Assert.Equal(3, sfo.PartsRepository.SelectParts("StandardBoltLength", null).Count);
        // A second add of the same parts returns false and leaves the count at 3, so lengths
        // already in the spec are not duplicated.
        Assert.False(Helper.AddCatalogPartsToSpec(ref sfo, bolts, catalog.Name, string.Empty, out specParts));
        Assert.Equal(3, sfo.PartsRepository.SelectParts("StandardBoltLength", null).Count);

        // Deleting the standard removes all three entries, returns that count and leaves the
        // catalog with none.
        Assert.Equal(3, StandardBoltLengthTable.DeleteStandard(catalog, "ASME", "in"));
        Assert.Empty(catalog.SelectStandardBoltLengthEntry());
        sfo.PartsRepository.Close();
        catalog.Close();
    }

    [Fact]
    public void SpecPartsTakeTheChangedCatalogValuesOfTheirSizeRecords()
    {
        (PipePartCatalog catalog, SpecFileObject sfo) = CatalogAndSpec("Pipe");
        PipePartSpecification spec = sfo.PipePartSpecification;
        // Only the 4p size record is changed, so the merge below can be shown to touch one of the
        // two pipes.
        Part catalogPipe = catalog.SelectParts("Pipe", "SizeRecordId = '4p'").Single();
        catalogPipe["Material"] = "SS316";
        catalog.AcceptChanges();

        string filter = null;
        // Finds the spec pipes that came from the catalog named CS150 Catalog and fills filter by
        // ref. That filter becomes the catalog source's PartsFilter.
        PnPRowIdArray ids = spec.SelectPartIdsByCatalogName("Pipe", "CS150 Catalog", ref filter);
        Assert.Equal(2, ids.Count);
        StringCollection columns = new StringCollection { "Material", "ShortDescription" };
        // Both sources pair parts on SizeRecordId and compare only Material and ShortDescription.
        // The spec side is limited to the two ids.
        RepositoryPartsSource specSource = new RepositoryPartsSource(spec, "Pipe", "SizeRecordId", false, columns) { PartIds = ids };
        RepositoryPartsSource catalogSource = new RepositoryPartsSource(catalog, "Pipe", "SizeRecordId", true, columns) { PartsFilter = filter };
        PartsMerger merger = new PartsMerger(specSource, catalogSource);
        // Only the 4p Material differs, and Value1, from the first (spec) source, is still CS.
        ColumnValueDifference difference = merger.ComparePartsDeep().Single();
        Assert.Equal("Material", difference.ColumnName);
        Assert.Equal("CS", difference.Value1);

        // Merging toward PARTSOURCE_ONE writes the catalog value into the spec. The 2p part had no
        // difference and stays CS, and a fresh comparison finds nothing.
        merger.MergeDifferences(new[] { difference }, CompareTarget.PARTSOURCE_ONE);
        Assert.Equal("SS316", spec.SelectParts("Pipe", "SizeRecordId = '4p'").Single()["Material"]);
        Assert.Equal("CS", spec.SelectParts("Pipe", "SizeRecordId = '2p'").Single()["Material"]);
        Assert.Empty(merger.ComparePartsDeep());
        sfo.PartsRepository.Close();
        catalog.Close();
    }

    [Fact]
    public void ExcelReimportFindsTheChangedCellsOfEachPart()
    {
        DataTable records = new DataTable();
        records.Columns.Add(PnPDatabase.PnPID, typeof(int));
        records.Columns.Add("ShortDescription", typeof(string));
        records.Columns.Add("Material", typeof(string));
        records.Rows.Add(7, "PIPE", "CS");
        records.Rows.Add(9, "PIPE", "CS");
        string file = Path.Combine(EditorFiles.Folder(), "reimport.xlsx");
        using (XLWorkbook workbook = new XLWorkbook())
        {
            IXLWorksheet sheet = workbook.AddWorksheet("PIPE");
            string[] header = { PnPDatabase.PnPID, "ShortDescription", "Material" };
            // Headers go on PnPExportManager.HeaderRow, the row where an exported sheet has them,
            // so the import source finds its columns there.
            for (int c = 0; c < header.Length; c++)
                sheet.Cell(PnPExportManager.HeaderRow, c + 1).Value = header[c];
            // Row 3 changes part 7's Material from CS to SS316. Row 4 changes part 9's
            // ShortDescription from PIPE to PIPE SMLS. Every other cell matches the records.
            sheet.Cell(3, 1).Value = 7; sheet.Cell(3, 2).Value = "PIPE"; sheet.Cell(3, 3).Value = "SS316";
            sheet.Cell(4, 1).Value = 9; sheet.Cell(4, 2).Value = "PIPE SMLS"; sheet.Cell(4, 3).Value = "CS";
            workbook.SaveAs(file);
        }

        PnPImportManager manager = new PnPImportManager(PnPDatabase.PnPID, PnPDatabase.PnPID, new PnP3dCatalogFullRecordsImportTarget(records), new PnPExcelSheetImportSource(file, "PIPE"));
        // PnPID is the key that matches sheet rows to records, so it is kept out of the value
        // comparison.
        manager.IgnoringValues.Add(PnPDatabase.PnPID);
        PnPDifferances diff = manager.FindDifferances();

        Assert.Equal(2, diff.HashTable.Count);
        // Looked up with newly built MapCellKey values, so the table's keys must match on id and
        // column name rather than on the instance.
        MapCellValue material = (MapCellValue)diff.HashTable[new MapCellKey { id = 7, colName = "Material" }];
        Assert.Equal("CS", material.cellOldValue);
        Assert.Equal("SS316", material.cellNewValue);
        Assert.Equal("PIPE SMLS", ((MapCellValue)diff.HashTable[new MapCellKey { id = 9, colName = "ShortDescription" }]).cellNewValue);
    }

    // The parts list sorted by a column header (EditPartsList's PropertyRowCustomComparer) on the catalog's parts.
    private static List<object> SortedValues(string property, System.Type type, params object[] values)
    {
        var (catalogFile, _) = EditorFiles.Files();
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        {
            // Takes as many parts as there are values, pipes first and then flanges, and gives
            // each part its value of the property.
            List<Part> parts = catalog.SelectParts("Pipe", null).Concat(catalog.SelectParts("Flange", null)).Take(values.Length).ToList();
            List<PropertyTableRow> rows = new List<PropertyTableRow>();
            for (int i = 0; i < values.Length; i++)
            {
                parts[i][property] = values[i];
                rows.Add(new PropertyTableRow { Part = parts[i] });
            }
            PropertyRowCustomComparer comparer = new PropertyRowCustomComparer();
            // The comparer sorts on this PartPortProperty, and the same property is used to read
            // the values back in sorted order.
            comparer.SortByPPP = new PartPortProperty(property, type, false, false, false, property, string.Empty);
            rows.Sort(comparer.Compare);
            return rows.Select(r => r.GetPropValueFromPPP(comparer.SortByPPP)).ToList();
        }
    }

    [Fact]
    public void AnIntegerColumnSortsByNumberWithUnsetValuesFirst()
    {
        // The input 10, null, 9 sorts to null, 9, 10. Order is numeric, so 9 comes before 10 where
        // text order would put "10" first, and the unset value leads.
        Assert.Equal(new object[] { null, 9, 10 }, SortedValues("ConnectionPortCount", typeof(int), 10, null, 9));
    }

    [Fact]
    public void ATextColumnWithAnUnsetValueSorts()
    {
        // The input B, null, A sorts to null, A, B. The unset value does not throw and comes
        // first.
        Assert.Equal(new object[] { null, "A", "B" }, SortedValues("Manufacturer", typeof(string), "B", null, "A"));
    }
}
