namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// The change a row went through, numbered as change capture reports it (1 delete, 2 insert, 4 update).
    /// </summary>
    public enum PnPChangeDataOp
    {
        Delete = 1,
        Add = 2,
        Modify = 4
    }
}
