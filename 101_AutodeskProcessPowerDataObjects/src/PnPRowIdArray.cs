namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// An ordered list of row ids (PnPID values); callers add at either end and read First/Last.
    /// </summary>
    public class PnPRowIdArray : LinkedList<int>
    {
        public PnPRowIdArray()
        {
        }

        public PnPRowIdArray(IEnumerable<int> rowIds)
            : base(rowIds)
        {
        }

        public void Add(int rowId)
        {
            AddLast(rowId);
        }
    }
}
