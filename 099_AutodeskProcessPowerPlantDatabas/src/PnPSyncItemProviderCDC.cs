using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    /// <summary>
    /// The items of one side of a change data capture session. Rows and relationships go through
    /// the base provider; tag registry entries and metadata go through the CDC provider. It also
    /// keeps the nozzle mapping: a nozzle tag carries its owner's row id ("N1_42" is nozzle N1 on
    /// owner 42, the owner being the AssetOwnership relationship's Owner role), so a nozzle tag
    /// copied to the other database is re-keyed to that database's owner id.
    /// </summary>
    public class PnPSyncItemProviderCDC : PnPSyncItemProvider
    {
        private PnPSyncProviderCDC m_cdcprovider;

        /// <summary>
        /// This side's nozzle row id to (row id, owner id) of the same nozzle on the other side.
        /// </summary>
        private Dictionary<int, Tuple<int, int>> m_nozzleOther = new Dictionary<int, Tuple<int, int>>();

        public PnPSyncItemProviderCDC(PnPSyncProviderCDC provider)
            : base(provider)
        {
            m_cdcprovider = provider;
        }

        public PnPSyncProviderCDC CDCSyncProvider
        {
            get { return m_cdcprovider; }
        }

        #region IPnPSyncItemProvider

        public override IPnPSyncItem GetItem(PnPSyncId id, bool bByGuid)
        {
            if (id is PnPTagSyncId)
            {
                return m_cdcprovider.GetTagItem((PnPTagSyncId)id);
            }
            if (id is PnPMetadataSyncId)
            {
                return m_cdcprovider.GetMetadataItem((PnPMetadataSyncId)id);
            }
            return base.GetItem(id, bByGuid);
        }

        public override PnPSyncId InsertItem(IPnPSyncItem item, Dictionary<string, object> overrides, bool bNewGuid)
        {
            if (item is PnPTagSyncId)
            {
                InsertTag((PnPTagSyncId)item);
                return item.SyncId;
            }
            if (item is PnPMetadataSyncItem)
            {
                return m_cdcprovider.InsertMetadataItem((PnPMetadataSyncItem)item);
            }
            return base.InsertItem(item, overrides, bNewGuid);
        }

        public override void UpdateItem(IPnPSyncItem src, IPnPSyncItem dst)
        {
            if (src is PnPMetadataSyncItem)
            {
                m_cdcprovider.UpdateMetadataItem((PnPMetadataSyncItem)src, dst as PnPMetadataSyncItem);
                return;
            }
            base.UpdateItem(src, dst);
        }

        public override void DeleteItem(PnPSyncId id, bool bByGuid)
        {
            if (id is PnPTagSyncId)
            {
                DeleteTag((PnPTagSyncId)id);
                return;
            }
            if (id is PnPMetadataSyncId)
            {
                m_cdcprovider.DeleteMetadataItem((PnPMetadataSyncId)id);
                return;
            }
            base.DeleteItem(id, bByGuid);
        }

        #endregion

        #region tags

        public void InsertTag(PnPTagSyncId tagid)
        {
            m_cdcprovider.InsertTag(tagid);
        }

        public void DeleteTag(PnPTagSyncId tagid)
        {
            m_cdcprovider.DeleteTag(tagid);
        }

        public void DeleteTagById(PnPTagSyncId tagid)
        {
            m_cdcprovider.DeleteTagById(tagid);
        }

        /// <summary>
        /// Marks the row's tag as not valid by ending it in "?", the form a tag without a valid
        /// value takes, so the row shows up for re-tagging.
        /// </summary>
        public void InvalidateTag(int rowid)
        {
            PnPRow row = GetPnPRow(rowid);
            if (row == null || !row.Table.AllColumns.Contains("Tag") || row.IsNull("Tag"))
            {
                return;
            }
            string tag = row["Tag"] as string;
            if (!string.IsNullOrEmpty(tag) && !tag.EndsWith("?"))
            {
                row["Tag"] = tag + "?";
            }
        }

        public PnPRow GetPnPRow(int rowid)
        {
            return m_cdcprovider.Database.GetRow(rowid);
        }

        #endregion

        #region nozzles

        /// <summary>
        /// True when the table is the nozzle table or one derived from it.
        /// </summary>
        public bool IsNozzle(string tableName)
        {
            PnPDatabase db = m_cdcprovider.Database;
            if (string.IsNullOrEmpty(tableName) || !db.Tables.Contains(tableName))
            {
                return false;
            }
            return db.Tables[tableName].IsKindOf("Nozzle");
        }

        /// <summary>
        /// True when the tag belongs to a nozzle row of this database.
        /// </summary>
        public bool IsNozzleTag(PnPTagSyncId tagid)
        {
            PnPRow row = GetPnPRow(tagid.RefRowId);
            return row != null && IsNozzle(row.Table.Name);
        }

        /// <summary>
        /// The row id and owner id in this database of the nozzle with that row guid, or null when
        /// this database has no such row.
        /// </summary>
        public Tuple<int, int> GetNozzleOwnerId(Guid rowGuid)
        {
            PnPDatabase db = m_cdcprovider.Database;
            foreach (PnPTable table in db.Tables)
            {
                foreach (PnPRow row in table.Rows)
                {
                    if (row.RowGuid == rowGuid && db.GetRow(row.RowId) != null)
                    {
                        return new Tuple<int, int>(row.RowId, GetOwnerId(row.RowId));
                    }
                }
            }
            return null;
        }

        public void AddNozzleIdWithOther(int rowid, Tuple<int, int> other)
        {
            m_nozzleOther[rowid] = other;
        }

        public Tuple<int, int> FindNozzleIdOther(int rowid)
        {
            Tuple<int, int> other = null;
            m_nozzleOther.TryGetValue(rowid, out other);
            return other;
        }

        /// <summary>
        /// The nozzle tag with its owner id replaced by ownerId. With -1 the tag's owner id is
        /// mapped into this database. Null when the tag carries no owner id or the owner is not
        /// mapped.
        /// </summary>
        public PnPTagSyncId MakeMappedNozzleTag(PnPTagSyncId tagid, int ownerId)
        {
            int pos = tagid.Tag.LastIndexOf('_');
            int oldOwner;
            if (pos < 0 || !int.TryParse(tagid.Tag.Substring(pos + 1), out oldOwner))
            {
                return null;
            }
            if (ownerId == -1)
            {
                ownerId = m_cdcprovider.GetMappedId(oldOwner);
            }
            if (ownerId <= 0)
            {
                return null;
            }
            return new PnPTagSyncId(string.Format("{0}_{1}", tagid.Tag.Substring(0, pos), ownerId), tagid.RowId, tagid.RefRowId);
        }

        private int GetOwnerId(int rowid)
        {
            PnPDatabase db = m_cdcprovider.Database;
            if (!db.RelationshipTypes.Contains("AssetOwnership"))
            {
                return -1;
            }
            int[] owners = db.RelationshipTypes["AssetOwnership"].FindRelatedRows(new KeyValuePair<string, int>("Owned", rowid), "Owner");
            return owners.Length > 0 ? owners[0] : -1;
        }

        #endregion
    }
}
