namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPDatabase
    {
        /// <summary>How the database is held (read-only for viewers such as the report creator).</summary>
        public PnPDatabaseMode Mode { get; set; } = PnPDatabaseMode.ReadWrite;

        /// <summary>
        /// The row as it stands now. The rows are held in memory and the engine writes what is
        /// accepted, so the row held is its latest state.
        /// </summary>
        public PnPRow RegetRow(int rowId)
        {
            return GetRow(rowId);
        }

        /// <summary>The name of the table (class) of the row with that id; null when there is none.</summary>
        public string GetRowTableName(int rowId)
        {
            PnPRow row = GetRow(rowId);
            return row == null ? null : row.Table.Name;
        }
    }
}
