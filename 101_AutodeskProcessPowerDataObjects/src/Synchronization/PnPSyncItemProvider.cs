/*
 * Adapts one sync provider to the item interface the resolvers use: reads pass straight through,
 * while inserts and updates pick the provider overload by the item's runtime type.
 */
namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// The items of one sync provider's database, read and written through that provider.
    /// </summary>
    public class PnPSyncItemProvider : IPnPSyncItemProvider
    {
        private PnPSyncProvider m_provider;

        public PnPSyncItemProvider(PnPSyncProvider provider)
        {
            m_provider = provider;
        }

        public IPnPSyncProvider SyncProvider
        {
            get { return m_provider; }
        }

        public virtual IPnPSyncItem GetItem(PnPSyncId id, bool bByGuid)
        {
            return m_provider.GetItem(id, bByGuid);
        }

        public virtual PnPSyncId InsertItem(IPnPSyncItem item, Dictionary<string, object> overrides, bool bNewGuid)
        {
            // Any item that is not a relationship is cast to a table item, so another IPnPSyncItem
            // type throws InvalidCastException.
            if (item is PnPSyncRelationshipItem)
                return m_provider.Insert((PnPSyncRelationshipItem)item, overrides, bNewGuid);
            return m_provider.Insert((PnPSyncTableItem)item, overrides, bNewGuid);
        }

        /// <summary>
        /// Inserts the item with its own values and GUID.
        /// </summary>
        public PnPSyncId InsertItem(IPnPSyncItem item)
        {
            return InsertItem(item, null, false);
        }

        public virtual void UpdateItem(IPnPSyncItem src, IPnPSyncItem dst)
        {
            // A relationship is updated by the destination's sync id; a table row needs both
            // items, so dst must then be a table item too.
            if (src is PnPSyncRelationshipItem)
                m_provider.Update((PnPSyncRelationshipItem)src, dst.SyncId);
            else
                m_provider.Update((PnPSyncTableItem)src, (PnPSyncTableItem)dst);
        }

        /// <summary>
        /// Deletes by GUID unless the caller asks otherwise.
        /// </summary>
        public virtual void DeleteItem(PnPSyncId id)
        {
            DeleteItem(id, true);
        }

        public virtual void DeleteItem(PnPSyncId id, bool bByGuid)
        {
            // An id that is not a database id has no row to delete, so the call does nothing.
            PnPSyncDbId dbId = id as PnPSyncDbId;
            if (dbId != null)
                m_provider.Delete(dbId, bByGuid);
        }
    }
}
