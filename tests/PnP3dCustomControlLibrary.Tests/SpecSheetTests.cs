/*
 * Checks SpecHelper.FetchSpecRows. Each test makes a spec with SpecFile.Make, opens it, and may
 * change its settings, notes or priorities before fetching the rows. Describe flattens the rows
 * into one string so that the whole sheet layout can be compared at once.
 */
using System.Collections;
using System.Linq;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Xunit;

public class SpecSheetTests
{
    /// <summary>
    /// Family A pipes at 2, 6 and 4 collapse to one row with the range 2" - 6". Elbow families B (2
    /// and 4) and C (4) both offer 4", which is what the conflict checks rest on.
    /// </summary>
    private static readonly object[] Parts =
    {
        "Pipe", "A", "Pipe, Seamless", 2, "Pipe", "A", "Pipe, Seamless", 6, "Pipe", "A", "Pipe, Seamless", 4,
        "Elbow", "C", "Elbow 90 SR", 4, "Elbow", "B", "Elbow 90 LR", 2, "Elbow", "B", "Elbow 90 LR", 4,
    };

    /// <summary>
    /// A normal row becomes "LongDesc Size PartPriority". A special row becomes "kind:text". The
    /// rows are joined with "|".
    /// </summary>
    private static string Describe(ArrayList rows)
    {
        return string.Join("|", rows.Cast<SpecSheetEditorRow>().Select(r => r.SpecialRow == SpecialRowType.eNormalRow
            ? r.LongDesc + " " + r.Size + " " + r.PartPriority : r.SpecialRow + ":" + r.Text));
    }

    [Fact]
    public void SpecSheetListsCategoriesClassesAndFamiliesWithTheirSizeRange()
    {
        string file = SpecFile.Make(Parts);
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(file))
        {
            ArrayList rows = SpecHelper.FetchSpecRows(file, spec);
            // Fittings comes before Pipe. Both elbow families are marked eConflict because they
            // share 4", and the single pipe family is eNoConflict.
            Assert.Equal("eHeader:|eTypeSeperator:Fittings|eClassSeperator:Elbow|Elbow 90 LR 2\" - 4\" eConflict|Elbow 90 SR 4\" eConflict"
                + "|eTypeSeperator:Pipe|eClassSeperator:Pipe|Pipe, Seamless 2\" - 6\" eNoConflict", Describe(rows));
            // The order the sheet was sorted in is saved with the settings.
            Assert.Equal(new[] { "Fittings/Elbow", "Pipe/Pipe" }, spec.SpecSettings.ClassOrder.Select(o => o.Category + "/" + o.ClassName));
        }
    }

    [Fact]
    public void CategoryResumedAfterAnotherTypeKeepsItsClasses()
    {
        // Types are read in name order: Elbow (Fittings), Pipe (Pipe), then Tee (Fittings again).
        string file = SpecFile.Make("Elbow", "B", "Elbow 90 LR", 2, "Pipe", "A", "Pipe, Seamless", 2, "Tee", "T", "Tee Straight", 2);
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(file))
        {
            Assert.Equal("eHeader:|eTypeSeperator:Fittings|eClassSeperator:Elbow|Elbow 90 LR 2\" eNoConflict|eClassSeperator:Tee|Tee Straight 2\" eNoConflict"
                + "|eTypeSeperator:Pipe|eClassSeperator:Pipe|Pipe, Seamless 2\" eNoConflict", Describe(SpecHelper.FetchSpecRows(file, spec)));
        }
    }

    [Fact]
    public void SavedClassOrderPutsItsCategoryFirst()
    {
        string file = SpecFile.Make(Parts);
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(file))
        {
            // A saved Pipe/Pipe order moves its category to the top. Row 0 is the header, 1 is the
            // Pipe type row, 2 the Pipe class row, 3 the pipe family row, and 4 is Fittings.
            spec.SpecSettings.ClassOrder.Add(new SpecSheetClassOrderItem("Pipe", "Pipe"));
            ArrayList rows = SpecHelper.FetchSpecRows(file, spec);
            Assert.Equal("Pipe", ((SpecSheetEditorRow)rows[1]).Text);
            Assert.Equal("Fittings", ((SpecSheetEditorRow)rows[4]).Text);
        }
    }

    [Fact]
    public void UngroupedSheetHasNoCategoryRowsAndHiddenClassHasAnEmptySeparator()
    {
        string file = SpecFile.Make(Parts);
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(file))
        {
            // Turning grouping off removes the category rows, and hiding Pipe keeps only a
            // separator row for that class.
            spec.SpecSettings.SpecSheetGrouping = PartGrouping.eNone;
            spec.SpecSettings.HiddenNames.Add("Pipe");
            ArrayList rows = SpecHelper.FetchSpecRows(file, spec);
            Assert.DoesNotContain(rows.Cast<SpecSheetEditorRow>(), r => r.SpecialRow == SpecialRowType.eTypeSeperator);
            // Single requires exactly one special row for the hidden class, and that row must be
            // an empty separator.
            Assert.Equal(SpecialRowType.eEmptySeperator, rows.Cast<SpecSheetEditorRow>().Single(r => r.ClassName == "Pipe" && r.SpecialRow != SpecialRowType.eNormalRow).SpecialRow);
        }
    }

    [Fact]
    public void ClassNotesFollowTheClassRowAndAPreferredFamilyResolvesTheConflict()
    {
        string file = SpecFile.Make(Parts);
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(file))
        {
            spec.Notes.Add(new SpecNote("Elbow", "Use LR where possible"));
            // Marking family B as preferred at 4" turns both elbow rows from eConflict into
            // eConflictResolved. The note row follows the Elbow class row.
            spec.PartPriorities.SetPreferred("Elbow", new NominalDiameter(NominalDiameter.Imperial, 4), "B");
            string sheet = Describe(SpecHelper.FetchSpecRows(file, spec));
            Assert.Contains("eClassSeperator:Elbow|eNotes:Use LR where possible|Elbow 90 LR 2\" - 4\" eConflictResolved|Elbow 90 SR 4\" eConflictResolved", sheet);
        }
    }

    [Fact]
    public void FileDetailsRowComesFirstWhenAsked()
    {
        string file = SpecFile.Make(Parts);
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(file))
        {
            // With the third argument false, a file details row comes before everything else.
            ArrayList rows = SpecHelper.FetchSpecRows(file, spec, false);
            Assert.Equal(SpecialRowType.eFileDetails, ((SpecSheetEditorRow)rows[0]).SpecialRow);
            Assert.Equal("Spec name: CS150", ((SpecSheetEditorRow)rows[0]).Text);
        }
    }
}
