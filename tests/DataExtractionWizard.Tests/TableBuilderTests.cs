/*
 * Checks TableBuilder.ComputeColumnWidths on a two-by-two table content whose first row is a
 * single cell merged over both columns.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DataExtractionWizard;
using Xunit;

namespace DataExtractionWizard.Tests
{
    public class TableBuilderTests
    {
        [Fact]
        public void ARowMergedAcrossColumnsWidensEveryColumnEvenly()
        {
            var db = new Database();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The style and the content are added to database dictionaries, so the style has
                // an object id for the content to refer to.
                var style = new TableStyle();
                ((DBDictionary)tr.GetObject(db.TableStyleDictionaryId, OpenMode.ForWrite)).SetAt("Standard", style);
                var content = new TableContent { TableStyleId = style.ObjectId };
                ((DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite)).SetAt("Content", content);
                content.SetSize(2, 2);
                content.SetValue(0, 0, "A title wider than both");
                content.MergeCells(CellRange.Create(null, 0, 0, 0, 1));
                content.SetValue(1, 0, "ab");
                content.SetValue(1, 1, "abcd");

                double[] widths = TableBuilder.ComputeColumnWidths(content);

                // The data row sets the columns (text 0.7 x height 0.18 a character, plus 5 margins of 0.06);
                // the merged title, wider than the two together, adds the same to each.
                double title = 23 * 0.126 + 0.3;
                // Traced: the title needs 23 × 0.126 + 0.3 = 3.198, and the data row alone gives
                // columns of 2 and 4 characters; sharing the rest evenly keeps their gap at 2 ×
                // 0.126 = 0.252, to six decimal places.
                Assert.Equal(title, widths[0] + widths[1], 6);
                Assert.Equal(2 * 0.126, widths[1] - widths[0], 6);
                tr.Commit();
            }
        }
    }
}
