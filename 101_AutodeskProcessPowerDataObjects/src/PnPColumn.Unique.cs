namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPColumn
    {
        /// <summary>Marks a column whose values are meant to be unique in its table (080's schema
        /// sets it on names its callers keep unique).</summary>
        public bool IsUnique { get; set; }
    }
}
