/*
 * Scoped helper that hooks a target and a source DataLinksManager for one drawing sync and unhooks
 * them on Dispose. The constructor saves the target resolver's merge type, forces Planar and
 * subscribes four handlers. Dispose removes those handlers and restores the saved type, so it must
 * run once the sync ends. Conflict merging is forwarded to the optional SyncHandler callback,
 * whose cancel choice surfaces as Canceled. Blob writes pull in the drawing's metadata rows.
 * Target blob merges map each source P3dLineGroup row to the target row with the same Tag and
 * carry selected source properties across as overrides.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.VaultService
{
	/// <summary>
	/// SyncHandlerHelper.
	/// </summary>
    /// 
    internal class SyncHandlerHelper : IDisposable
    {
        /// <summary>
        /// Tables keyed by PnPDrawingGuid; AddDwgMetadataOnWriteBlob adds their matching rows to
        /// the set of rows being written.
        /// </summary>
        internal static string[] DwgMetadataTables = new string[] { "PnPAutoGenProperties", "PnPDrawingCustomProperties" };
        /// <summary>
        /// Line group properties copied from each mapped source row as overrides;
        /// CreatePropertyOverrides skips any name that fails to read or apply.
        /// </summary>
        private static string[] s_props = new string[] { "Service", "NominalSize", "NominalSpec", "InsulationThickness", "InsulationType", "Description", "Comment", "Locked", "LockedBy", "LockedTimestamp" };

        public SyncHandlerHelper(DataLinksManager target, DataLinksManager source, Autodesk.ProcessPower.ProjectManager.SyncType type, SyncHandler syncHandler = null)
        {
            m_dlmTarget = target;
            m_dlmSource = source;
            m_synchandler = syncHandler;
            m_type = type;
            m_bCanceled = false;
            // The previous merge type is kept so Dispose can put it back after Planar is forced
            // for the length of the sync.
            m_mergeType = m_dlmTarget.ConflictResolver.MergeType;
            m_dlmTarget.ConflictResolver.MergeType = DrawingBlobMergeType.Planar;

            m_dlmTarget.ConflictResolver.StartConflictMerging += new MergingConflictsEventHandler(StartConflictMerging);
            m_dlmTarget.DrawingEventOccurred += new DrawingEventHandler(AddDwgMetadataOnWriteBlob);
            // Both managers feed the same static handler, which uses the sender to find the
            // database to search.
            m_dlmSource.DrawingEventOccurred += new DrawingEventHandler(AddDwgMetadataOnWriteBlob);
            m_dlmTarget.BlobMerging += new BlobMergingEventHandler(TargetDatabaseMerging);
        }

        #region IDisposable Members

        public void Dispose()
        {
            m_dlmTarget.DrawingEventOccurred -= new DrawingEventHandler(AddDwgMetadataOnWriteBlob);
            m_dlmSource.DrawingEventOccurred -= new DrawingEventHandler(AddDwgMetadataOnWriteBlob);
            m_dlmTarget.BlobMerging -= new BlobMergingEventHandler(TargetDatabaseMerging);
            m_dlmTarget.ConflictResolver.MergeType = m_mergeType; //restore value
            m_dlmTarget.ConflictResolver.StartConflictMerging -= new MergingConflictsEventHandler(StartConflictMerging);
        }

        #endregion IDisposable Members

        public void StartConflictMerging(object sender, MergeConflictsEventArgs e)
        {
            if (m_synchandler != null)
            {
                VaultSyncConflictsResolution res = new VaultSyncConflictsResolution(e);
                m_synchandler(m_type, res);
                // Read after the callback so that a handler setting Cancel on the event args is
                // seen; it stays false when no handler is set.
                m_bCanceled = e.Cancel;
            }
        }

        public bool Canceled
        {
            get { return m_bCanceled; }
        }

        private static void AddDwgMetadataOnWriteBlob(object sender, DrawingEventArgs e)
        {
            // Handles the metadata tables. Handling datalinks would require much more work, even though the same tagglobal would be the common value used to map from one to the other once added in.

            if (e.Type != DrawingEventType.WriteBlobRowsToDatabase)
            {
                return;
            }

            DataLinksManager dlm = sender as DataLinksManager;
            if (dlm == null)
            {
                return;
            }
            // Rows are matched on the drawing's GUID, which passes through ToSQLLiteral before
            // going into the PnPDrawingGuid filter.
            string strguid = dlm.GetDrawingGuid(e.DwgId);
            string filter = string.Format("{0}={1}", "PnPDrawingGuid", PnPDatabase.ToSQLLiteral(strguid));
            PnPDatabase db = dlm.GetPnPDatabase();
            foreach (string tabname in DwgMetadataTables)
            {
                // Each table is checked for existence and for the PnPDrawingGuid column before
                // selecting, so a database lacking either is skipped rather than raising an error.
                if (db.Tables.Contains(tabname))
                {
                    PnPTable table = db.Tables[tabname];
                    if (table.Columns.Contains("PnPDrawingGuid"))
                    {
                        PnPRow[] rows = table.Select(filter);
                        if (rows != null)
                        {
                            foreach (PnPRow row in rows)
                            {
                                // Assigning through the indexer keeps each row id listed once,
                                // even if it is selected twice.
                                e.RowIdsSet[row.RowId] = 0;
                            }
                        }
                    }
                }
            }
        }

        private void TargetDatabaseMerging(object sender, DrawingBlobMergeEventArgs e)
        {
            // Currently just doing the Pipeline merge, in the future we could handle more blob merging depending on the merge type (3d, 2d, etc).
            // This merge will NOT occur if we are in planar mode, because even though there is a P3dLineGroup table, that should not be blob merge anyway.

            // if we have 3d pipelines we need to respect their property settings when merging the drawings. 
            if (m_dlmSource.GetPnPDatabase().Tables.Contains("P3dLineGroup"))
            {
                Merging3dLineGroups(e);
                return;
            }
        }

        /// <summary>
        /// Only Up, Down and Both syncs get line group fixups; other sync types leave the merge map
        /// untouched.
        /// </summary>
        private void Merging3dLineGroups(DrawingBlobMergeEventArgs e)
        {
            // Tie to AcMgd sync up/down
            if ((m_type != Autodesk.ProcessPower.ProjectManager.SyncType.Up) &&
                (m_type != Autodesk.ProcessPower.ProjectManager.SyncType.Down) &&
                (m_type != Autodesk.ProcessPower.ProjectManager.SyncType.Both))
            {
                return;
            }

            // Any exception here is caught and dropped. The map entries already added stay in
            // place, and the exception is not passed to the caller.
            try
            {
                PnPDatabase mergeddatabase = m_dlmTarget.GetPnPDatabase();
                PnPDatabase sourcedatabase = m_dlmSource.GetPnPDatabase();

                // apply a fixup to each P3dRouteLine row being mapped in the merge
                Dictionary<int, int> lines = CreatePipelineMapping();
                foreach (KeyValuePair<int,int> map in lines)
                {
                    // Each source row id maps to a MergeTarget built on the matching target row
                    // id; for example, source 12 matched to target 40 gives AddMapEntry(12,
                    // MergeTarget(40)).
                    MergeTarget mt = new MergeTarget(map.Value);
                    // apply solutionpath property overrides to the new row in the target drawing
                    PnPRow sourcerow = sourcedatabase.GetRow(map.Key);
                    CreatePropertyOverrides(sourcerow, mt);
                    e.AddMapEntry(map.Key, mt);
                }
            }
            catch(Exception)
            {
            }
        }

        private Dictionary <int, int> CreatePipelineMapping()
        {
            // source should already be populated at this point
            PnPDatabase sourcedatabase = m_dlmSource.GetPnPDatabase();
            PnPDatabase targetdatabase = m_dlmTarget.GetPnPDatabase();

            Dictionary<int, int> mapping = new Dictionary<int, int>();

            string filter = null;
            Dictionary<string, PnPRow> sourcetags = CollectSourceTags(out filter);
            // With no valid source tags there is nothing to match, so an empty map is returned
            // before the target is queried.
            if (sourcetags == null || sourcetags.Count == 0 || string.IsNullOrEmpty(filter))
            {
                return mapping;
            }

            // The target query reuses the IN filter built from the source tags, so only target
            // rows whose tag exists in the source come back.
            PnPRow[] targetrows = targetdatabase.Tables["P3dLineGroup"].Select(filter);
            foreach (PnPRow targetrow in targetrows)
            {
                string tag = Convert.ToString(targetrow["Tag"]);
                int targetid = targetrow.RowId;
                PnPRow sourcerow = null;
                if (sourcetags.TryGetValue(tag, out sourcerow))
                {
                    int sourceid = sourcerow.RowId;
                    // If several target rows share a tag, the last one selected wins for that
                    // source row.
                    mapping[sourceid] = targetid;
                }
            }
            return mapping;
        }

        private Dictionary<string, PnPRow> CollectSourceTags(out string filter)
        {
            PnPDatabase db = m_dlmSource.GetPnPDatabase();
            Dictionary<string, PnPRow> mapping = new Dictionary<string, PnPRow>();

            // The query already drops null and empty tags; IsValidTag checks again and also
            // rejects tags containing '?'.
            string selectstring = string.Format("{0} is not null and {1} <> ''", "Tag", "Tag");
            PnPRow[] rows = db.Tables["P3dLineGroup"].Select(selectstring);

            StringBuilder sb = new StringBuilder(1024);

            int count = 0;
            sb.Append(string.Format("{0} in (", "Tag"));
            filter = null;
            // Example: source tags L-1, L?2 and L-3 give the filter Tag in (a,b), where a and b
            // are the ToSQLLiteral forms of L-1 and L-3, and a map from those two tags to their
            // rows. If every tag is rejected, the filter is Tag in () and the map is empty.
            foreach (PnPRow row in rows)
            {
                string tag = Convert.ToString(row["Tag"]);
                if (!IsValidTag(tag))
                {
                    continue;
                }
                if (count > 0)
                {
                    sb.Append(",");
                }
                sb.Append(PnPDatabase.ToSQLLiteral(tag));
                // A repeated tag keeps its last row in the map but is appended to the filter each
                // time it appears.
                mapping[tag] = row;
                count++;
            }
            sb.Append(")");
            filter = sb.ToString();
            return mapping;
        }

        /// <summary>
        /// temporary workaround for the rogue question mark tags that seem to occur in some 3D pipe drawings.
        /// </summary>
        private bool IsValidTag(string tag)
        {
            if (string.IsNullOrEmpty(tag))
            {
                return false;
            }
            if (tag.Contains("?"))
            {
                return false;
            }
            return true;
        }

        // build and return a set property overrides for the given row.
        private void CreatePropertyOverrides(PnPRow sourcerow, MergeTarget target)
        {
            // A null source row adds no overrides.
            if (sourcerow == null)
            {
                return;
            }
            foreach (string p in s_props)
            {
                // Each property is tried on its own, so one that fails to read or apply does not
                // stop the rest.
                try
                {
			        object val = sourcerow[p];
                    target.AddValueOverride(p, val);
                }
                catch
                {
                }
            }
        }
        private DataLinksManager m_dlmTarget;
        private DataLinksManager m_dlmSource;
        private SyncType m_type;
        private SyncHandler m_synchandler;
        private bool m_bCanceled;
        private DrawingBlobMergeType m_mergeType;
    }
}
