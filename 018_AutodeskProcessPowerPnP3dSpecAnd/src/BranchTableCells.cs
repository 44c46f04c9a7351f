namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>A cell of the branch table grid by row and column (equal when both match, so it keys dictionaries).</summary>
    public class ControlIndex
    {
        public ControlIndex(int rowIndex, int colIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
        }

        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }

        public override bool Equals(object obj)
        {
            return obj is ControlIndex other && other.RowIndex == RowIndex && other.ColIndex == ColIndex;
        }

        public override int GetHashCode()
        {
            return RowIndex * 397 ^ ColIndex;
        }
    }

    /// <summary>What a branch table cell's text box carries: its branch and header sizes, its place and its text.</summary>
    public class ControlTag
    {
        public ControlTag(string branch, string header, int rowIndex, int colIndex, string text)
        {
            Branch = branch;
            Header = header;
            RowIndex = rowIndex;
            ColIndex = colIndex;
            Text = text;
        }

        public string Branch { get; private set; }
        public string Header { get; private set; }
        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }
        public string Text { get; set; }
    }

    /// <summary>A branch symbol the connection dialog offers, shown with its description.</summary>
    public class BranchFittingItem
    {
        public BranchFittingItem(string symbolName, string description)
        {
            SymbolName = symbolName;
            Description = description;
        }

        public string SymbolName { get; private set; }
        public string Description { get; private set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Description) ? SymbolName : SymbolName + " - " + Description;
        }
    }
}
