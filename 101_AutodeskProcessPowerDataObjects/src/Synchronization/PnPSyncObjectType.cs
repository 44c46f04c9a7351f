namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// The kind of object a sync id names. A row of a table goes under several names in the callers
    /// (Item, Table, Component, PNP_SYNC_OBJECT_OBJECT); nozzles are rows kept apart by some providers.
    /// </summary>
    public enum PnPSyncObjectType
    {
        Item = 0,
        PNP_SYNC_OBJECT_OBJECT = Item,
        Table = Item,
        // the name the merge dialog (015) reads rows by
        Items = Item,
        Component = Item,
        Relationship = 1,
        PNP_SYNC_OBJECT_RELATIONSHIP = Relationship,
        METADATA = 2,
        Nozzle = 3,
        ComponentNozzle = Nozzle
    }
}
