namespace Autodesk.ProcessPower.DataObjects.DbEngine
{
    public abstract partial class PnPDbEngine
    {
        /// <summary>Readers are made anew by every GetRowReader call; nothing is kept to invalidate.</summary>
        public void InvalidateRowReader(string name)
        {
        }
    }
}
