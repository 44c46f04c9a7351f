namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>How a usage record is logged: as it is, or with the view (its category) named.</summary>
    public enum PnPCIPDisplayMode
    {
        Default,
        WithViewName
    }

    public partial class PnPCIPWayPoint
    {
        /// <summary>Categories and state of the 3D spec viewer's way points.</summary>
        public const string s_SpecViewer = "SpecViewer";
        public const string s_Catalog = "Catalog";
        public const string s_FilesState = "FilesState";

        public void AddAttribute(string state, string attribute, bool value)
        {
            AddAttribute(state, attribute, value ? "true" : "false");
        }

        public void LogCIP(PnPCIPDisplayMode mode)
        {
            if (mode == PnPCIPDisplayMode.WithViewName)
                AddAttribute("View", "Name", m_category);
            LogCIP();
        }
    }
}
