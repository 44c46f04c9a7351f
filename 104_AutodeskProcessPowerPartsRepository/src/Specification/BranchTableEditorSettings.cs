namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    /// <summary>How a branch table cell shows the fittings it holds.</summary>
    public enum DisplayBranchCellsStyle
    {
        DisplayFirstPartOnly,
        Display3DView,
        StackedVertically,
        ALL,
        IMPLIED
    }

    /// <summary>Where the branch table shows its legend notes (the setup dialog's combo lists them in this order).</summary>
    public enum DisplayLegendNotesType
    {
        TopLeft,
        TopRight
    }

    /// <summary>The branch table editor's layout settings a spec keeps.</summary>
    public class BranchTableEditorSettings
    {
        public DisplayBranchCellsStyle DisplayBranchCellsStyle { get; set; }
        public DisplayLegendNotesType DisplayLegendNotesType { get; set; }
        public string HorizontalAxisTitle { get; set; }
        public string VerticalAxisTitle { get; set; }
        public bool IsDisplayCellShaded { get; set; }
        public string LegendNotes { get; set; }
    }

    public partial class SpecSheetSettings
    {
        public BranchTableEditorSettings BranchTableEditorSettings { get; set; }

        /// <summary>The long description styles (by name) the spec gives its part families and its part sizes.</summary>
        public string LongDescPartFamilyStyle { get; set; }
        public string LongDescPartSizeStyle { get; set; }
    }
}
