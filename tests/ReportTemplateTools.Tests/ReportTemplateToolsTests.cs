/*
 * Tests of ReportTemplateTools' feet-and-inches formatting. FeetInchesIfColumnImperial reads the
 * unit column of the report's current row and converts the value only for an inch unit; otherwise
 * it returns the value unchanged. Report builds an XtraReport over a one-column DataTable with one
 * row per unit given.
 */
using System;
using System.Data;
using Autodesk.ProcessPower.ReportCreator;
using DevExpress.XtraReports.UI;
using Xunit;

public class ReportTemplateToolsTests
{
    private static XtraReport Report(params object[] units)
    {
        var table = new DataTable();
        table.Columns.Add("Unit", typeof(string));
        foreach (object unit in units)
            table.Rows.Add(unit);
        return new XtraReport { DataSource = table };
    }

    [Fact]
    public void TemplateCellShowsFeetInchesOnlyOnInchRows()
    {
        XtraReport report = Report(" in ", "MM");

        // Row 0 has the unit " in ", which counts as inches despite its spaces: 43.5 in is 3 ft
        // 7.5 in, shown as 3' 7 1/2". After CurrentRowIndex moves to the "MM" row, the text is
        // returned as it came.
        Assert.Equal("3' 7 1/2\"", ReportTemplateTools.FeetInchesIfColumnImperial(report, "Unit", "43.5"));
        report.CurrentRowIndex = 1;
        Assert.Equal("43.5", ReportTemplateTools.FeetInchesIfColumnImperial(report, "Unit", "43.5"));
    }

    [Fact]
    public void ValueStaysWhenUnitCannotBeRead()
    {
        // A DBNull unit or a null report leaves the value as it is, and a null value comes back
        // null.
        Assert.Equal("43", ReportTemplateTools.FeetInchesIfColumnImperial(Report(DBNull.Value), "Unit", "43"));
        Assert.Equal("43", ReportTemplateTools.FeetInchesIfColumnImperial(null, "Unit", "43"));
        Assert.Null(ReportTemplateTools.FeetInchesIfColumnImperial(Report("IN"), "Unit", null));
    }

    [Fact]
    public void ObjectCellIsFormattedToSixteenthsAndNullIsEmpty()
    {
        // 43.0625 in is 36 + 7 + 1/16 in, so the value is 3' 7 1/16".
        Assert.Equal("3' 7 1/16\"", ReportTemplateTools.FeetInchesFromObject(43.0625));
        Assert.Equal(string.Empty, ReportTemplateTools.FeetInchesFromObject(null));
    }

    [Theory]
    [InlineData(43.0, 4, "3' 7\"")]
    [InlineData(36.0, 4, "3' 0\"")]
    [InlineData(43.75, 4, "3' 7 3/4\"")]
    [InlineData(43.3, 2, "3' 7 1/4\"")]
    [InlineData(43.4, 0, "3' 7\"")]
    [InlineData(43.97, 4, "3' 8\"")]
    [InlineData(47.99, 4, "4' 0\"")]
    public void FeetInchesRoundToThePrecisionAndCarry(double inches, int precision, string expected)
    {
        // Every case fits rounding to steps of 1/2^precision inch with the fraction reduced. 43.3
        // at precision 2 is 1.2 quarters, rounded to 1/4. 43.97 at precision 4 is 15.52
        // sixteenths, rounded to 16, which carries to 44 in, or 3' 8". 47.99 carries to 48 in, or
        // 4' 0".
        Assert.Equal(expected, ReportTemplateTools.FeetInchesFromDouble(inches, precision));
    }
}
