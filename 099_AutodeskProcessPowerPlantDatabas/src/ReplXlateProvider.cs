using System;
using System.Collections.Generic;

using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    /// <summary>
    /// Special translation provider that helps de-duplicate specific index
    /// values when running replication. For instance, in PnPPicklistValues, we simply
    /// cannot allow replication to add rows with matching Ids in different DBs.
    /// </summary>
    class ReplXLateProvider : IPnPSyncXlateProvider
    {
        internal ReplXLateProvider()
        {
            // Only the keys are used, for IsApplicable; the boolean values are never read.
            m_mtabset["PnPPicklistValues"] = false;
            m_mtabset["PnPDataLinks"] = false;
        }

        #region IPnPSyncXlateProvider Members

        /// <summary>
        /// Names the columns whose values are translated for the table, so rows coming from another
        /// copy get no clashing Id values; any other table gets an empty collection.
        /// </summary>
        System.Collections.Specialized.StringCollection IPnPSyncXlateProvider.GetColumns(string strTable)
        {
            System.Collections.Specialized.StringCollection cols = new System.Collections.Specialized.StringCollection();
            if (String.Compare(strTable, "PnPPicklistValues", StringComparison.OrdinalIgnoreCase) == 0)
            {
                cols.Add("PicklistId");
            }
            else if (String.Compare(strTable, "PnPDataLinks", StringComparison.OrdinalIgnoreCase) == 0)
            {
                cols.Add("RowId");
                cols.Add("DwgId");
            }
            return cols;
        }

        bool IPnPSyncXlateProvider.IsApplicable(string strTable)
        {
            return m_mtabset.ContainsKey(strTable);
        }

        #endregion

        /// <summary>
        /// Case-insensitive, matching the OrdinalIgnoreCase comparisons in GetColumns.
        /// </summary>
        Dictionary<string, bool> m_mtabset =
            new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
    }
}
