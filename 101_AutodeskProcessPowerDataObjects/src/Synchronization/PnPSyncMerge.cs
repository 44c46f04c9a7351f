using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>How the rows behind a drawing are merged when two copies of it meet.</summary>
    public enum DrawingBlobMergeType
    {
        Default = 0,
        /// <summary>A plain (2D) drawing: rows are taken over one by one, no graph of connected rows.</summary>
        Planar = 1,
    }

    /// <summary>The row a merged source row lands on, with the values to set on it instead of the source's.</summary>
    public class MergeTarget
    {
        private readonly Dictionary<string, object> m_overrides = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public MergeTarget(int rowId)
        {
            RowId = rowId;
        }

        public int RowId { get; private set; }

        public void AddValueOverride(string name, object val)
        {
            m_overrides[name] = val;
        }

        public StringCollection OverridenProperties
        {
            get
            {
                StringCollection names = new StringCollection();
                foreach (string name in m_overrides.Keys)
                    names.Add(name);
                return names;
            }
        }

        public bool TryGetOverrideValue(string name, ref object val)
        {
            object found;
            if (!m_overrides.TryGetValue(name, out found))
                return false;
            val = found;
            return true;
        }
    }

    /// <summary>Source row ids mapped to where they land in a merge.</summary>
    public class MergeMapEventArgs : EventArgs
    {
        private readonly Dictionary<int, MergeTarget> m_map = new Dictionary<int, MergeTarget>();

        public void AddMapEntry(int sourceRowId, MergeTarget target)
        {
            m_map[sourceRowId] = target;
        }

        public bool TryGetMapEntry(int sourceRowId, ref MergeTarget target)
        {
            MergeTarget found;
            if (!m_map.TryGetValue(sourceRowId, out found))
                return false;
            target = found;
            return true;
        }
    }

    /// <summary>Raised before the conflicts of a merge are resolved: listeners map rows, or cancel the merge.</summary>
    public class MergeConflictsEventArgs : MergeMapEventArgs
    {
        public MergeConflictsEventArgs(PnPSyncConflicts conflicts)
        {
            Conflicts = conflicts;
        }

        public PnPSyncConflicts Conflicts { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>Raised when the rows behind a drawing are merged into a database.</summary>
    public class DrawingBlobMergeEventArgs : MergeMapEventArgs
    {
        public DrawingBlobMergeEventArgs(DrawingBlobMergeType mergeType)
        {
            MergeType = mergeType;
        }

        public DrawingBlobMergeType MergeType { get; private set; }

        /// <summary>The database of the drawing blob being merged.</summary>
        public Autodesk.ProcessPower.DataObjects.PnPDatabase BlobDatabase { get; set; }

        /// <summary>Set by a listener to stop the merge of the blob's rows.</summary>
        public bool Cancel { get; set; }
    }

    public delegate void MergingConflictsEventHandler(object sender, MergeConflictsEventArgs e);

    public delegate void BlobMergingEventHandler(object sender, DrawingBlobMergeEventArgs e);

    /// <summary>What a metadata (schema) conflict is: how each side changed the class or property.</summary>
    public enum PnPSyncMetadataConflictType
    {
        Update_Update,
        Delete_Update,
        Update_Delete,
        Delete_Delete,
        Insert_Insert,
        // The names the cloud document server (044) reads them under: the server's value (S2C, null or a value)
        // against a changed (dirty) client column.
        S2CNullCDirty = Delete_Update,
        S2CValueCDirty = Update_Delete,
        S2CNullCValueCDirty = Delete_Update,
        S2CValueCValueCDirty = Update_Update,
        // The schema changes a merge brings, as the metadata merge dialog (015) lists them: a class (table) or a
        // property (column) added or removed.
        NewColumn = 100,
        RemoveColumn,
        NewTable,
        RemoveTable,
    }

    /// <summary>A class or property that the two sides of a synchronization changed differently.</summary>
    public class PnPSyncMetadataConflict
    {
        public PnPSyncMetadataConflict(PnPSyncMetadataConflictType type, string tableName, string columnName)
        {
            Type = type;
            TableName = tableName;
            ColumnName = columnName;
        }

        public PnPSyncMetadataConflictType Type { get; private set; }

        public string TableName { get; private set; }

        /// <summary>The property, null for the class itself.</summary>
        public string ColumnName { get; private set; }
    }
}
