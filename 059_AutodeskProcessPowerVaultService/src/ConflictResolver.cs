/*
 * Base conflict resolver for syncing between a local and a master project. It carries both
 * projects, a Vault document server, a list of Related Drawings row ids and an optional set of
 * item GUIDs. Subclasses call IsValidItem to skip items outside that set and can override the
 * empty PreprocessConflicts hook. OnError stamps the failing conflict before the default handling
 * runs. The SyncHandler callback stays null until a caller assigns it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using WebSvcs=Autodesk.Connectivity.WebServices;
using MsSql = Microsoft.Data.SqlClient;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.VaultService
{
	/// <summary>
	/// ConflictResolver.
	/// </summary>
    /// 
    internal class ConflictResolver : PnPSyncDefaultConflictResolver
    {            
        protected Project                                           m_localPrj;     // local project association
        protected Project                                           m_masterPrj;    // master project association
        protected VaultDocumentServer                               m_docserver;    // Document server
        /// <summary>
        /// Created when the object is built; RowIds returns this same instance, so callers read or
        /// append to the resolver's own list.
        /// </summary>
        protected PnPRowIdArray                                     m_rowids = new PnPRowIdArray();  // list of rowids of Related Drawings rows touched 

        private Dictionary<Guid, bool> m_itemsset;
        protected SyncHandler m_syncHandler;

        public ConflictResolver(PnPSyncDirection dir, PnPSyncConflictResolution res, Project localPrj, Project masterPrj, VaultDocumentServer docserver, List<Guid> itemguids) : base(dir, res)
        {
            m_docserver = docserver;
            m_masterPrj = masterPrj;
            m_localPrj = localPrj; 
            // A null or empty list leaves m_itemsset null, which IsValidItem treats as no filter:
            // every item passes, not none.
            if(itemguids != null && itemguids.Count != 0)
            {
                m_itemsset = new Dictionary<Guid,bool>();
                foreach(Guid guid in itemguids)
                {
                    // Only the keys matter to IsValidItem, and assigning through the indexer lets
                    // a GUID repeated in the list pass without an exception.
                    m_itemsset[guid] = false;
                }
            }
            m_syncHandler = null;
        }

        public PnPRowIdArray RowIds
        {
            get { return m_rowids; }
        }
        protected virtual void PreprocessConflicts(PnPSyncConflicts conflicts, Project from, Project to, List<PnPSyncConflict> removeFiles, List<PnPSyncConflict> addFiles, List<PnPSyncConflict> updateFiles, List<PnPSyncConflict> removeFolder, List<PnPSyncConflict> addFolder, List<PnPSyncConflict> updateFolders, List<PnPSyncConflict> other)
        {
        }
        protected virtual bool IsValidItem(Guid id)
        {
            if (m_itemsset == null)
            {
                return true;
            }
            return m_itemsset.ContainsKey(id);
        }
        public SyncHandler SyncHandler
        {
            get { return m_syncHandler; }
            set { m_syncHandler = value; }
        }
        public override void OnError(PnPSyncConflict conflict, Exception error)
        {
            // The error and the SYNC_ERROR status are written onto the conflict before the base
            // handler runs, so the conflict itself carries the failure.
            conflict.Error = error;
            conflict.Status = PnPSyncConflict.SYNC_ERROR;
            base.OnError(conflict, error);
        }
    }


}
