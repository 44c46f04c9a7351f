using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PersistentObjects.Piping
{
    public static class Utils
    {
        /// <summary>
        /// An acquisition source ("Class.Property") as the user knows it: the class's and the property's display names in
        /// the project's P&amp;ID part. Project and drawing properties, and names the part doesn't know, stay as they are.
        /// </summary>
        public static string GetAcqDisplayName(string acquisition, PlantProject project)
        {
            int dot = acquisition == null ? -1 : acquisition.IndexOf('.');
            Project part = project == null || !project.ProjectParts.Contains("PnId") ? null : project.ProjectParts["PnId"];
            PnPDatabase db = part == null ? null : part.CacheDatabase;
            if (dot <= 0 || db == null)
                return acquisition;
            string className = acquisition.Substring(0, dot);
            string propertyName = acquisition.Substring(dot + 1);
            if (!db.Tables.Contains(className))
                return acquisition;
            PnPTable table = db.Tables[className];
            return part.GetClassDisplayName(className) + "." + part.GetColumnDisplayName(table, propertyName);
        }
    }
}
