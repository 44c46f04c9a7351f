using System.Collections.Specialized;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// The attribute names of a table or a column (PnPTable.GetTableAttributeNames / GetColumnAttributeNames): a
    /// StringCollection, as most callers read them, that also gives its Length as the array callers read it.
    /// </summary>
    public class PnPAttributeNames : StringCollection
    {
        public int Length
        {
            get { return Count; }
        }

        public static implicit operator PnPAttributeNames(string[] names)
        {
            PnPAttributeNames result = new PnPAttributeNames();
            result.AddRange(names);
            return result;
        }
    }
}
