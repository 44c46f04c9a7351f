using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnP3dContentMgd
{
    /// <summary>A subclass of a piping class: its class name (GlobalName) and the name shown (LocalName).</summary>
    public class P3dSubType
    {
        public P3dSubType(string globalName, string localName)
        {
            GlobalName = globalName;
            LocalName = localName;
        }

        public string GlobalName { get; }
        public string LocalName { get; }
    }

    /// <summary>The piping classes of the current project (the Piping part's data model).</summary>
    public static class PnP3dPipingClass
    {
        /// <summary>
        /// The classes derived from the class (and from theirs), when the class is one of the base class's; empty
        /// without a Piping project or such a class. The local name is the class name with spaces between its words.
        /// </summary>
        public static List<P3dSubType> getClassSubtypes(string className, string baseClassName)
        {
            List<P3dSubType> result = new List<P3dSubType>();
            ProjectManager.Project piping = PlantApplication.ProjectPart("Piping");
            PnPDatabase db = piping?.DataLinksManager?.GetPnPDatabase();
            PnPTable table = db?.Tables[className];
            if (table == null || !IsOf(table, baseClassName))
                return result;
            Add(db, table, result);
            return result;
        }

        private static bool IsOf(PnPTable table, string baseClassName)
        {
            for (PnPTable t = table; t != null; t = t.BaseTable)
            {
                if (string.Equals(t.Name, baseClassName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        private static void Add(PnPDatabase db, PnPTable table, List<P3dSubType> result)
        {
            foreach (string name in table.DerivedTables)
            {
                PnPTable derived = db.Tables[name];
                result.Add(new P3dSubType(name, System.Text.RegularExpressions.Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])", " ")));
                if (derived != null)
                    Add(db, derived, result);
            }
        }
    }
}
