using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI;
using Xunit;

/// <summary>The parts list sorted by a column header (EditPartsList's PropertyRowCustomComparer) on the catalog's parts.</summary>
public class SpecEditorMendsG6Tests
{
    private static List<object> SortedValues(string property, System.Type type, params object[] values)
    {
        var (catalogFile, _) = EditorFiles.Files();
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        {
            List<Part> parts = catalog.SelectParts("Pipe", null).Concat(catalog.SelectParts("Flange", null)).Take(values.Length).ToList();
            List<PropertyTableRow> rows = new List<PropertyTableRow>();
            for (int i = 0; i < values.Length; i++)
            {
                parts[i][property] = values[i];
                rows.Add(new PropertyTableRow { Part = parts[i] });
            }
            PropertyRowCustomComparer comparer = new PropertyRowCustomComparer();
            comparer.SortByPPP = new PartPortProperty(property, type, false, false, false, property, string.Empty);
            rows.Sort(comparer.Compare);
            return rows.Select(r => r.GetPropValueFromPPP(comparer.SortByPPP)).ToList();
        }
    }

    [Fact]
    public void AnIntegerColumnSortsByNumberWithUnsetValuesFirst()
    {
        Assert.Equal(new object[] { null, 9, 10 }, SortedValues("ConnectionPortCount", typeof(int), 10, null, 9));
    }

    [Fact]
    public void ATextColumnWithAnUnsetValueSorts()
    {
        Assert.Equal(new object[] { null, "A", "B" }, SortedValues("Manufacturer", typeof(string), "B", null, "A"));
    }
}
