/*
 * A sync id for a tag registry row that also acts as its own sync item, exposing the Tag, RowId
 * and PnPId columns. Comparison and equality look only at the tag name, ignoring case, so the row
 * ids and the fresh Guid that the base gets on each construction play no part in matching.
 */
using System;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    public class PnPTagSyncId : PnPSyncId, IPnPSyncItem
    {
        private long m_tagrowid = -1;
        private string m_tag = string.Empty;
        private int m_rowid = -1;

	    public PnPTagSyncId(String tag, long tagrowid, int refrowid) :
		    base("PnPTagRegistry", PnPSyncObjectType.Table, System.Guid.NewGuid())
	    {
		    m_tag = tag;
		    m_tagrowid = tagrowid;
            m_rowid = refrowid;
        }

        public string Tag
        {
            get { return m_tag; }
        }

        public int RefRowId
        {
            get { return m_rowid; }
        }

        /// <summary>
        /// The registry row's own PnPId, while RefRowId is the row the tag points to; the indexer
        /// exposes them as the PnPId and RowId columns.
        /// </summary>
        public long RowId
        { 
            get { return m_tagrowid; }
        }

        #region PnPSyncId Members
        /// <summary>
        /// An id of any other type compares as -1, so Equals is always false for it.
        /// </summary>
        public override int CompareTo(PnPSyncId other)
        {
            PnPTagSyncId o = other as PnPTagSyncId;
            if (o == null)
            {
                return -1;
            }
            return string.Compare(this.Tag, o.Tag, StringComparison.InvariantCultureIgnoreCase);
        }

        public override bool Equals(PnPSyncId other)
        {
            return (this.CompareTo(other) == 0);
        }
        #endregion


        #region IPnPSyncItem Members

        public PnPSyncId SyncId
        {
            get { return this; }
        }

        public string TableName
        {
            get { return "PnPTagRegistry"; }
        }

        public DateTime Timestamp
        {
            // Each read returns the current time.
            get { return DateTime.Now; }
        }

        public object this[string strColumn]
        {
            get
            {
                if (string.Compare(strColumn, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return this.Tag;
                }
                if (string.Compare(strColumn, "RowId", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return RefRowId;
                }
                if (string.Compare(strColumn, "PnPId", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return RowId;
                }
                throw new IndexOutOfRangeException(string.Format("Wrong column name {0}", strColumn));
            }
        }
        #endregion
    }
}
