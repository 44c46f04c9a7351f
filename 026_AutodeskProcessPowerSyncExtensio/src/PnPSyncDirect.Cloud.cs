using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.SyncExtension
{
    // The settings the cloud document service (044) gives a direct sync (see its UpdateLocalWorkspace).
    public partial class PnPSyncDirectAgentFilter
    {
        /// <summary>
        /// The client takes the server's changes: the differences of the synced set are collected and resolved whatever
        /// the direction (044's ClientToServer merge of a downloaded server database into the local one).
        /// </summary>
        public bool RollbackClient { get; set; }

        /// <summary>Whether the tables' schema (metadata) is synchronized too.</summary>
        public bool SynchronizeMetadata { get; set; } = true;

        /// <summary>Relationships of rows that did not change are collected too.</summary>
        public bool CollectRelationshipsForUnchangedRows { get; set; }

        /// <summary>Drawings outside the set whose rows did not change are updated too.</summary>
        public bool UpdateExternalUnchangedDrawings { get; set; }

        /// <summary>The relationships of the set are closed over (both ends taken in).</summary>
        public bool RelClosedSet { get; set; }
    }

    public partial class PnPSyncDirectProviderFilter
    {
        /// <summary>Rows are read from the database's persistent cache only.</summary>
        public bool UsePersistentCacheOnly { get; set; } = true;

        /// <summary>The drawing rows of the sync's set.</summary>
        public PnPRowIdArray DrawingRowIds { get; private set; }

        /// <summary>The link (relationship) rows of the sync's set.</summary>
        public PnPRowIdArray RelationshipRowIds { get; private set; }

        /// <summary>The data rows linked to the drawings.</summary>
        public PnPRowIdArray ObjectRowIds { get; private set; }

        /// <summary>Names the drawings of the set and the link and data rows CollectDrawingsRowIds found for them.</summary>
        public void SetupExtraInfo(PnPRowIdArray dwgids, PnPRowIdArray relrows, PnPRowIdArray rows)
        {
            DrawingRowIds = dwgids;
            RelationshipRowIds = relrows;
            ObjectRowIds = rows;
        }
    }
}
