namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// The pair of changes behind a conflict (client change / server change). The t-names are the
    /// change pairs; the ConflictClientPk...ServerPk... names are the same values as the resolvers
    /// read them.
    /// </summary>
    public enum PnPSyncConflictType
    {
        PNP_SYNC_CONFLICT_NOT_CONFLICT = 0,
        /// <summary>modified on both sides</summary>
        t1 = 1,
        ConflictClientPkUpdateServerPkUpdate = t1,
        /// <summary>added on both sides</summary>
        t2 = 2,
        ConflictClientPkInsertServerPkInsert = t2,
        /// <summary>deleted on both sides: nothing to do</summary>
        t3 = 3,
        /// <summary>deleted on the client, added or changed on the server</summary>
        t4 = 4,
        ConflictDelete = t4,
        ConflictClientPkDeleteServerPkUpdate = t4,
        /// <summary>added or changed on the client, deleted on the server</summary>
        t5 = 5,
        ConflictClientPkUpdateServerPkDelete = t5,
        /// <summary>deleted on the client only</summary>
        t8 = 8,
        ConflictClientPkDelServerPkNone = t8,
        /// <summary>deleted on the server only</summary>
        t9 = 9,
        ConflictClientPkNoneServerPkDel = t9,
        /// <summary>added on the client only</summary>
        t10 = 10,
        AddToClient = t10,
        ConflictClientPkNoneServerPkInsert = t10,
        /// <summary>added on the server only</summary>
        t11 = 11,
        ConflictClientPkInsertServerPkNone = t11,
        /// <summary>changed on the client only</summary>
        t12 = 12,
        ConflictClientPkNoneServerPkUpdate = t12,
        /// <summary>changed on the server only</summary>
        t13 = 13,
        ConflictClientPkUpdateServerPkNone = t13,

        // The names the vault document server (059) reads the same kinds under.
        /// <summary>no difference between the two rows</summary>
        RowAreEqual = PNP_SYNC_CONFLICT_NOT_CONFLICT,
        /// <summary>a row both hold that the server changed: the vault's download takes the item down</summary>
        UpdateConcurrencyConflict = t13,
        DeepMergeConflict = t1,
        LOCAL_CHANGED_MASTER_CHANGED_PROPERTY = t1,
        LOCAL_REMOVED_MASTER_CHANGED_CONTENT = t4,
        LOCAL_CHANGED_MASTER_REMOVED = t5,
        /// <summary>on the client only (the server lacks it)</summary>
        ForeignKeyDeletionConflict = t10,
        LOCAL_CREATED_MASTER_CHANGED_PARENT = t10,
        /// <summary>on the server only (the client lacks it)</summary>
        NewInsertionSyncConflict = t11,
        // The name the cloud document server (044) reads a row changed on both sides under.
        COrSVersionsDifferentCDirty = t1,
        // The names the metadata merge dialog (015) lists the rows a merge of the server's changes brings under:
        // added, deleted or changed on the server only; a table changed or removed there; no conflict.
        Unknown = PNP_SYNC_CONFLICT_NOT_CONFLICT,
        ItemAdded = t11,
        ItemRemoved = t9,
        ItemModified = t13,
        TableSchemaChanged = 100,
        TableRemoved = 101
    }
}
