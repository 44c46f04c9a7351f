// Stand-in for the host task dialog's expandable details and window options (Autodesk.Windows.TaskDialog): kept as set.
namespace Autodesk.Windows
{
    public partial class TaskDialog
    {
        public string ExpandedText { get; set; } = string.Empty;
        public bool ExpandedByDefault { get; set; }
        public string CollapsedControlText { get; set; } = string.Empty;
        public bool CanBeMinimized { get; set; }
        public bool PositionRelativeToWindow { get; set; }
        public int Width { get; set; }
    }
}
