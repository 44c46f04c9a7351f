/*
 * Finds the cross-database references tied to one table of the current project part's database,
 * splits them into extensions and ordinary references, and lists or reloads the ordinary ones.
 * GetTableReferences is the common base that every other method calls. When the reference manager
 * reports a new XDb, the references come from the project reference instead of the manager's own
 * collection. Both reload methods catch and drop every exception, so callers get no failure
 * signal.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPDataManager;
using System;
using System.Linq;
using DbTableReferences = System.Collections.Generic.List<Autodesk.ProcessPower.DataObjects.PnPXDbReference>;
using RefNames = System.Collections.Generic.List<string>;

namespace Autodesk.ProcessPower.DataGrid
{
    public class XDbReferenceLoader
    {
        /// <summary>
        /// An empty name list also counts as false, which happens when every reference of the table
        /// is an extension.
        /// </summary>
        public static bool HasReloadXRefs(PnPDataManager.PnPDataManager dm, string tableName) 
        {
            RefNames xrefNames = GetReloadRefNames(dm, tableName);
            if (xrefNames == null || xrefNames.Count == 0) 
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null, not an empty list, when the manager is null, the name is empty, the
        /// database is missing, the table is absent, or no reference collection exists.
        /// </summary>
        internal static DbTableReferences GetTableReferences(PnPDataManager.PnPDataManager dm, string tableName) 
        {
            if (dm == null || string.IsNullOrEmpty(tableName)) 
            {
                return null;
            }

            var db = dm.CurrentProjectPart.DataLinksManager.GetPnPDatabase();
            if (db == null || !db.Tables.Contains(tableName)) 
            {
                return null;
            }

            var dbRefsCollection = db.XDbReferenceManager.References;
            if (db.XDbReferenceManager.IsNewXDb) 
            {
                // If there is no project reference, this is null and the method returns null
                // below.
                dbRefsCollection = db.XDbReferenceManager.ProjectReference?.References;
            }

            var tbl = db.Tables[tableName];
            // Keeps only references whose referencing table name passes tbl.IsKindOf.
            var tableRefs = dbRefsCollection?.Where(x => tbl.IsKindOf(x.Referencing.TableName));
            if (tableRefs == null)
            {
                return null;
            }

            return tableRefs.ToList();
        }

        /// <summary>
        /// Returns null when the table has no references; otherwise the extension references, which
        /// may be an empty list.
        /// </summary>
        internal static DbTableReferences GetExtensions(PnPDataManager.PnPDataManager dm, string tableName)
        {
            var tableRefs = GetTableReferences(dm, tableName);
            if (tableRefs == null || tableRefs.Count <= 0)
            {
                return null;
            }

            // Select all extensions
            var extensions = tableRefs?.Where(x => x.IsExtension); // Extensions
            if (extensions == null)
            {
                return null;
            }
            return extensions.ToList();
        }

        /// <summary>
        /// Returns null when the table has no references; otherwise the names of the non-extension
        /// references, which is an empty list if all are extensions.
        /// </summary>
        public static RefNames GetReloadRefNames(PnPDataManager.PnPDataManager dm, string tableName)
        {
            var tableRefs = GetTableReferences(dm, tableName);
            if (tableRefs == null || tableRefs.Count == 0) 
            {
                return null;
            }

            var refsNoExt = tableRefs?.Where(tr => !tr.IsExtension); // Referenced filtering-out extensions
            if (refsNoExt == null)
            {
                return null;
            }

            // Build up List with reference names
            var refNames = refsNoExt?.Select(r => r.Name);
            if (refNames == null) 
            {
                return null;
            }
            return refNames.ToList();
        }

        public static void ReloadXDbReference(PnPDataManager.PnPDataManager dm, string tableName, string xRefName)
        {
            try
            {
                var tableRefs = GetTableReferences(dm, tableName);
                // Takes the first non-extension reference whose name matches while ignoring case;
                // with no match, nothing is filled.
                var refNoExtToReload = tableRefs?.Where(r => !r.IsExtension && string.Compare(r.Name, xRefName, StringComparison.OrdinalIgnoreCase) == 0)?.FirstOrDefault(); // Referenced filtering-out extensions
                refNoExtToReload?.Fill();
            } 
            catch
            {

            }
        }

        public static void ReloadAllXDbReferences(PnPDataManager.PnPDataManager dm, string tableName)
        {
            try
            {
                var tableRefs = GetTableReferences(dm, tableName);
                if (tableRefs == null) return;

                var refsNoExt = tableRefs?.Where(tr => !tr.IsExtension); // Referenced filtering-out extensions
                if (refsNoExt == null) return;

                // The catch sits outside this loop, so if one Fill throws, the remaining
                // references are skipped.
                refsNoExt.ToList()?.ForEach(r =>
                {
                    r.Fill();
                });
            }
            catch
            {
                // fail gracefully, XREF reload is best effort
            }
        }
    }
}
