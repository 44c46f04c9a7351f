namespace Autodesk.ProcessPower.PnPDataManager
{
    /// <summary>The bits of the SYNCSTYLESMODE system variable: which parts' drawings get their styles synchronized.</summary>
    [System.Flags]
    public enum SyncStyleModes
    {
        None = 0,
        SyncPnId = 1,
        SyncPiping = 2,
        SyncOrtho = 4
    }
}
