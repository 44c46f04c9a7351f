/*
 * Carries one dimension anchor: its name, filter name, filter expression and whether it already
 * exists. The parameterless constructor starts every member empty or false except FilterName,
 * which stays null.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class AnchorInfo
    {
        public string AnchorName { get; set; }
        public string FilterName { get; set; }
        public string Filter { get; set; }
        public bool Existing { get; set; }

        public AnchorInfo()
        {
            AnchorName = string.Empty;
            Filter = string.Empty;
            Existing = false;
        }

        public AnchorInfo(string anchorName, string fitlerName, string filter, bool bExisting = false)
        {
            AnchorName = anchorName;
            FilterName = fitlerName;
            Filter = filter;
            Existing = bExisting;
        }
    }
}
