namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// How a project holds its database: read only, read and write shared with others, or read
    /// and write with no one else writing (audits and schema changes).
    /// </summary>
    public enum PnPDatabaseMode
    {
        ReadOnly,
        ReadWrite,
        ReadWriteExclusive
    }
}
