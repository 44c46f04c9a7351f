using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    // A class property's mapping to an external database column: an entry of the column map of a reference of the
    // part database's external database manager whose referencing table is the class's table.
    public static partial class XDBUtils
    {
        /// <summary>Whether the property of the class is mapped to an external database column.</summary>
        public static bool IsExistingPropertyMapped(Project prj, PnPTable table, string propertyName)
        {
            return MappingsOf(prj, table, propertyName).Any();
        }

        /// <summary>Removes the mappings of a (virtual) property of the class.</summary>
        public static void RemoveMapping(Project prj, PnPTable table, string propertyName)
        {
            foreach (var mapping in MappingsOf(prj, table, propertyName).ToList())
                mapping.Key.ColumnMap.Remove(mapping.Value);
        }

        /// <summary>Removes the mappings of a property the class's table holds as a column.</summary>
        public static void RemoveMappingForExistingProperty(Project prj, PnPTable table, string propertyName)
        {
            RemoveMapping(prj, table, propertyName);
        }

        private static IEnumerable<KeyValuePair<PnPXDbReference, PnPXDbColumnMapEntry>> MappingsOf(Project prj, PnPTable table, string propertyName)
        {
            PnPDatabase db = prj == null || prj.DataLinksManager == null ? null : prj.DataLinksManager.GetPnPDatabase();
            PnPXDbReferenceManager mgr = db == null ? null : db.XDbReferenceManager;
            if (mgr == null || mgr.References == null || table == null || string.IsNullOrEmpty(propertyName))
                yield break;
            foreach (PnPXDbReference reference in mgr.References)
            {
                if (reference.Referencing == null || string.Compare(reference.Referencing.TableName, table.Name, StringComparison.OrdinalIgnoreCase) != 0)
                    continue;
                foreach (PnPXDbColumnMapEntry entry in reference.ColumnMap)
                {
                    if (string.Compare(entry.LocalColumn, propertyName, StringComparison.OrdinalIgnoreCase) == 0)
                        yield return new KeyValuePair<PnPXDbReference, PnPXDbColumnMapEntry>(reference, entry);
                }
            }
        }
    }
}
