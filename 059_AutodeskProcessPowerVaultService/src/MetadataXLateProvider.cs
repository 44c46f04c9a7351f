/*
 * Sync translation provider that applies only to the PnPPicklistValues table, matched
 * case-insensitively. For that table it reports PicklistId as the column to translate; any other
 * table gets an empty column list.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.VaultService
{
	/// <summary>
	/// MetadataXLateProvider.
	/// </summary>
    /// 
    internal class MetadataXLateProvider : IPnPSyncXlateProvider
    {
        internal MetadataXLateProvider()
        {
            m_mtabset["PnPPicklistValues"] = false;
        }

        #region IPnPSyncXlateProvider Members

        StringCollection IPnPSyncXlateProvider.GetColumns(string strTable)
        {
            StringCollection cols = new StringCollection();
            if (string.Compare(strTable, "PnPPicklistValues", StringComparison.OrdinalIgnoreCase) == 0)
            {
                cols.Add("PicklistId");
            }
            return cols;
        }
        bool IPnPSyncXlateProvider.IsApplicable(string strTable)
        {
            return m_mtabset.ContainsKey(strTable);
        }

        #endregion

        /// <summary>
        /// The OrdinalIgnoreCase comparer lets IsApplicable match any casing of the table name;
        /// only the keys are read.
        /// </summary>
        private Dictionary<string, bool> m_mtabset = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
    }
}
