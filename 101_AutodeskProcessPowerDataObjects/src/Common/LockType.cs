namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// How a FileLock holds its file: alone (Exclusive) or letting others read it (Shared).
    /// </summary>
    public enum LockType
    {
        Shared,
        Exclusive
    }
}
