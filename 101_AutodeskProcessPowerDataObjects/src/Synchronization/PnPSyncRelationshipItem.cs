namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// A relationship as a sync item; its values are the row ids of its roles.
    /// </summary>
    public class PnPSyncRelationshipItem : IPnPSyncItem
    {
        public PnPSyncRelationshipItem(PnPSyncDbId syncId, PnPRelationship relationship)
        {
            SyncId = syncId;
            Relationship = relationship;
        }

        public PnPSyncId SyncId { get; private set; }

        public PnPRelationship Relationship { get; private set; }

        public string TableName
        {
            get { return Relationship.RelationshipType.Name; }
        }

        public DateTime Timestamp
        {
            get { return new DateTime(Relationship.Timestamp); }
        }

        public object this[string strColumn]
        {
            get { return Relationship[strColumn]; }
        }
    }
}
