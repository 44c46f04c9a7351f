using System;
using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dDataLinks
{
    public partial class DataLinksManager3d
    {
        private const string LineGroupTable = "P3dLineGroup";
        private const string LockedProperty = "Locked";
        private const string LockedTimestampProperty = "LockedTimestamp";

        /// <summary>Whether the line group row (P3dLineGroup) is locked: its Locked value is true.</summary>
        public bool IsLineGroupLocked(int rowId)
        {
            PnPRow row = m_manager.GetPnPDatabase().GetRow(rowId);
            return row != null && row.Table.AllColumns.Contains(LockedProperty) && !row.IsNull(LockedProperty) && Convert.ToBoolean(row[LockedProperty]);
        }

        /// <summary>Locks or unlocks the line group row; with stamp, the time of the change (ticks) goes to LockedTimestamp.</summary>
        public void LockLineGroup(int rowId, bool locked, bool stamp)
        {
            StringCollection names = new StringCollection { LockedProperty };
            StringCollection values = new StringCollection { locked.ToString() };
            if (stamp)
            {
                names.Add(LockedTimestampProperty);
                values.Add(DateTime.UtcNow.Ticks.ToString());
            }
            m_manager.SetProperties(rowId, names, values);
        }

        /// <summary>The units the project's part sizes are in: those of the first part in the cache that has a size.</summary>
        public Units NDUnits
        {
            get
            {
                PnPDatabase db = m_manager.GetPnPDatabase();
                if (db.Tables.Contains(PartsRepository.PartsRepository.EngineeringItemsTable) && db.Tables[PartsRepository.PartsRepository.EngineeringItemsTable].AllColumns.Contains("NominalUnit"))
                {
                    foreach (PnPRow row in db.Tables[PartsRepository.PartsRepository.EngineeringItemsTable].Select("NominalUnit IS NOT NULL"))
                        return new NominalDiameter(row["NominalUnit"] as string, 0).EUnits;
                }
                return Units.Any;
            }
        }
    }
}
