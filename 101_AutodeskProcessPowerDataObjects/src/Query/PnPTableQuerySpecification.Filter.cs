namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPTableQuerySpecification
    {
        /// <summary>The rows of the table (and its derived tables) that pass the filter; null or empty for all.</summary>
        public PnPTableQuerySpecification(string tableName, string filter)
            : this(tableName)
        {
            Filter = filter;
        }
    }
}
