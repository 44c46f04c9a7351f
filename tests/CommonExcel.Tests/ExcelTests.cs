/*
 * Checks three helpers used for Excel export: cell names built from column and row numbers,
 * sheet-name shortening, and column counting for a tab-delimited file read through
 * PnPCsvImportSource.
 */
using System;
using System.IO;
using Autodesk.ProcessPower.Common;
using Xunit;

public class ExcelTests
{
    private class CellNames : Excel
    {
        public CellNames() : base("unused.xlsx") { }

        public string Cell(int col, int row)
        {
            return ExcelCellName(col, row);
        }
    }

    [Fact]
    public void CellNamesCountColumnsFromZeroAndRowsFromOne()
    {
        CellNames excel = new CellNames();

        // Columns 0 to 25 are A to Z and two-letter names follow, so 27 is AB and 701, the 702nd
        // column, is ZZ; row 9 becomes 10.
        Assert.Equal(new[] { "A1", "Z10", "AB5", "ZZ1" }, new[] { excel.Cell(0, 0), excel.Cell(25, 9), excel.Cell(27, 4), excel.Cell(701, 0) });
    }

    [Fact]
    public void SheetNameIsCutTo31CharactersThenCleaned()
    {
        // The 36-character name is cut to its first 31 characters, ending in "100 A", and only
        // then loses its slash, which leaves 30.
        Assert.Equal("LineList Report for Unit 100 A", Excel.NormalizeSheetName("Line/List Report for Unit 100 Area 2"));
        Assert.Equal("Valves", Excel.NormalizeSheetName("Valves"));
    }

    [Fact]
    public void ExportSheetColumnsAreCountedFromTheTabDelimitedFile()
    {
        // AddWorkSheet counts the sheet's columns this way before it asks Excel to open the file.
        string file = Path.Combine(Path.GetTempPath(), "sheet-" + Guid.NewGuid().ToString("N") + ".txt");
        // The quoted header keeps its tab and commas do not split a field, so three columns come
        // back.
        File.WriteAllText(file, "Tag\t\"Size\tin\"\tSpec,Class\nV-1\t2\tCS150\n");
        PnPImportSource source = new PnPCsvImportSource(file, string.Empty, true);

        source.Prepare(null);

        Assert.Equal(new[] { "Tag", "Size\tin", "Spec,Class" }, System.Linq.Enumerable.Cast<string>(source.getPropertyNames()));
        source.Dispose();
    }
}
