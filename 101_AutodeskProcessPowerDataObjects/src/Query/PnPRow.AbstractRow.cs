/*
 * Lets a PnPRow act as a PnPAbstractRow. Each accessor the base class calls is handed straight to
 * the row's own indexer, Table or RowId.
 */
namespace Autodesk.ProcessPower.DataObjects
{
    public abstract partial class PnPRow : PnPAbstractRow
    {
        protected override object GetValue(string columnName)
        {
            return this[columnName];
        }

        protected override void SetValue(string columnName, object value)
        {
            this[columnName] = value;
        }

        protected override PnPTable GetTable()
        {
            return Table;
        }

        protected override int GetRowId()
        {
            return RowId;
        }
    }
}
