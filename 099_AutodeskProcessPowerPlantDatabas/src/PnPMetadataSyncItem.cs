using System;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    /// <summary>
    /// sync id for a metadata object
    /// </summary>
    public class PnPMetadataSyncId : PnPSyncId
    {
        /// <summary>
        /// the universal key for the metadata object
        /// </summary>
        private object[] m_keyval = new object[0];
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="name">the table name of the item</param>
        /// <param name="keyval">the key values of the metadata object</param>
        public PnPMetadataSyncId(string name, object[] keyval)
            : base(name, PnPSyncObjectType.METADATA, Guid.NewGuid())
        {
            // The array is kept as given rather than copied, so changing its elements later
            // changes how this id compares. A null array would make CompareTo throw.
            m_keyval = keyval;
        }

        /// <summary>
        /// retrieve the key values
        /// </summary>
        public object[] Key
        {
            get { return m_keyval; }
        }
        /// <summary>
        /// comparison method
        /// </summary>
        /// <param name="other">other id</param>
        /// <returns>result</returns>
        public override int CompareTo(PnPSyncId other)
        {
            // Any id that is not a PnPMetadataSyncId sorts before this one and never counts as
            // equal.
            PnPMetadataSyncId id = other as PnPMetadataSyncId;
            if (id == null)
                return -1;
            // Keys of different lengths never compare equal; the shorter key sorts first.
            if (id.Key.Length != Key.Length)
                return Key.Length.CompareTo(id.Key.Length);
            // The table name is compared first; key values are only looked at when the names
            // match, and the loop stops at the first key value that differs.
            int ret = this.TableName.CompareTo(id.TableName);
            for (int i = 0; i < Key.Length && ret == 0; i++)
            {
                // A key value that is null or does not implement IComparable makes the ids
                // unequal, even when both sides hold the same object. For example, keys {"Pipe",
                // null} and {"Pipe", null} give -1.
                IComparable comp = Key[i] as IComparable;
                IComparable comp2 = id.Key[i] as IComparable;
                if (comp == null || comp2 == null)
                    ret = -1;
                else
                    ret = comp.CompareTo(comp2);
            }
            return ret;
        }
        /// <summary>
        /// equals comparison
        /// </summary>
        /// <param name="other">id to compare to</param>
        /// <returns>if they're equal</returns>
        public override bool Equals(PnPSyncId other)
        {
            // Equality is defined by table name and key values only; the Guid given to the base
            // constructor is not part of it, so two ids made from the same name and keys are
            // equal.
            return CompareTo(other) == 0;
        }
    }
    /// <summary>
    /// a sync item for a metadata object
    /// </summary>
    public abstract class PnPMetadataSyncItem : IPnPSyncItem
    {
        /// <summary>
        /// the sync id of the item
        /// </summary>
        private PnPSyncId m_syncId;
        /// <summary>
        /// retrieve the name of the table
        /// </summary>
        public abstract string TableName { get;}

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="id">the sync id of the metadata</param>
        public PnPMetadataSyncItem(PnPSyncId id)
        {
            m_syncId = id;
        }
        /// <summary>
        /// retrieve the sync id of the metadata
        /// </summary>
        public PnPSyncId SyncId
        {
            get { return m_syncId; }
        }

        /// <summary>
        /// the timestamp of the metadata, not supported
        /// </summary>
        public DateTime Timestamp
        {
            // Metadata items carry no timestamp, so any caller that reads Timestamp for change
            // detection must not be given these items.
            get { throw new NotSupportedException(); }
        }
        /// <summary>
        /// retrieve a value by column name, not supported
        /// </summary>
        /// <param name="strColumn">the column name</param>
        /// <returns>value of column</returns>
        public object this[string strColumn]
        {
            // Column values cannot be read by name here; the data is reached through the typed
            // properties of each derived item.
            get { throw new NotSupportedException(); }
        }
    }
    /// <summary>
    /// a sync item for a table
    /// </summary>
    public class PnPMetadataTableSyncItem : PnPMetadataSyncItem
    {
        /// <summary>
        /// the internal table
        /// </summary>
        private PnPTable m_tab;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="id">the sync id of the table</param>
        /// <param name="tab">the table to sync</param>
        public PnPMetadataTableSyncItem(PnPSyncId id, PnPTable tab)
            : base(id)
        {
            m_tab = tab;
        }
        /// <summary>
        /// retrieve the table name, in this case PnPTables
        /// </summary>
        public override string TableName
        {
            // Names the metadata table this item kind belongs to; the value is fixed for every
            // table item, whatever table it carries.
            get { return "PnPTables"; }
        }
        /// <summary>
        /// retrieve the table
        /// </summary>
        public PnPTable Table
        {
            get { return m_tab; }
        }
    }
    /// <summary>
    /// a sync item for a column
    /// </summary>
    public class PnPMetadataColumnSyncItem : PnPMetadataSyncItem
    {
        /// <summary>
        /// the actual column
        /// </summary>
        private PnPColumn m_col;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="id">the sync id of the column</param>
        /// <param name="col">the column to sync</param>
        public PnPMetadataColumnSyncItem(PnPSyncId id, PnPColumn col)
            : base(id)
        {
            m_col = col;
        }
        /// <summary>
        /// retrieve the table name, in this case PnPProperties
        /// </summary>
        public override string TableName
        {
            get { return "PnPProperties"; }
        }
        /// <summary>
        /// retrieve the column
        /// </summary>
        public PnPColumn Column
        {
            get { return m_col; }
        }
    }
    /// <summary>
    /// a sync item for a table attribute
    /// </summary>
    public class PnPMetadataTableAttrSyncItem : PnPMetadataSyncItem
    {
        /// <summary>
        /// the type of the attribute
        /// </summary>
        private string m_type;
        /// <summary>
        /// the value of the attribute
        /// </summary>
        private string m_value;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="id">the sync id of the attribute</param>
        /// <param name="atype">the type of the attribute</param>
        /// <param name="val">the value of the attribut</param>
        public PnPMetadataTableAttrSyncItem(PnPSyncId id, string atype, string val)
            : base(id)
        {
            m_type = atype;
            m_value = val;
        }
        /// <summary>
        /// retrieve the table name, PnPTableAttributes
        /// </summary>
        public override string TableName
        {
            get { return "PnPTableAttributes"; }
        }
        /// <summary>
        /// retrieve the table name part of the key
        /// </summary>
        public string Table
        {
            get { 
                // The key layout for table attributes is {table name, attribute name}; this reads
                // element 0.
                PnPMetadataSyncId sid = SyncId as PnPMetadataSyncId;
                if (sid != null)
                    return sid.Key[0] as string;
                return null;
            }
        }
        /// <summary>
        /// retrieve the name part of the key
        /// </summary>
        public string Name
        {
            get 
            {
                // Reads element 1 of the key, the attribute name, under the same null rules as
                // Table.
                PnPMetadataSyncId sid = SyncId as PnPMetadataSyncId;
                if (sid != null)
                    return sid.Key[1] as string;
                return null;
            }
        }
        /// <summary>
        /// retrieve the attribute type
        /// </summary>
        public string AType
        {
            get { return m_type; }
        }
        /// <summary>
        /// retrieve the attribute value
        /// </summary>
        public string Value
        {
            get { return m_value; }
        }
    }
    /// <summary>
    /// a sync meatadata item for a column attribute
    /// </summary>
    public class PnPMetadataColumnAttrSyncItem : PnPMetadataSyncItem
    {
        /// <summary>
        /// the attribute value
        /// </summary>
        private string m_value;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="id">the sync id of hte item</param>
        /// <param name="val">the attribute value</param>
        public PnPMetadataColumnAttrSyncItem(PnPSyncId id, string val)
            : base(id)
        {
            m_value = val;
        }
        /// <summary>
        /// retrieve the table name
        /// </summary>
        public override string TableName
        {
            get { return "PnPColumnAttributes"; }
        }
        /// <summary>
        /// retrieve the table name
        /// </summary>
        public string Table
        {
            get
            {
                // The key layout for column attributes is {table name, column name, attribute
                // name}; this reads element 0.
                PnPMetadataSyncId sid = SyncId as PnPMetadataSyncId;
                if (sid != null)
                    return sid.Key[0] as string;
                return null;
            }
        }
        /// <summary>
        /// retrieve the column name
        /// </summary>
        public string Column
        {
            get
            {
                // Reads element 1, the column name; a key with fewer than two values throws.
                PnPMetadataSyncId sid = SyncId as PnPMetadataSyncId;
                if (sid != null)
                    return sid.Key[1] as string;
                return null;
            }
        }
        /// <summary>
        /// retrieve the attribute name of the column
        /// </summary>
        public string Name
        {
            get
            {
                // Reads element 2, the attribute name; the key must hold at least three values.
                PnPMetadataSyncId sid = SyncId as PnPMetadataSyncId;
                if (sid != null)
                    return sid.Key[2] as string;
                return null;
            }
        }
        /// <summary>
        /// retrieve the attribute value
        /// </summary>
        public string Value
        {
            get { return m_value; }
        }
    }
}
