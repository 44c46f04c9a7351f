namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// Names a synchronized object across databases: its table (or relationship type), its kind and
    /// its GUID. Sync ids sort and compare by GUID.
    /// </summary>
    public abstract class PnPSyncId : IComparable<PnPSyncId>
    {
        protected PnPSyncId(string tableName, PnPSyncObjectType objectType, Guid rawGuid)
        {
            TableName = tableName;
            ObjectType = objectType;
            RawGuid = rawGuid;
        }

        public string TableName { get; private set; }

        public PnPSyncObjectType ObjectType { get; private set; }

        public Guid RawGuid { get; private set; }

        public virtual int CompareTo(PnPSyncId other)
        {
            if (other == null)
                return 1;
            return RawGuid.CompareTo(other.RawGuid);
        }

        public virtual bool Equals(PnPSyncId other)
        {
            return CompareTo(other) == 0;
        }

        public override string ToString()
        {
            return TableName + " " + RawGuid;
        }
    }
}
