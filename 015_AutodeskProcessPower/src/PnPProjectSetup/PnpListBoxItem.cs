namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>A report listed in the report dialogs: the text shown, its internal name and its query file.</summary>
    public class PnpListBoxItem
    {
        public string ItemText { get; set; } = string.Empty;

        public string InternalName { get; set; } = string.Empty;

        public string FileName { get; set; } = string.Empty;

        /// <summary>Whether the report is one of the standard ones, which can't be deleted.</summary>
        public bool m_bStandardQuery;

        public override string ToString()
        {
            return ItemText;
        }
    }
}
