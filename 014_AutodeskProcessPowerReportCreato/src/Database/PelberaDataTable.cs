using System.Collections.Generic;
using System.Data;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
	/// <summary>
	/// DataTable whose rows are always PelberaDataRow, so casts in the loops below hold.
	/// </summary>
	public class PelberaDataTable : DataTable
	{

		public PelberaDataTable()
		{
		}

		public PelberaDataTable(string tableName) : base(tableName)
		{
		}

		/// <summary>
		/// Lets DataTable create PelberaDataRow instances for new rows.
		/// </summary>
		protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
		{
			return new PelberaDataRow(builder);
		}

		public List<int> GetRowIds()
		{
			List<int> rowIds = new List<int>();
			foreach ( PelberaDataRow row in Rows)
			{
				rowIds.Add(row.RowId);
			}
			return rowIds;
		}
	
		public void BackupInitialValues()
		{
			foreach (PelberaDataRow row in Rows)
			{
				row.BackupInitialValues();
			}
		}
	}
}
