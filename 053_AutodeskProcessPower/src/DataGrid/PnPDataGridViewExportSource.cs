/*
 * Exports grid data as rows of strings and reads grid cells back for import.
 * PnPDataManagerExportSource keeps a DataTable and a row cursor; derived classes fill the table in
 * Prepare, and callers then loop on Next and read cells by name or index.
 * PnPDataViewExportSource.Prepare builds that table from an ExportDataSet's data view. It keeps
 * one column per described result that is neither hidden nor unmapped, adds a hidden row-id key,
 * and fills the rows, converting values through the class map. It then reorders the columns by a
 * saved or default order. PnPDataGridViewImportTarget walks the rows of a DataGridView the same
 * way, translating property names to grid column names.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Data;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.WinUtil;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataGrid
{
	using PnPExportSource = Autodesk.ProcessPower.Common.PnPExportSource;

	public abstract class PnPDataManagerExportSource : PnPExportSource, IDisposable
	{
		/// <summary>
		/// The sheet name starts out as both the source name and the target name. No table exists
		/// until a derived Prepare runs.
		/// </summary>
		public PnPDataManagerExportSource(Project project, string sheetName, string pnpid )
		{
			m_project = project;
			m_pnpid = pnpid;

			m_hiddenCols = new List<int>();

			m_propertyNames = new List<string>();
			m_propertyDsc = new Dictionary<string, ExportViewColumnDsc>();

			// The cursor value -1 means no row has been reached yet.
			m_counter = -1;
			m_sheetName = sheetName;
			// Prepare may replace this with the class map's external object name, and SheetName
			// returns the replacement.
			m_targetName = sheetName;

			m_dataTable = null;
			m_bHadValidData = false;
		}

		public void Dispose()
		{
			Close();
		}

		public Project ProjectPart
		{
			get
			{
				return m_project;
			}
		}

		public void Close()
		{
			m_dataTable = null;
		}

		public List<string> GetPropertyNames()
		{
			return m_propertyNames;
		}

		public List<List<string>> GetRows()
		{
			return null;
		}

		/// <summary>
		/// Moves the cursor and reports whether it points at a row. With two rows the calls go -1→0
		/// true, 0→1 true, 1→2 false. On an empty table the first call goes -1→0 and returns false.
		/// </summary>
		public bool Next()
		{
			if (m_dataTable == null)
				return false;

			if (m_counter == -1 && m_dataTable.Rows.Count > 0)
			{
				m_counter = 0;
				return true;
			}

			m_counter++;
			if (m_counter < m_dataTable.Rows.Count)
				return true;

			return false;
		}

		/// <summary>
		/// Reads the cell of the current row as a string. A missing table, a null cell, or an
		/// exception from the lookup (for example an unknown column) all give an empty string. The
		/// row lookup sits outside the try, so Next must have returned true first.
		/// </summary>
		public string this[string propname]
		{
			get
			{
				if (m_dataTable == null)
					return string.Empty;

				DataRow row = m_dataTable.Rows[m_counter];
				try
				{
					if (!row.IsNull(propname))
						return row[propname].ToString();
				}
				catch 
				{
				}

				return string.Empty;
			}
		}

		public string this[int index]
		{
			get
			{
				if (m_dataTable == null)
					return string.Empty;

				DataRow row = m_dataTable.Rows[m_counter];
				try
				{
					if (!row.IsNull(index))
						return row[index].ToString();
				}
				catch
				{
				}

				return string.Empty;

			}
		}

		/// <summary>
		/// A name with no descriptor counts as read-only, so columns Prepare left out are never
		/// writable.
		/// </summary>
		public bool IsReadOnly(string colname)
		{
			ExportViewColumnDsc dsc = null;
			if (!m_propertyDsc.TryGetValue(colname, out dsc))
				return true;

			return dsc.ReadOnly;
		}
		public int NumProperties
		{
			get
			{
				return m_propertyNames.Count;
			}
		}

		public string SheetName
		{
			get
			{
				return m_targetName;
			}
		}

		public bool HadValidData
		{
			get
			{
				return m_bHadValidData;
			}

			set
			{
				m_bHadValidData = value;
			}
		}

		public DataTable DataTable
		{
			get
			{
				return m_dataTable;
			}

			set
			{
				m_dataTable = value;
			}
		}

		public bool IsFlag
		{
			get;
			set;
		}
		/// <summary>
		/// An implementation fills m_dataTable, m_propertyNames and m_propertyDsc and sets
		/// HadValidData.
		/// </summary>
		public abstract void Prepare(PnPMap map);

		protected Project m_project;
		protected List<string> m_propertyNames;
		protected Dictionary<string, ExportViewColumnDsc> m_propertyDsc;
		protected List<int> m_hiddenCols;
		protected string m_pnpid;
		protected int m_counter;
        protected DataTable m_dataTable;
		protected bool m_bHadValidData;
		protected string m_sheetName;
		protected string m_targetName;
	}

	/// <summary>
	/// Reads a DataGridView row by row during import. m_count is one past the current row.
	/// </summary>
	public class PnPDataGridViewImportTarget : PnPImportTarget
	{
		public PnPDataGridViewImportTarget(DataGridView dataview, string name)
		{
			m_name = name;
			m_dataView = dataview;
			m_count = 0;

			m_propertyNames = new StringCollection();
			m_propNameMap = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// When the map has an entry for this class, property names are the columns'
		/// DataPropertyName; otherwise they are column names. Either way each one maps to the grid
		/// column name. The dictionary ignores case and Add throws on a repeated key, so two
		/// columns whose names match that way, or a second call, raise an exception.
		/// </summary>
		public void Prepare(PnPMap map)
		{
			bool hasMap = map != null && map.ClassPropertyMaps.Contains(m_name);
			foreach (DataGridViewColumn col in m_dataView.Columns)
			{
				if (hasMap)
				{
					m_propertyNames.Add(col.DataPropertyName);
					m_propNameMap.Add(col.DataPropertyName, col.Name);
				}
				else
				{
					m_propertyNames.Add(col.Name);
					m_propNameMap.Add(col.Name, col.Name);
				}

			}
		}

		public void Finish()
		{
		}

		public void Reset()
		{
			m_count = 0;
		}

		/// <summary>
		/// With three rows, Next returns true three times (m_count 1, 2, 3) and then false. The
		/// indexers read row m_count - 1.
		/// </summary>
		public bool Next()
		{
			if (m_count < m_dataView.Rows.Count)
			{
				m_count++;
				return true;
			}

			return false;
		}

		public string this[string col]
		{
			get
			{
				return m_dataView[col, m_count - 1].Value.ToString();
			}
		}

		public string this[int col]
		{

			get
			{
				return m_dataView[col, m_count - 1].Value.ToString();
			}
		}

		public string this[int col, int row]
		{
			get
			{
				return m_dataView[col, row].Value.ToString();
			}
		}

		/// <summary>
		/// The property name is translated to the grid column name first. A name Prepare did not
		/// record throws KeyNotFoundException.
		/// </summary>
		public string this[string col, int row]
		{
			get
			{
				string colName = m_propNameMap[col];
				return m_dataView[colName, row].Value.ToString();
			}
		}

		public StringCollection getPropertyNames()
		{
			return m_propertyNames;
		}

		public string GetBoundPropertyName(string propName)
		{
			return m_propNameMap[propName];
		}

		/// <summary>
		/// The default key, an empty column name with id -1, means no cell to compare. Two cases
		/// return it unchanged: a column the grid marks read-only, or a name absent from the
		/// property map. If the key column's text is not an integer, TryParse leaves id at 0 and
		/// the column name stays empty.
		/// </summary>
		public MapCellKey MakeDiffKey(string keyCol, string colname, int rowIdx)
		{
			MapCellKey key = new MapCellKey(); key.colName = string.Empty; key.id = -1;
			if ( m_dataView.Columns.Contains(colname) && m_dataView.Columns[colname].ReadOnly)
				return key;

			if (m_propNameMap.ContainsKey(colname) && int.TryParse(this[keyCol, rowIdx], out key.id))
				key.colName = m_propNameMap[colname];

			return key;
		}

		private string m_name;
		private System.Windows.Forms.DataGridView m_dataView;
		private int m_count;
		private StringCollection m_propertyNames;
		private Dictionary<string, string> m_propNameMap;
	}

	/// <summary>
	/// Builds the export table from an ExportDataSet, using the user's hidden columns and saved
	/// column order held by the caller.
	/// </summary>
	public class PnPDataViewExportSource : PnPDataManagerExportSource
	{
        public PnPDataViewExportSource(
            ExportDataSet ds, 
            string modeId, 
            Project project, 
            PnPDataManager.PnPDataManager dm,
            string pnpid,
            string name )
            : base(project, ds.SheetName, pnpid )
		{
            m_ds = ds;
            m_modeId = modeId;
            m_dm = dm;
			// This name is compared with "Document Registry" in Prepare to switch on
			// registry-specific columns and read-only rules.
			m_mame = name;
		}

		public DataGridPersistView PersistView
		{
			get
			{
				return m_persistView;
			}

			set
			{
				m_persistView = value;
			}
		}

		public List<int> UserHiddenColumns
		{
			get
			{
				return m_userHiddenColumns;
			}

			set
			{
				m_userHiddenColumns = value;
			}
		}

		/// <summary>
		/// Rebuilds the names and descriptors on each call. The descriptors are keyed
		/// case-insensitively.
		/// </summary>
		public override void Prepare(PnPMap map)
		{
			m_propertyNames = new List<string>();
			m_propertyDsc = new Dictionary<string, ExportViewColumnDsc>(StringComparer.InvariantCultureIgnoreCase);
			PnPClassMap classMap = null;
			if (map != null && map.ClassPropertyMaps.Contains(m_sheetName))
			{
				classMap = map.ClassPropertyMaps[m_sheetName]; // returns null if failed
				m_targetName = classMap.ExternalObjectName;
			}

			const string rowIdName = "__PnPDataTableRowId";
			const string DocumentRegistryName = "Document Registry";
			const string DocumentRegistryPnpType = "__Doc_Reg_PnPType";

			string dtExportName = m_targetName;
			bool bIsDocumentRegistry = string.Compare(m_mame, DocumentRegistryName, StringComparison.OrdinalIgnoreCase) == 0;

			DataTable dtable = new DataTable(dtExportName);

			PnPDataView pnpDataView = null;

			try
			{
				// Without a data view there is nothing to export: the table is cleared and
				// HadValidData is false.
				pnpDataView = m_ds.DataView;
				if (pnpDataView == null)
				{
					m_dataTable = null;
					this.HadValidData = false;
					return;
				}

				// Each pair describes the result at the same position. The same position is later
				// used as view[index].
				List<KeyValuePair<PnPTable, PnPColumn>> ffValues = pnpDataView.DescribeResults();

				Dictionary<int, string> columnMap = new Dictionary<int, string>();
				List<int> usedcolunms = new List<int>();

				int PnPIdIndex = -1;
				int index = 0;
				int cols = ffValues.Count;

				// The hidden row-id column is the primary key, so Rows.Find can return a row
				// already holding that RowId; that row is updated in place.
				if (!dtable.Columns.Contains(rowIdName))
				{
					dtable.Columns.Add(rowIdName, typeof(string));
					dtable.Columns[rowIdName].ReadOnly = true;
					dtable.PrimaryKey = new DataColumn[] { dtable.Columns[rowIdName] };
				}

				if (UserHiddenColumns != null)
					usedcolunms = UserHiddenColumns;

				// index advances for every result, skipped or kept, so it stays aligned with the
				// view positions. columnMap records only the kept positions.
				foreach (KeyValuePair<PnPTable, PnPColumn> ff in ffValues)
				{
					PnPTable table = ff.Key;
					PnPColumn col = ff.Value;

					string publicName = col.Name;
					string boundName = col.Name;
					Project proj = AcPpDataGrid.FindTableProjectPart(this.ProjectPart.OwnerPlantProject, table);
					if (proj == null)
						proj = this.ProjectPart;

					// For "Table.Col" the bound name becomes "Col". A leading dot (index 0) leaves
					// the name whole.
					int index1 = publicName.IndexOf(".", StringComparison.Ordinal);

					if (index1 > 0)
						boundName = publicName.Substring(index1 + 1);
					bool bReadOnlyColumn = false;
					bool bPnPInternalColumn = false;

					// A PnPID or GUID column stays even when the project hides it or the user hid
					// it without a class map.
					if (string.Compare(boundName, PnPDatabase.PnPID, StringComparison.OrdinalIgnoreCase) == 0 ||
						string.Compare(boundName, DataObjects.PnPInformationSchema.PNPBASE_TABLE.PNPGUID, StringComparison.OrdinalIgnoreCase) == 0)
					{
						PnPIdIndex = index;
					}
					else if (AcPpDataGrid.IsHiddenColumn(proj, table, publicName) && PnPIdIndex != index)
					{
						// The project marks this column hidden, so it is not exported.
						++index;
						continue;
					}

					// With a class map, only used pairs are exported, under their external names.
					// A user-hidden UID property is still kept and becomes read-only; other
					// user-hidden columns are skipped.
					if (classMap != null)
					{
						PnPPropertyPair prop = classMap.FindPairByClassPropertyName(publicName);

						if (prop == null || !prop.Used)
						{
							++index;
							continue;
						}
						if (classMap.UIDPropertyNames.Contains(publicName))
						{
							bReadOnlyColumn = true;
							if ( usedcolunms.Contains( index ) )
								bPnPInternalColumn = true;
						}
						else if (usedcolunms.Contains(index))
						{
							++index;
							continue;
						}

						publicName = prop.ExternalPropertyName;
					}
					else
					{
						// Without a class map, user-hidden positions are dropped except the PnPID
						// column.
						if (PnPIdIndex != index && usedcolunms.Contains(index))
						{
							++index;
							continue;
						}

						string shortColName = null;
						string qualifiedTableName = null;
						// The project's unique display name is used when the qualified name
						// parses; otherwise the short column name is used.
						if (AcPpDataGrid.ParseQualifiedColumnName(table, col, out qualifiedTableName, out shortColName) &&
							proj != null)
						{
							publicName = proj.GetUniqueColumnDisplayName(table.Name, shortColName);
						}
						else
							publicName = shortColName;

						// On a name clash the later column is qualified: a second "Size" from
						// table T becomes "T.Size".
						if (dtable.Columns.Contains(publicName))
						{
							if (string.IsNullOrEmpty(qualifiedTableName))
								qualifiedTableName = table.Name;

							publicName = string.Format("{0}.{1}", qualifiedTableName, publicName.Trim());
						}
					}

					// New columns start read-only, so the checks below only ever keep or clear
					// that flag.
					if (!dtable.Columns.Contains(publicName))
					{
						dtable.Columns.Add(publicName, typeof(string));
						dtable.Columns[publicName].ReadOnly = true;
					}

					if (bPnPInternalColumn)
					{
						if (dtable.Columns[publicName].Caption == "New")
							bPnPInternalColumn = false;
					}

					// In the document registry, a column is read-only exactly when its bound name
					// is in the fixed read-only list.
					if (bIsDocumentRegistry)
					{
						dtable.Columns[publicName].ReadOnly = Utils.DOCUMENT_REGISTRY_READONLY_COLUMNS.Contains(boundName);
					}
					else
					{
						// Otherwise a column stays read-only if the PnPColumn, the data links, the
						// name "PnID", or the UID rule says so.
						bool isReadOnly = dtable.Columns[publicName].ReadOnly;
						dtable.Columns[publicName].ReadOnly = isReadOnly &&
							(col.IsReadOnly || AcPpDataGrid.IsReadOnlyColumn(proj.DataLinksManager, table, col.Name) ||
							string.Compare(col.Name, "PnID", StringComparison.OrdinalIgnoreCase) == 0 ||
							bReadOnlyColumn);
					}

					// columnMap links the view position to the table column and advances index.
					// Add throws on a public name already described, and the catch below then
					// leaves m_dataTable and HadValidData unchanged.
					columnMap.Add(index++, publicName);
					m_propertyDsc.Add(publicName, new ExportViewColumnDsc(publicName, col, dtable.Columns[publicName].ReadOnly));
				}

				// Registry exports get an extra column filled from each row's PnPType.
				if (bIsDocumentRegistry)
				{
					if (!dtable.Columns.Contains(DocumentRegistryPnpType))
					{
						dtable.Columns.Add(DocumentRegistryPnpType, typeof(string));
						dtable.Columns[DocumentRegistryPnpType].ReadOnly = true;
					}
				}

				for (int i = 0; i < pnpDataView.Count; i++)
				{
					PnPRowView view = (PnPRowView)pnpDataView[i];
					string rowId = view.RowId.ToString();
					DataRow dr = dtable.Rows.Find(rowId);

					bool bNewRow = false;
					if (dr == null)
					{
						dr = dtable.NewRow();
						dr[rowIdName] = rowId;
						bNewRow = true;
					}

					// index is reused here as the view position. It runs over every described
					// result and writes only the mapped ones.
					for (index = 0; index < cols; index++)
					{
						if (columnMap.ContainsKey(index))
						{
							string columnName = columnMap[index];
							bool bOldReadOnly = dtable.Columns[columnName].ReadOnly;

							object val = view[index];

							// When a data manager is present, a PnPDrawings Path becomes the
							// drawing's resolved file path. Every other value goes to the
							// manager's formatting event, whose handlers may replace it.
							if (m_dm != null)
							{
								ExportViewColumnDsc dsc = null;
								PnPColumn property = null;
								if (m_propertyDsc.TryGetValue(columnName, out dsc))
								{
									property = dsc.Column;
								}

								if (PnPDatabase.CompareIdentifiers(property.Name, "Path") == 0 && property.Table != null && PnPDatabase.CompareIdentifiers(property.Table.Name, "PnPDrawings") == 0)
								{
									string str = val as string;
									Project project = this.ProjectPart;
									if (project != null)
									{
										PnPProjectDrawing pDrawing = project.FindProjectItem(view.RowId) as PnPProjectDrawing;
										if (pDrawing != null)
										{
											str = pDrawing.ResolvedFilePath;
										}
									}
									val = string.IsNullOrEmpty(str) ? string.Empty : str;
								}
								else
								{
									ExportValueFormattingEventArgs eargs = new ExportValueFormattingEventArgs(this.m_dm, this.m_project, view.RowId, property, val);
									m_dm.FireFormattedExportValueNeeded(this, eargs);
									if (eargs.FormattingApplied)
										val = eargs.Value;
								}
							}

							// The column is opened for writing and then set back to its read-only
							// flag, so the export descriptors keep their read-only state.
							dtable.Columns[columnMap[index]].ReadOnly = false;
							if (Convert.IsDBNull(val))
								dr[columnMap[index]] = string.Empty;
							else
							{
								string strval = val.ToString();
								// The class map's value map turns an internal value into its
								// external name when a match exists.
								if (classMap != null)
								{
									PnPValueMap vmap = classMap.FindPairByExternalPropertyName(columnMap[index]).FindValueMapByName(strval);
									if (vmap != null)
										strval = vmap.ExternalValueName;
								}

								// Only CR-LF pairs are removed: "a\r\nb" becomes "ab", while a
								// lone "\n" stays.
								strval = strval.Replace("\r\n", string.Empty);
								dr[columnMap[index]] = strval;
							}

							dtable.Columns[columnMap[index]].ReadOnly = bOldReadOnly;
						}
					}

					if (bIsDocumentRegistry)
					{
						string pnptype = view["PnPType"].ToString();
						dr[DocumentRegistryPnpType] = pnptype;
					}
					// Only new rows are added; rows found by Find were changed in place.
					if (bNewRow)
						dtable.Rows.Add(dr);
				}

				// Re-order the columns to the user saved column 
				// order  
				LoadColumnOrder(dtable, m_ds.ObjectName, classMap);

				// The names are taken after reordering, so NumProperties and GetPropertyNames
				// follow the final column order. The row-id and PnPType columns have no descriptor
				// and are left out.
				foreach (DataColumn dtc in dtable.Columns)
				{
					if (m_propertyDsc.ContainsKey(dtc.ColumnName))
						m_propertyNames.Add(dtc.ColumnName);
				}

				// These are set only after every step succeeds. An exception earlier leaves any
				// previous table in place.
				m_dataTable = dtable;
				this.HadValidData = true;
			}
			catch (System.Exception)
			{
			}
            finally
            {
                // Make sure we dispose of the pnp data view
                if (pnpDataView != null)
                {
                    // The view is disposed on every path, including the early return when it was
                    // null.
                    pnpDataView.Dispose();
                    pnpDataView = null;
                }
            }
		}

		// Reorders the data table columns per the user saved settings.
		private void LoadColumnOrder( DataTable dtable, string className, PnPClassMap classMap )
		{
			// The saved order is tried first and the default order is the fallback. Errors are
			// swallowed, so the table keeps the order it was built in.
			try 
			{
				if ( !LoadSavedColumnOrder( dtable, className, classMap) )
					LoadDefaultColumnOrder( dtable, className, classMap );
			}
			catch( Exception )
			{
			}
		}

		/// <summary>
		/// Returns false when there is no persist view, no class name, no node, or an empty node.
		/// Otherwise it returns true even if no listed column matched.
		/// </summary>
		private bool LoadSavedColumnOrder(DataTable dtable, string className, PnPClassMap classMap)
		{
			// Update the column order persist cache if necessary        
			if ( this.PersistView == null || string.IsNullOrEmpty( className ) )
				return false;

			// Get the order node
			DataGridPersistNode node = this.PersistView[className];
			if ( node == null ) 
				return false;

			// No ordering
			if ( node.ColumnsArray.Count == 0)
				return false;

			// If we are here -- we have an order node with some contents
			int newOrdinal = 1;
			// Ordinals start at 1, so the row-id column added first stays at 0, and unlisted
			// columns end up after the listed ones. For [id,A,B,C] with order [C,A], the result is
			// [id,C,A,B].
			for(int i = 0; i < node.ColumnsArray.Count; i++)
			{
				// Persisted column name (bound)
				DataGridPersistColumn persistedColumn = node.ColumnsArray[i] as DataGridPersistColumn;
				
				// Match the name in the datatable (public name)
				string publicColName = persistedColumn.ColumnName;
				// With a class map, a used pair gives the external name; otherwise the persisted
				// name is looked up as it is.
				if ( classMap != null )
				{
					// Get the matching property pair
					PnPPropertyPair propPair = classMap.FindPairByClassPropertyName(publicColName);
					if ( propPair != null && propPair.Used )
						publicColName = propPair.ExternalPropertyName;

					// Force the order
					if ( dtable.Columns.Contains(publicColName) )
						dtable.Columns[publicColName].SetOrdinal(newOrdinal++);
				}
				else
				{
					// Without a class map, the persisted name is matched against each descriptor's
					// BoundName ignoring case. The first match wins.
					foreach( KeyValuePair<string, ExportViewColumnDsc> entry in m_propertyDsc )
					{
						if ( string.Compare(persistedColumn.ColumnName, entry.Value.BoundName, StringComparison.OrdinalIgnoreCase) == 0 )
						{
							if ( !dtable.Columns.Contains(entry.Key) )
								break;

							dtable.Columns[entry.Key].SetOrdinal(newOrdinal++);
							break;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Applies the project's default order for this class. If there is none, it retries with
		/// the table's base table name, stopping when the class name is empty or the table is not
		/// found.
		/// </summary>
		private void LoadDefaultColumnOrder(DataTable dtable, string className, PnPClassMap classMap)
		{
			if ( string.IsNullOrEmpty( className) )
				return;

			// Get the database for this project part
			PnPDatabase pnpdb = null;
			Project proj = this.ProjectPart;
			if (proj != null && proj.DataLinksManager != null)
				pnpdb = proj.DataLinksManager.GetPnPDatabase();

			PnPTable exportTable = null;
			if ( pnpdb != null && pnpdb.Tables.Contains( className ) )
				exportTable = pnpdb.Tables[className];

			// Check to see if there is a default column order
			DataGridPersistNode copyFromNode =
				AcPpDataGrid.GetDefaultOrderNode(proj, m_modeId, className);

			// If the was no default order, use the assets default order since
			// column orders on class are copied from defaut on plantproject and assets
			if (copyFromNode == null || copyFromNode.ColumnsArray == null || copyFromNode.ColumnsArray.Count == 0)
			{
				// Use the default for the associated asset
				if (exportTable != null)
					LoadDefaultColumnOrder(dtable, exportTable.BaseTableName, classMap);
			}
			else
			{
				int newOrdinal = 1;
				for(int i = 0; i < copyFromNode.ColumnsArray.Count; i++)
				{
					string internalColName = (copyFromNode.ColumnsArray[i] as DataGridPersistColumn).ColumnName;

					// Match the name in the datatable (public name)
					string publicColName = internalColName ;
					if ( classMap != null )
					{
						// Get the matching property pair
						PnPPropertyPair propPair = classMap.FindPairByClassPropertyName(publicColName);
						// Properties the class map does not export are skipped.
						if ( propPair == null || !propPair.Used )
							continue;
						publicColName = propPair.ExternalPropertyName;
					}

					// Is this a PnPID (that doesn't have a matching column
					if (string.Compare(publicColName, "PnID", StringComparison.OrdinalIgnoreCase) == 0)
						publicColName = global::PnPDataGrid.Properties.Resources.IDS_DrawingNo;
					else if (proj != null)
						// Usually a PnPID column, but also a unifying GUID for data associated with multiple PnPIDs.
						publicColName = proj.GetUniqueColumnDisplayName(className, publicColName);
					
					// Names are translated the same way Prepare named the columns: "PnID" becomes
					// the drawing-number display text. Names absent from the table are skipped
					// without using up an ordinal.
					if ( dtable.Columns.Contains(publicColName) )
						dtable.Columns[publicColName].SetOrdinal(newOrdinal++);
				}
			}
		}        

		private ExportDataSet m_ds;
		/// <summary>
		/// Positions of the user-hidden results, in DescribeResults order.
		/// </summary>
		private List<int> m_userHiddenColumns;
		private DataGridPersistView m_persistView;
		/// <summary>
		/// Passed to the default-order lookup, so each mode can have its own default order.
		/// </summary>
		private string m_modeId;
		private string m_mame;
		private PnPDataManager.PnPDataManager m_dm;
	}
}
