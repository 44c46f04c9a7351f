namespace Autodesk.ProcessPower.DataObjects
{
    public abstract partial class PnPRow
    {
        /// <summary>The row's value of a column.</summary>
        public object this[PnPColumn column]
        {
            get { return this[column.Name]; }
            set { this[column.Name] = value; }
        }
    }
}
