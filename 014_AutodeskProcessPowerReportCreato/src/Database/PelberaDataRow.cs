using System;
using System.Data;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
	/// <summary>
	/// Represents a row in a PNP drawing or report file.
	/// </summary>
	public class PelberaDataRow : DataRow
	{
		/// <summary>
		/// -1 means no row id; such rows are skipped by sibling updates.
		/// </summary>
		private int m_rowId = -1;
		private int m_dwgId = -1;
		private Object[] m_backupValues;

		public PelberaDataRow(DataRowBuilder builder):base(builder)
		{
		}
		/// <summary>
		/// Gets or sets the row id of the object for which this row is a label.
		/// </summary>
		/// <value>The row id.</value>
		public int RowId
		{
			get { return m_rowId; }
			set { m_rowId = value; }
		}

		/// <summary>
		/// Gets or sets the dwg id.
		/// </summary>
		/// <value>The dwg id.</value>
		public int DwgId
		{
			get { return m_dwgId; }
			set { m_dwgId = value; }
		}

		public void BackupInitialValues()
		{
			// The first backup wins; later calls keep the original values for comparison.
			if (m_backupValues == null)
			{
				m_backupValues = new object[ItemArray.Length];
				ItemArray.CopyTo(m_backupValues, 0);
			}
		}

		/// <summary>
		/// Copies one column value to every other row that shares this RowId, backing each one up
		/// first so its prior state survives.
		/// </summary>
		public void UpdateSiblingRow(string columnName)
		{
			// Unassigned rows have no siblings to update.
			if (RowId== -1)
				return;

			foreach (var obj in Table.Rows)
			{
				PelberaDataRow r = obj as PelberaDataRow;
				if ( r != null)
				{
					if ( r.RowId != -1)
					{
						if ( r != this)
						{
							if ( r.RowId == RowId)
							{
								r.BackupInitialValues();
								if (Table.Columns.Contains(columnName))
								{
									r[columnName] = this[columnName];
								}

							}
						}
					
					}
				}
			}
		}

	}
}
