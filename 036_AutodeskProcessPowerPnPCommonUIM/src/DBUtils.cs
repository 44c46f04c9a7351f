/*
 * Adds a column to a named table of a project's PnP database when it is missing, and uses that to
 * give the picklist table of the PnId and Piping project parts a boolean IsShared column.
 * VerifyAddIsSharedColumn looks up both parts and passes each one to VerifyAddTableColumn. That
 * method reports success both when the column already exists and when it has just been added.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using System.Diagnostics.CodeAnalysis;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public class DBUtils
    {
        private const string PickListTableName = "PnPPicklists";
        private const string IsSharedColumnName = "IsShared";

        /// <summary>
        /// Returns false for any missing argument, a missing database or table, or an exception
        /// while adding. A column that already has the name counts as success and is left as it is,
        /// whatever its type or length.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Security",
            "CA2100:Review SQL queries for security vulnerabilities",
            Justification = "This SQL query is internal to SQL database in memory in AutoCAD and there's no any outside source involved")]
        public static bool VerifyAddTableColumn(Project prj, string tableName, string colName, System.Type colType, int length, bool bCommit = true)
        {
            if (prj == null || string.IsNullOrEmpty(tableName)
                || string.IsNullOrEmpty(colName)
                || (System.Type)null == colType)
                return false;

            var db = prj.DataLinksManager.GetPnPDatabase();
            if (db == null)
                return false;

            PnPTable pnpPicklistTable = db.Tables[tableName];
            if (pnpPicklistTable == null)
                return false;

            if (pnpPicklistTable.Columns.Contains(colName))
                return true;

            try
            {
                var pnpCol = new PnPColumn(colName, colType, length);
                pnpPicklistTable.Columns.Add(pnpCol);
                // With bCommit false the new column is added, but AcceptSchemaChanges is not
                // called here, so committing is left to the caller.
                if (bCommit)
                    db.AcceptSchemaChanges();

                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Does nothing when the project has no parts. The default bCommit here is false, unlike in
        /// VerifyAddTableColumn, so by default neither added column is committed.
        /// </summary>
        public static void VerifyAddIsSharedColumn(PlantProject prj, bool bCommit = false)
        {
            if (prj == null || prj.ProjectParts == null || prj.ProjectParts.Count <= 0)
                return;

            var pnid = prj.ProjectParts["PnId"];
            var piping = prj.ProjectParts["Piping"];

            // Each part is checked on its own. A null part, or a part without the picklist table,
            // just yields false, and that result is ignored here.
            VerifyAddTableColumn(pnid, PickListTableName, IsSharedColumnName, typeof(bool), 0, bCommit);
            VerifyAddTableColumn(piping, PickListTableName, IsSharedColumnName, typeof(bool), 0, bCommit);
        }
    }
}
