/*
 * Checks comparers, a search pattern, a text converter and an XML loader of the control library
 * against fixed inputs. The size and filter-item tests compare by numeric size rather than by
 * text. The filter items sort with the "All" and "Empty" entries ahead of every size. Natural
 * ordering is checked on names that contain numbers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties;
using Xunit;

public class ComparerTests
{
    [Fact]
    public void SizeExpressionsCompareBySizeNotByText()
    {
        // "10x4" sorts after "2x4" because 10 > 2 is compared as a number, while plain text order
        // would put "1" before "2". "6X4" equals "6x4", so the upper-case X separator is matched
        // too.
        Assert.True(HelperUtils.SizeExpressionCompare("10x4", "2x4") > 0);
        Assert.True(HelperUtils.SizeExpressionCompare("6x2", "6x4") < 0);
        Assert.Equal(0, HelperUtils.SizeExpressionCompare("6X4", "6x4"));
    }

    [Fact]
    public void FilterItemsPutAllAndEmptyFirstThenSizesInOrder()
    {
        // Sorting puts "1/2\"" before "2\"" before "10\"", so fractions are compared by their
        // value.
        List<ColumnFilterItem> items = new[] { "10\"", Resources.IDS_EMPTY, "2\"", "1/2\"", Resources.IDS_ALL }
            .Select(n => new ColumnFilterItem(n, false)).ToList();
        items.Sort(new ComboBoxItemCustomCompareEx(HelperUtils.Size));
        Assert.Equal(new[] { Resources.IDS_ALL, Resources.IDS_EMPTY, "1/2\"", "2\"", "10\"" }, items.Select(i => i.Name));
    }

    [Fact]
    public void NumbersInNamesSortNaturally()
    {
        Assert.True(AlphaNumericSorting.CompareAlphaNumericStrings("P-9", "P-10") < 0);
        Assert.True(AlphaNumericSorting.CompareAlphaNumericStrings("P-10", "Q-1") < 0);
    }

    [Fact]
    public void SearchTextOfOnlyTheWildcardMatchesEveryValue()
    {
        SearchRegex search = new SearchRegex(HelperUtils.PartFamilyLongDesc, "*");
        Assert.True(search.IsMatch("Elbow 90 LR"));
        Assert.True(search.IsMatch(""));
    }

    [Fact]
    public void FullWidthTextKeepsItsLineBreaksAndTabs()
    {
        // Letters and digits become their full-width forms and the space becomes U+3000, while
        // tab, CR and LF stay as they are, so the reverse conversion gives back the input.
        string full = CaseConvert.ConvertDBC2SBC("A 1\tB\r\nC");
        Assert.Equal("\uFF21\u3000\uFF11\t\uFF22\r\n\uFF23", full);
        Assert.Equal("A 1\tB\r\nC", CaseConvert.ConvertSBC2DBC(full));
    }

    [Fact]
    public void UnreadableBlockInfoGivesNone()
    {
        string file = Path.GetTempFileName();
        // The XML stops inside an unclosed element, so it cannot be parsed and FromXml gives null
        // rather than a partial collection.
        File.WriteAllText(file, "<BlockInfoCollection><blockInfoList><block>");
        Assert.Null(BlockInfoCollection.FromXml(file));
    }
}
