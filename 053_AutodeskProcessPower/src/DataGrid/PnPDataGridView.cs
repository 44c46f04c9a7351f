using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.DataGrid
{
	/// <summary>
	/// Manages the status and settings of a column in a PnPDataGridView.
	/// </summary>
	/// <remarks>
	/// Gets and sets the status of a column, including whether or not it
	/// is visible and whether or not it is frozen.
	/// </remarks>
	public class PnPDataGridViewColumnStatus
	{
		/// <summary>
		/// Constructor -- Creates a column with the given name.
		/// </summary>
		/// <param name="columnName">The name of the column.</param>
		public PnPDataGridViewColumnStatus( string columnName )
		{
			// A new column status starts visible, unfrozen and 100 wide, so a column with no saved
			// state keeps these defaults until they are overwritten.
			m_columnName = columnName;
			m_visible = true;
			m_frozen = false;
			m_width = 100;
		}

		/// <summary>
		/// Gets or sets the name of the column.
		/// </summary>
		public string Name
		{
			get
			{
				return m_columnName;
			}
			set
			{
				m_columnName = value;
			}
		}

		/// <summary>
		/// Gets or sets whether or not the column is vidible.
		/// </summary>
		public bool Visible
		{
			get
			{
				return m_visible;
			}
			set
			{
				m_visible = value;
			}
		}

		/// <summary>
		/// Gets or sets whether or not the column is frozen.
		/// </summary>
		public bool Frozen
		{
			get
			{
				return m_frozen;
			}
			set
			{
				m_frozen = value;
			}
		}

		/// <summary>
		/// Gets or sets the width of the column.
		/// </summary>
		public int Width
		{
			get
			{
				return m_width;
			}
			set
			{
				m_width = value;
			}
		}

		private string m_columnName;
		private bool m_visible;
		private bool m_frozen;
		private int m_width;
	}

	/// <summary>
	/// Contains information about a row in a PnPDataGridView
	/// within a project part. <EM>Not yet implemented.</EM>
	/// </summary>
    public class PnPDataGridViewRowStatus
    {
    }

	/// <summary>
	/// Contains information about the horizondal scroll bar of a
	/// PnPDataGridView for a project part. <EM>Not yet implemented.</EM>
	/// </summary>
    public class PnPDataGridViewHScrollStatus
    {
    }

	/// <summary>
	/// Contains information about the vertical scroll bar of a
	/// PnPDataGridView for a project part. <EM>Not yet implemented.</EM>
	/// </summary>
    public class PnPDataGridViewVScrollStatus
    {
    }

	/// <summary>
	/// Contains information about the toggle button of a
	/// PnPDataGridView for a project part. <EM>Not yet implemented.</EM>
	/// </summary>
    public class PnPDataGridViewToggleButtonStatus
    {
    }

	// This should be the entry point for preserved grid state
	internal class PnPDataGridViewStatus
	{
		/// <summary>
		/// Constructor -- Creates a status of the grid with given name.
		/// </summary>
		/// <param name="assetName">The asset name.</param>
		public PnPDataGridViewStatus( string assetName )
		{
			m_assetName = assetName;
		}

		public bool Hide
		{
			get
			{
				return m_hide;
			}
			set
			{
				m_hide = value;
			}
		}

		public string Name
		{
			get
			{
				return m_assetName;
			}
			set
			{
				m_assetName = value;
			}
		}

		public string Filter
		{
			get
			{
				return m_filter;
			}
			set
			{
				m_filter = value;
			}
		}

		public string SortedColumnName 
		{
			get
			{
				return m_sortedColumnName;
			}
			set
			{
				m_sortedColumnName = value;
			}
		}

		public SortOrder SortOrder
		{
			get
			{
				return m_sortOrder;
			}
			set
			{
				m_sortOrder = value;
			}
		}

		public Hashtable ImportChangeCells
		{
			get 
			{
				return m_changeCells;
			}
			set
			{
				m_changeCells = value;
			}
		}

		public bool HasImportedCellsInProgess
		{
			get
			{
				// Only true while at least one imported cell change is held, whether the table has
				// been set to null or simply emptied.
				return (m_changeCells != null && m_changeCells.Count > 0) ;
			}
		}

		/// <summary>
		/// Captures filter, sort and per-column layout so LoadGridStatus can restore them after the
		/// grid is rebound; any exception is swallowed and the status may end up partly updated.
		/// </summary>
		public void SaveGridStatus( DataGridView dataGridView )
		{

			try 
			{
				IBindingListView iView = null;
				object dataSource = dataGridView.DataSource;
				// The filter is read only from a PnPDataView source; any other data source stores
				// an empty filter.
				if(dataSource is PnPDataView)
				{
					iView = dataSource as IBindingListView;
				}
				if(iView != null)
				{
					this.Filter = iView.Filter;
				}
				else
				{
					this.Filter = string.Empty;
				}

				if(dataGridView.SortedColumn != null)
				{
					this.SortedColumnName = dataGridView.SortedColumn.Name;
				}
				else
				{
					this.SortedColumnName = string.Empty;
				}
				this.SortOrder = dataGridView.SortOrder;

				// Clearing first drops entries for columns that no longer exist, so the table only
				// ever holds columns from the last save.
				m_columnStatus.Clear(); // Saving over last time

				for( int i=0; i < dataGridView.Columns.Count; i++)
				{
					PnPDataGridViewColumnStatus status = new PnPDataGridViewColumnStatus( dataGridView.Columns[i].Name );
					status.Visible = dataGridView.Columns[i].Visible;
					status.Frozen = dataGridView.Columns[i].Frozen;
					status.Width = dataGridView.Columns[i].Width;

					// Hashtable.Add throws on a duplicate column name, which ends the save early
					// through the empty catch.
					m_columnStatus.Add( dataGridView.Columns[i].Name, status );
				}

			}
			catch( Exception )
			{
			}
		}

		/// <summary>
		/// Filter and sort are applied before column layout, and nothing at all is restored unless
		/// the grid is bound to a PnPDataView.
		/// </summary>
		public void LoadGridStatus( DataGridView dataGridView )
		{
			try
			{
				IBindingListView iView = null;
				object dataSource = dataGridView.DataSource;
				if(dataSource is PnPDataView)
				{
					iView = dataSource as IBindingListView;
				}
				if(iView == null)
				{
					return;
				}

				iView.Filter = this.Filter;
              
				// The sorted column is checked by name because it may have been removed since the
				// save; SortOrder.None leaves the grid unsorted.
				if (SortedColumnName != null && SortedColumnName != string.Empty && dataGridView.Columns[SortedColumnName] != null)
				{
					if (SortOrder == SortOrder.Ascending)
					{
						dataGridView.Sort(dataGridView.Columns[SortedColumnName], ListSortDirection.Ascending);
					}
					else if (SortOrder == SortOrder.Descending)
					{
						dataGridView.Sort(dataGridView.Columns[SortedColumnName], ListSortDirection.Descending);
					}

				}

				for( int i=0; i < dataGridView.Columns.Count; i++)
				{
					// Columns with no saved entry, such as ones added since the save, keep their
					// current settings.
					PnPDataGridViewColumnStatus status = m_columnStatus[ dataGridView.Columns[i].Name ] as PnPDataGridViewColumnStatus;

					if(status != null)
					{
						dataGridView.Columns[i].Visible = status.Visible;
						dataGridView.Columns[i].Frozen = status.Frozen;
						dataGridView.Columns[i].Width = status.Width;
					}
				}
			}
			catch( Exception )
			{
			}
		}

		private string m_assetName;
		private string m_filter;

		private Hashtable m_columnStatus = new Hashtable();

		private string m_sortedColumnName;
		private SortOrder m_sortOrder;

		private Hashtable m_changeCells  = new Hashtable();
		private bool m_hide;

		
	}
}
