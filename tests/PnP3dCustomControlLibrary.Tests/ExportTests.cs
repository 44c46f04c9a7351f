/*
 * Checks two pieces of the Excel export: how column descriptions are collected in a dictionary,
 * and how G2ExportSource steps through the rows of a DataTable like a cursor.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Xunit;

public class ExportTests
{
    [Fact]
    public void ColumnsKeepTheirFirstDescriptionInTheOrderAdded()
    {
        var columns = new Dictionary<string, ExportViewColumnDsc>();
        // Adding "Size" a second time keeps the first display name. The index records the order of
        // first addition, so Size is 0 and BlockName is 1.
        G2ExcelFileDecorator.AddColumnDescription(columns, "Size", "Size");
        G2ExcelFileDecorator.AddColumnDescription(columns, "BlockName", "Block");
        G2ExcelFileDecorator.AddColumnDescription(columns, "Size", "Nominal size");
        Assert.Equal("Size", columns["Size"].DisplayName);
        Assert.Equal(1, columns["BlockName"].index);
    }

    [Fact]
    public void SourceReadsRowsAfterNextAndGivesEmptyForAMissingColumn()
    {
        var table = new DataTable();
        table.Columns.Add("Size");
        table.Rows.Add("2\"");
        var source = new G2ExportSource("Valves", new StringCollection { "Size" }, table);
        // Next has to be called before a value can be read. With one row, the second call returns
        // false.
        Assert.True(source.Next());
        Assert.Equal("2\"", source["Size"]);
        // Asking for a column that is not in the table gives an empty string.
        Assert.Equal(string.Empty, source["Weight"]);
        Assert.False(source.Next());
    }
}
