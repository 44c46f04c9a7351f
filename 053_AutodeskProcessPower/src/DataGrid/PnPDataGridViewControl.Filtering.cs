/*
 * Logs accepted and rejected cell changes, filters rows from context-menu commands, passes dragged
 * cell values to a drop target, restores the selection after sorting, and handles Delete and
 * clipboard keys. Filter handlers build a condition from the clicked cell's bound column and
 * value. DoFilter ANDs that condition onto the PnPDataView's existing Filter, and the parent's
 * remove-filter button then follows Filtered. Logging needs CreateLogFile, then WriteLogFile once
 * per cell, then CloseLogFile. A drag is armed by CellMouseDown, filled by InitiateDragging
 * through the data manager's event, and delivered by MouseUp.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.DataGrid
{
	public partial class PnPDataGridViewControl : UserControl
	{
		/// <summary>
		/// The path is the optional remembered folder, then the accepted or rejected resource
		/// prefix, then today's short date, then ".log". The file opens in append mode, so all
		/// writes on the same day go to one file. If opening fails, sw is null but the path is
		/// still returned, so callers must test sw before writing.
		/// </summary>
		public string CreateLogFile(bool isAccept, out StreamWriter sw)
		{
			// Replacing ':', '/' and '\' with '-' stops the date from being read as folders or
			// holding characters that Windows file names reject.
			string arg = DateTime.Now.ToShortDateString().Replace(':', '-').Replace('/', '-').Replace('\\', '-');
			string path = string.Empty;
			// With no remembered folder the path stays relative, so it resolves against the
			// process's current directory.
			if (!string.IsNullOrEmpty(m_lastUsedImportLogFolder))
			{
				path = path + m_lastUsedImportLogFolder + Path.DirectorySeparatorChar;
			}
			if (isAccept)
			{
				path = path + PnPDataGrid.Properties.Resources.IDS_ACCEPTED + arg + ".log";
			}
			else
			{
				path = path + PnPDataGrid.Properties.Resources.IDS_REJECTED + arg + ".log";
			}
			try
			{
				sw = new StreamWriter(path, append: true);
			}
			catch (Exception e)
			{
				// An out parameter must be assigned on every path, including the failing one.
				sw = null;
				AcPpDataGrid.HandleException(e);
			}
			return path;
		}

		/// <summary>
		/// Writes one tab-separated line per cell: "Class.Column = value", then the document name,
		/// the Excel file name and a timestamp. Nothing is written when the grid has no PnPID
		/// column. For example, an accepted change to column Size from an empty old value to "10"
		/// gives "X.Size = 10(Old value:Empty)".
		/// </summary>
		private void WriteLogFile(StreamWriter sw, DataGridViewCell cell, Common.MapCellValue cellMapValue, bool bAccept)
		{
			if (!m_pnIDDataGridView.Columns.Contains(Autodesk.ProcessPower.DataObjects.PnPDatabase.PnPID))
			{
				return;
			}
			string className = string.Empty;
			// In report view the class name comes from the first object linked to the row's PnPID.
			// Any exception, such as a non-numeric ID, leaves the class name empty, and the line
			// is still written.
			if (ParentControl.ModeId == "ReportView")
			{
				DataGridViewCell dataGridViewCell = cell.OwningRow.Cells[Autodesk.ProcessPower.DataObjects.PnPDatabase.PnPID];
				if (dataGridViewCell != null)
				{
					try
					{
						int pnpId = Convert.ToInt32(dataGridViewCell.Value);
						Autodesk.ProcessPower.DataLinks.PpObjectIdArray linkedPpObjIdArray = DLManager.FindAcPpObjectIds(pnpId, bFindAcPpObjectIds: false);
						className = DLManager.GetObjectClassname(linkedPpObjIdArray.First.Value);
					}
					catch (Exception)
					{
						className = string.Empty;
					}
				}
			}
			else if (m_pnIDDataGridView.Columns.Contains("PnPClassName") && cell.OwningRow.Cells["PnPClassName"] != null)
			{
				// Outside report view the class name is read from a PnPClassName column, when the
				// grid has one.
				className = cell.OwningRow.Cells["PnPClassName"].Value.ToString();
			}
			try
			{
				string documentName = string.Empty;
				// With no active document, the document field is left empty.
				if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != null)
				{
					documentName = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name;
				}
				string cellValueText = string.Empty;
				if (bAccept)
				{
					string oldValueText = (string.IsNullOrEmpty(cellMapValue.cellOldValue) ? "Empty" : cellMapValue.cellOldValue);
					cellValueText = cellMapValue.cellNewValue + "(Old value:" + oldValueText + ")";
				}
				else
				{
					cellValueText = cellMapValue.cellNewValue;
				}
				sw.Write("{0}.{1} = {2}\t", className, cell.OwningColumn.Name, cellValueText);
				sw.Write("{0}\t", documentName);
				sw.Write("{0}\t", cellMapValue.excelFileName);
				// The line ends with "\n" rather than WriteLine, so it is a bare line feed on
				// every platform.
				sw.Write("{0}\n", DateTime.Now.ToString());
			}
			catch (Exception e)
			{
				AcPpDataGrid.HandleException(e);
			}
		}

		/// <summary>
		/// Flushes before closing so buffered lines reach the file. Exceptions go to the shared
		/// handler and are not rethrown.
		/// </summary>
		public void CloseLogFile(StreamWriter sw)
		{
			try
			{
				sw.Flush();
				sw.Close();
			}
			catch (Exception e)
			{
				AcPpDataGrid.HandleException(e);
			}
		}

		/// <summary>
		/// Takes the column from the clicked cell first, and otherwise from the last right-clicked
		/// column index. The condition is the column identifier, a space and commandString. If
		/// neither source is set, nothing happens.
		/// </summary>
		private void filterForToolStripComboBox_MenuItemCommand(string commandString)
		{
			if (m_currentClickedCell == null && m_lastRightClickedColumnIndex == -1)
			{
				return;
			}
			string colName = null;
			if (m_currentClickedCell != null)
			{
				colName = MakeColumnNameForFilter(m_pnIDDataGridView.Columns[m_currentClickedCell.ColumnIndex]);
			}
			else if (m_lastRightClickedColumnIndex != -1)
			{
				colName = MakeColumnNameForFilter(m_pnIDDataGridView.Columns[m_lastRightClickedColumnIndex]);
			}
			if (colName != null)
			{
				string filterCondition = colName + " " + commandString;
				DoFilter(filterCondition);
				if (ParentControl != null)
				{
					ParentControl.EnableRemoveFilterButton(Filtered);
				}
			}
		}

		/// <summary>
		/// Hides rows equal to the clicked value. A DBNull or empty-text cell becomes a not-null
		/// test. For text, it also requires a non-empty string, so both forms of blank are hidden.
		/// Otherwise it builds "(col&lt;&gt;value or col is null)". The extra null test keeps rows
		/// whose value is null, because a comparison with null matches no row.
		/// </summary>
		private void filterExcludingSelectionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (m_currentClickedCell == null)
			{
				return;
			}
			string colName = MakeColumnNameForFilter(m_pnIDDataGridView.Columns[m_currentClickedCell.ColumnIndex]);
			string filterCondition = null;
			// IsNumericOrBooleanValue reads Value.GetType(), so Value must not be null. A DBNull
			// value has TypeCode.DBNull, which is not in that list, so it counts as text here.
			bool isText = !IsNumericOrBooleanValue(m_currentClickedCell);
			bool isEmptyText = false;
			if (isText)
			{
				isEmptyText = string.IsNullOrEmpty(m_currentClickedCell.Value as string);
			}
			if (IsCellValueNull(m_currentClickedCell) || (isText && isEmptyText))
			{
				if (isText)
				{
					filterCondition = $"{colName} IS NOT NULL AND {colName} <> {Autodesk.ProcessPower.DataObjects.PnPDatabase.ToSQLLiteral(string.Empty)}";
				}
				else
				{
					filterCondition = $"{colName} IS NOT NULL";
				}
			}
			else
			{
				filterCondition = $"({colName}<>{MakeCellValueForFilter(m_currentClickedCell)} or {colName} is null)";
			}
			DoFilter(filterCondition);
			if (ParentControl != null)
			{
				ParentControl.EnableRemoveFilterButton(Filtered);
			}
		}

		/// <summary>
		/// Mirror of the exclude handler: keeps only rows equal to the clicked value.
		/// </summary>
		private void filterBySelectionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (m_currentClickedCell == null)
			{
				return;
			}
			string colName = MakeColumnNameForFilter(m_pnIDDataGridView.Columns[m_currentClickedCell.ColumnIndex]);
			string filterCondition = null;
			bool isText = !IsNumericOrBooleanValue(m_currentClickedCell);
			bool isEmptyText = false;
			if (isText)
			{
				isEmptyText = string.IsNullOrEmpty(m_currentClickedCell.Value as string);
			}
			if (IsCellValueNull(m_currentClickedCell) || (isText && isEmptyText))
			{
				if (isText)
				{
					// A text cell that is null or empty matches both null and empty strings, since
					// both look blank in the grid.
					filterCondition = $"({colName} IS NULL or {colName}={Autodesk.ProcessPower.DataObjects.PnPDatabase.ToSQLLiteral(string.Empty)})";
				}
				else
				{
					filterCondition = $"{colName} IS NULL";
				}
			}
			else
			{
				// For example, an Int32 cell holding 5 gives "<column identifier>=5", unquoted. A
				// text value is quoted by ToSQLLiteral.
				filterCondition = $"{colName}={MakeCellValueForFilter(m_currentClickedCell)}";
			}
			DoFilter(filterCondition);
			if (ParentControl != null)
			{
				ParentControl.EnableRemoveFilterButton(Filtered);
			}
		}

		private void removeFilterToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Clears the whole filter, not only the last condition, and then updates the parent's
			// button from Filtered.
			RemoveFilter();
			if (ParentControl != null)
			{
				ParentControl.EnableRemoveFilterButton(Filtered);
			}
		}

		/// <summary>
		/// Accepts any IBindingListView data source and returns an empty string for any other
		/// source. DoFilter, Filtered and RemoveFilter only accept a PnPDataView.
		/// </summary>
		public string CurrentFilter
		{
			get
			{
				IBindingListView bindingListView = null;
				bindingListView = m_pnIDDataGridView.DataSource as IBindingListView;
				string filter = string.Empty;
				if (bindingListView != null)
				{
					filter = bindingListView.Filter;
				}
				return filter;
			}
		}

		public ListSortDescriptionCollection CurrentSortOrder
		{
			get
			{
				IBindingListView bindingListView = null;
				bindingListView = m_pnIDDataGridView.DataSource as IBindingListView;
				// Returns null when the data source is not an IBindingListView.
				return bindingListView?.SortDescriptions;
			}
		}

		/// <summary>
		/// Blank or whitespace conditions are ignored, and so are data sources that are not a
		/// PnPDataView. A new condition is ANDed onto the existing filter, so filters stack: "A=1"
		/// plus "B IS NULL" becomes "A=1 AND B IS NULL".
		/// </summary>
		private void DoFilter(string filterCondition)
		{
			if (filterCondition == null || filterCondition == string.Empty || filterCondition.Trim() == string.Empty)
			{
				return;
			}
			IBindingListView bindingListView = null;
			object dataSource = m_pnIDDataGridView.DataSource;
			if (dataSource is Autodesk.ProcessPower.DataObjects.PnPDataView)
			{
				bindingListView = (dataSource as Autodesk.ProcessPower.DataObjects.PnPDataView);
			}
			if (bindingListView == null)
			{
				return;
			}
			string filter = bindingListView.Filter;
			string filter2 = null;
			try
			{
				if (filter == null || filter == string.Empty || filter.Trim() == string.Empty)
				{
					filter2 = filterCondition;
				}
				else
				{
					filter2 = filter + " AND " + filterCondition;
				}
				// Setting Filter parses the expression, so an invalid expression throws here
				// rather than later.
				bindingListView.Filter = filter2;
			}
			catch (Exception)
			{
				// The message depends on whether a combined filter string had been built before
				// the exception.
				if (filter2 == null || filter2.Trim() == string.Empty)
				{
					MessageBox.Show(PnPDataGrid.Properties.Resources.IDS_NO_FILTER_INPUT_WARNING);
				}
				else
				{
					MessageBox.Show(PnPDataGrid.Properties.Resources.IDS_INVALID_FILTER_INPUT_WARNING);
				}
				// Puts the previous filter back, so a rejected condition leaves the rows as they
				// were.
				bindingListView.Filter = filter;
			}
			finally
			{
				// Runs on success and on failure, so the context menu always closes.
				m_pnpDataGridContextMenuStrip.Visible = false;
			}
			ReSetDataGridHScrollBar(false);
		}

		/// <summary>
		/// True only for a PnPDataView whose Filter contains text that is not whitespace. Callers
		/// use it to enable or disable the remove-filter button.
		/// </summary>
		public bool Filtered
		{
			get
			{
				IBindingListView bindingListView = null;
				object dataSource = m_pnIDDataGridView.DataSource;
				if (dataSource is Autodesk.ProcessPower.DataObjects.PnPDataView)
				{
					bindingListView = (dataSource as Autodesk.ProcessPower.DataObjects.PnPDataView);
				}
				if (bindingListView == null)
				{
					return false;
				}
				string filter = bindingListView.Filter;
				if (string.IsNullOrEmpty(filter) || string.IsNullOrEmpty(filter.Trim()))
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Listed types are written unquoted by MakeCellValueForFilter. Types not listed, such as
		/// Int64, DateTime and DBNull, return false and are quoted as text. A null Value throws.
		/// </summary>
		private bool IsNumericOrBooleanValue(DataGridViewCell cell)
		{
			switch (Type.GetTypeCode(cell.Value.GetType()))
			{
			case TypeCode.Boolean:
			case TypeCode.Char:
			case TypeCode.Byte:
			case TypeCode.Int16:
			case TypeCode.UInt16:
			case TypeCode.Int32:
			case TypeCode.UInt32:
			case TypeCode.Single:
			case TypeCode.Double:
			case TypeCode.Decimal:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Removes the filter only when the asset name equals m_viewName. Calls for other views do
		/// nothing.
		/// </summary>
		public void RemoveCurrentFilter(string currentAssetName)
		{
			if (!(currentAssetName != m_viewName))
			{
				RemoveFilter();
				if (ParentControl != null)
				{
					ParentControl.EnableRemoveFilterButton(Filtered);
				}
			}
		}

		/// <summary>
		/// The scroll bar reset runs even when the data source is not a PnPDataView.
		/// </summary>
		public void RemoveFilter()
		{
			IBindingListView bindingListView = null;
			object dataSource = m_pnIDDataGridView.DataSource;
			if (dataSource is Autodesk.ProcessPower.DataObjects.PnPDataView)
			{
				bindingListView = (dataSource as Autodesk.ProcessPower.DataObjects.PnPDataView);
			}
			if (bindingListView != null)
			{
				try
				{
					bindingListView.RemoveFilter();
				}
				catch (Exception e)
				{
					AcPpDataGrid.HandleException(e);
				}
				finally
				{
					m_pnpDataGridContextMenuStrip.Visible = false;
				}
			}
			ReSetDataGridHScrollBar(false);
		}

		/// <summary>
		/// Uses the bound DataPropertyName, not the header text, and quotes it as an identifier
		/// through ToSQLIdentifier.
		/// </summary>
		private string MakeColumnNameForFilter(DataGridViewColumn dgcol)
		{
			return Autodesk.ProcessPower.DataObjects.PnPDatabase.ToSQLIdentifier(dgcol.DataPropertyName);
		}

		private string MakeCellValueForFilter(DataGridViewCell cell)
		{
			string result = null;
			if (IsNumericOrBooleanValue(cell))
			{
				result = cell.Value.ToString();
			}
			else
			{
				result = Autodesk.ProcessPower.DataObjects.PnPDatabase.ToSQLLiteral(cell.Value);
			}
			return result;
		}

		/// <summary>
		/// Only DBNull counts as null here. A C# null Value throws on GetType.
		/// </summary>
		private bool IsCellValueNull(DataGridViewCell cell)
		{
			if (cell.Value.GetType() == typeof(DBNull))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Runs only when the grid has a PnPID column. When the left button is up, dragging is
		/// disabled, or a drag is already running, it resets m_ableToDragDrop to true and
		/// m_isDragging to false. A left-button move over an idle grid changes nothing here.
		/// </summary>
		private void m_pnIDDataGridView_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (!m_pnIDDataGridView.Columns.Contains(Autodesk.ProcessPower.DataObjects.PnPDatabase.PnPID))
			{
				return;
			}
			if (e.Button != MouseButtons.Left || !m_ableToDragDrop || m_isDragging)
			{
				if (!m_ableToDragDrop)
				{
					m_ableToDragDrop = true;
				}
				if (m_isDragging)
				{
					m_isDragging = false;
				}
			}
		}

		/// <summary>
		/// Starts a drag only on the cell recorded by the last mouse-down, when that cell is not
		/// being edited and its text is not empty. BeginCellValueDragging lets handlers cancel the
		/// drag or fill in Data and Target. These are kept for MouseUp, and true is returned. A
		/// throwing handler is reported and gives false.
		/// </summary>
		private bool InitiateDragging(int rowidx, int colidx)
		{
			if (rowidx >= 0 && rowidx < m_pnIDDataGridView.Rows.Count && colidx >= 0 && colidx < m_pnIDDataGridView.Columns.Count && colidx == m_lastClickedCellColumnIndex && rowidx == m_lastClickedCellRowIndex)
			{
				DataGridViewCell dataGridViewCell = m_pnIDDataGridView.Rows[rowidx].Cells[colidx];
				if (dataGridViewCell != null && !dataGridViewCell.IsInEditMode && dataGridViewCell.Value != null && !(dataGridViewCell.Value.ToString() == string.Empty))
				{
					try
					{
						Autodesk.ProcessPower.PnPDataManager.PnPDataManagerCellValueDragEventArgs pnPDataManagerCellValueDragEventArgs = new Autodesk.ProcessPower.PnPDataManager.PnPDataManagerCellValueDragEventArgs(DataManager, dataGridViewCell.RowIndex, dataGridViewCell.ColumnIndex, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);
						if (DataManager != null)
						{
							DataManager.DMDataView.FireBeginCellValueDragging(this, pnPDataManagerCellValueDragEventArgs);
						}
						if (pnPDataManagerCellValueDragEventArgs.Cancel)
						{
							return false;
						}
						m_pendingDropData = pnPDataManagerCellValueDragEventArgs.Data;
						m_pendingDropTarget = pnPDataManagerCellValueDragEventArgs.Target;
						m_isDragging = true;
						m_ableToDragDrop = true;
						return true;
					}
					catch (Exception e)
					{
						AcPpDataGrid.HandleException(e);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Forwards the press to the data manager, and any button other than Left is reported as
		/// Right. Only a left click on a real cell that is not being edited is recorded. Header
		/// clicks, which have a row index of -1, and other buttons reset the record to -1, so
		/// InitiateDragging refuses them.
		/// </summary>
		private void m_pnIDDataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (DataManager != null)
			{
				Autodesk.ProcessPower.PnPDataManager.PnPDMCellMouseEventArgs pnPDMCellMouseEventArgs = new Autodesk.ProcessPower.PnPDataManager.PnPDMCellMouseEventArgs(DataManager, e.RowIndex, e.ColumnIndex, null, (e.Button == MouseButtons.Left) ? Autodesk.ProcessPower.PnPDataManager.MouseButton.Left : Autodesk.ProcessPower.PnPDataManager.MouseButton.Right);
				DataManager.DMDataView.FireCellMouseDown(this, pnPDMCellMouseEventArgs);
			}
			if (e.Button == MouseButtons.Left && e.RowIndex >= 0 && e.RowIndex < m_pnIDDataGridView.Rows.Count && e.ColumnIndex >= 0 && e.ColumnIndex < m_pnIDDataGridView.Columns.Count)
			{
				DataGridViewCell dataGridViewCell = m_pnIDDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
				if (dataGridViewCell != null && !dataGridViewCell.IsInEditMode)
				{
					m_lastClickedCellColumnIndex = e.ColumnIndex;
					m_lastClickedCellRowIndex = e.RowIndex;
					return;
				}
			}
			m_lastClickedCellColumnIndex = -1;
			m_lastClickedCellRowIndex = -1;
		}

		/// <summary>
		/// Clears the recorded click on every release, so a drag can only start between a press and
		/// its release.
		/// </summary>
		private void m_pnIDDataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (DataManager != null)
			{
				Autodesk.ProcessPower.PnPDataManager.PnPDMCellMouseEventArgs pnPDMCellMouseEventArgs = new Autodesk.ProcessPower.PnPDataManager.PnPDMCellMouseEventArgs(DataManager, e.RowIndex, e.ColumnIndex, null, (e.Button == MouseButtons.Left) ? Autodesk.ProcessPower.PnPDataManager.MouseButton.Left : Autodesk.ProcessPower.PnPDataManager.MouseButton.Right);
				DataManager.DMDataView.FireCellMouseUp(this, pnPDMCellMouseEventArgs);
			}
			m_lastClickedCellColumnIndex = -1;
			m_lastClickedCellRowIndex = -1;
		}

		/// <summary>
		/// Copies the pending data and target into locals and clears the fields first, so each drop
		/// is delivered at most once. Only a release outside the grid's client area produces a
		/// drop. The data is wrapped in a DataObject at screen coordinates, with Copy, Move and
		/// Scroll allowed and a key state of 0.
		/// </summary>
		private void m_pnIDDataGridView_MouseUp(object sender, MouseEventArgs e)
		{
			if (m_pendingDropData != null && m_pendingDropTarget != null)
			{
				object pendingDropData = m_pendingDropData;
				Autodesk.AutoCAD.Windows.DropTarget pendingDropTarget = m_pendingDropTarget;
				m_pendingDropData = null;
				m_pendingDropTarget = null;
				if (!m_pnIDDataGridView.ClientRectangle.Contains(e.Location))
				{
					try
					{
						DataObject data = new DataObject(pendingDropData);
						Point point = m_pnIDDataGridView.PointToScreen(new Point(e.X, e.Y));
						DragEventArgs dropArgs = new DragEventArgs(data, 0, point.X, point.Y, DragDropEffects.Scroll | DragDropEffects.Move | DragDropEffects.Copy, DragDropEffects.Scroll | DragDropEffects.Move | DragDropEffects.Copy);
						pendingDropTarget.OnDrop(dropArgs);
					}
					catch (Exception ex)
					{
						AcPpDataGrid.HandleException(ex);
					}
				}
			}
			m_lastClickedCellColumnIndex = -1;
			m_lastClickedCellRowIndex = -1;
		}

		public void instantZoom()
		{
			// Zooms only when whole rows are selected, not just cells.
			if (m_pnIDDataGridView.SelectedRows.Count != 0)
			{
				ZoomToEntity();
			}
		}

		private void zoomToToolStripMenuItem_Click(object sender, EventArgs e)
		{
			instantZoom();
		}

		/// <summary>
		/// Order matters: the change is accepted first, then the entities are updated from the new
		/// values, and the main frame is refreshed last when the parent is a PnPDataGridMainFrame.
		/// </summary>
		private void acceptToolStripMenuItem_Click(object sender, EventArgs e)
		{
			AcceptCellChange();
			UpdateEntities();
			(m_parentControl as PnPDataGridMainFrame)?.RefreshDataGrid();
		}

		/// <summary>
		/// Runs once per selected cell, so a row with several selected cells is updated several
		/// times. If the PnPID cannot be read, Id stays -1 and UpdateEntity is still called with
		/// -1.
		/// </summary>
		public void UpdateEntities()
		{
			DataGridViewSelectedCellCollection selectedCells = m_pnIDDataGridView.SelectedCells;
			if (selectedCells == null || selectedCells.Count <= 0)
			{
				return;
			}
			foreach (DataGridViewCell current in selectedCells)
			{
				int Id = -1;
				try
				{
					Id = Convert.ToInt32(current.OwningRow.Cells[Autodesk.ProcessPower.DataObjects.PnPDatabase.PnPID].Value);
				}
				catch
				{
				}
				Utils.UpdateEntity(ProjectPart, Id);
			}
		}

		private void rejectToolStripMenuItem_Click(object sender, EventArgs e)
		{
			RejectCellChange();
		}

		/// <summary>
		/// Draws a one-pixel border in the grid's line color, starting one pixel above and to the
		/// left of the grid.
		/// </summary>
		private void m_dataGridPanel_Paint(object sender, PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics graphics = e.Graphics;
			Rectangle clientRectangle = m_pnIDDataGridView.ClientRectangle;
			clientRectangle.X = m_pnIDDataGridView.Location.X - 1;
			clientRectangle.Y = m_pnIDDataGridView.Location.Y - 1;
			clientRectangle.Width++;
			clientRectangle.Height += 2;
			graphics.DrawRectangle(new Pen(m_pnIDDataGridView.GridColor), clientRectangle);
		}

		private void m_dataGridPanel_SizeChanged(object sender, EventArgs e)
		{
			// The border depends on the grid's size, so the panel is repainted whenever it
			// resizes.
			m_dataGridPanel.Invalidate();
		}

		private void m_pnIDDataGridView_ColumnSortModeChanged(object sender, DataGridViewColumnEventArgs e)
		{
			_ = m_pnIDDataGridView.SelectedRows;
		}

		/// <summary>
		/// After sorting, row positions change, so the selection is rebuilt by PnPID from
		/// m_selectedItemsList. The current cell is found again from m_currentIdval. The loop
		/// assumes row i of the grid matches item i of the PnPDataView.
		/// </summary>
		private void m_pnIDDataGridView_Sorted(object sender, EventArgs e)
		{
			try
			{
				if (!m_pnIDDataGridView.Columns.Contains(Autodesk.ProcessPower.DataObjects.PnPDatabase.PnPID))
				{
					return;
				}
				Autodesk.ProcessPower.DataObjects.PnPDataView pnPDataView = m_pnIDDataGridView.DataSource as Autodesk.ProcessPower.DataObjects.PnPDataView;
				int currentId = m_currentIdval;
				int currentRowIndex = -1;
				// Detaching SelectionChanged stops each Selected change from raising the event. It
				// is reattached in finally and raised once afterwards.
				m_pnIDDataGridView.SelectionChanged -= m_pnIDDataGridView_SelectionChanged;
				try
				{
					for (int i = 0; i < m_pnIDDataGridView.Rows.Count; i++)
					{
						// SharedRow avoids unsharing every row. An Index of -1 marks a shared row,
						// which is unshared through Rows[i] only when it must become selected.
						DataGridViewRow dataGridViewRow = m_pnIDDataGridView.Rows.SharedRow(i);
						object obj = (pnPDataView[i] as Autodesk.ProcessPower.DataObjects.PnPRowView)[Autodesk.ProcessPower.DataObjects.PnPDatabase.PnPID];
						int rowId = -1;
						if (obj != DBNull.Value)
						{
							rowId = Convert.ToInt32(obj);
						}
						if (currentId == rowId)
						{
							currentRowIndex = i;
							if (m_selectedItemsList == null || m_selectedItemsList.Count == 0)
							{
								// With no saved selection, nothing remains to do once the current
								// row is found.
								break;
							}
						}
						// A null m_selectedItemsList is treated as empty.
						if (m_selectedItemsList != null && m_selectedItemsList.ContainsKey(rowId))
						{
							if (dataGridViewRow.Index == -1)
							{
								dataGridViewRow = m_pnIDDataGridView.Rows[i];
							}
							if (!dataGridViewRow.Selected)
							{
								dataGridViewRow.Selected = true;
							}
						}
						else if (dataGridViewRow.Index != -1 && dataGridViewRow.Selected)
						{
							dataGridViewRow.Selected = false;
						}
					}
				}
				finally
				{
					m_pnIDDataGridView.SelectionChanged += m_pnIDDataGridView_SelectionChanged;
				}
				m_pnIDDataGridView_SelectionChanged(this, new EventArgs());
				// Restores the current cell only when both the row and the column are known.
				// Failures are ignored so the rest of the sort handling still runs.
				if (currentRowIndex >= 0 && m_currentColumnIndex >= 0)
				{
					try
					{
						DataGridViewRow currentRow = m_pnIDDataGridView.Rows[currentRowIndex];
						SetCurrentCellValue(currentRow.Cells[m_currentColumnIndex]);
					}
					catch
					{
					}
				}
				ReSetDataGridHScrollBar(false);
			}
			catch (Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
			}
		}

		/// <summary>
		/// Releasing the key recorded during a modified press clears the Ctrl and Shift flags. Tab
		/// and the arrow keys mark the current cell as clicked.
		/// </summary>
		private void m_pnIDDataGridView_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyValue == m_keyvalue)
			{
				m_ctrlkeydown = false;
				m_shiftkeydown = false;
			}
			else if (e.KeyCode == Keys.Tab || e.KeyCode == Keys.Left || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Right)
			{
				m_bCurrentCellClicked = true;
			}
		}

		private void m_pnIDDataGridView_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Any modifier turns on MultiSelect and keeps the current cell selected, so Ctrl
				// or Shift selection extends from that cell. m_keyvalue stores the pressed key,
				// for example ControlKey when Ctrl alone goes down.
				if (e.Control || e.Alt || e.Shift)
				{
					m_keyvalue = e.KeyValue;
					if (!m_pnIDDataGridView.MultiSelect)
					{
						m_pnIDDataGridView.MultiSelect = true;
						m_pnIDDataGridView.CurrentCell.Selected = true;
					}
					if (e.Control)
					{
						m_ctrlkeydown = true;
					}
					else if (e.Shift)
					{
						m_shiftkeydown = true;
					}
				}
				// Delete clears editable text cells. It skips read-only cells, cells whose whole
				// row is selected, and the Tag column. The modeless operation starts with the
				// first cell that qualifies, so no operation opens when nothing is cleared.
				if (e.KeyCode == Keys.Delete)
				{
					bool operationStarted = false;
					DataGridViewSelectedCellCollection selectedCells = m_pnIDDataGridView.SelectedCells;
					foreach (DataGridViewCell item in selectedCells)
					{
						if (!(item is PnPDataGridViewTextBoxCell) || item.ReadOnly || item.OwningRow.Selected || (item.OwningColumn.DataPropertyName == "Tag"))
						{
							continue;
						}
						if (!operationStarted)
						{
							StartModelessOperation();
							operationStarted = true;
						}
						SetCellValue(item, DBNull.Value, true);
						try
						{
							string linearWeightColumn = "LinearWeight";
							string weightColumn = "Weight";
							// Clearing LinearWeight also clears Weight when the current table has
							// that column. Failures in this extra step are ignored.
							if (item.OwningColumn.DataPropertyName.Equals(linearWeightColumn) && m_currentTable.AllColumns.Contains(weightColumn))
							{
								SetCellValue(item.OwningRow.Cells[weightColumn], DBNull.Value, true);
							}
						}
						catch (Exception)
						{
						}
					}
					if (operationStarted)
					{
						EndModelessOperation();
					}
				}
				else if (e.KeyCode == Keys.X && e.Modifiers == Keys.Control)
				{
					if (AllowCut)
					{
						PerformCut();
					}
				}
				else if (e.KeyCode == Keys.C && e.Modifiers == Keys.Control)
				{
					if (AllowCopy)
					{
						PerformCopy();
					}
				}
				else if (e.KeyCode == Keys.V && e.Modifiers == Keys.Control && AllowPaste)
				{
					PerformPaste();
				}
				// Marking Return as handled stops the grid's default move to the next row when the
				// hot-key helper applies.
				if (e.KeyCode == Keys.Return && HotKeyHelperImplemented())
				{
					e.Handled = true;
				}
			}
			catch (Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
			}
		}

		/// <summary>
		/// Cut needs all of these: not in report preview, exactly one selected cell, a cell that is
		/// not read-only, a column other than Tag (compared without regard to case), and clipboard
		/// content from the grid.
		/// </summary>
		private bool AllowCut
		{
			get
			{
				if (m_bReportPreview)
				{
					return false;
				}
				if (m_pnIDDataGridView.SelectedCells.Count != 1)
				{
					return false;
				}
				if (m_pnIDDataGridView.SelectedCells[0].ReadOnly)
				{
					return false;
				}
				if (string.Compare(m_pnIDDataGridView.Columns[m_pnIDDataGridView.SelectedCells[0].ColumnIndex].DataPropertyName, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
				{
					return false;
				}
				if (m_pnIDDataGridView.GetClipboardContent() == null)
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// The value is copied to the clipboard before it is cleared. A BeginCellEdit handler can
		/// cancel the clear for a cell, and the clipboard still holds the copy. EndCellEdit fires
		/// only for cells that were cleared.
		/// </summary>
		private void PerformCut()
		{
			if (m_pnIDDataGridView.SelectedCells.Count != 1)
			{
				return;
			}
			try
			{
				DataObject clipboardContent = m_pnIDDataGridView.GetClipboardContent();
				if (clipboardContent != null)
				{
					Clipboard.SetDataObject(clipboardContent);
					bool operationStarted = false;
					Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
					for (int i = 0; i < m_pnIDDataGridView.SelectedCells.Count; i++)
					{
						if (!operationStarted)
						{
							StartModelessOperation();
							operationStarted = true;
						}
						DataGridViewCell dataGridViewCell = m_pnIDDataGridView.SelectedCells[i];
						int rowIndex = dataGridViewCell.RowIndex;
						int columnIndex = dataGridViewCell.ColumnIndex;
						if (DataManager != null)
						{
							Autodesk.ProcessPower.PnPDataManager.PnPDataManagerBeginCellEditEventArgs pnPDataManagerBeginCellEditEventArgs = new Autodesk.ProcessPower.PnPDataManager.PnPDataManagerBeginCellEditEventArgs(DataManager, rowIndex, columnIndex, mdiActiveDocument);
							DataManager.DMDataView.FireBeginCellEdit(this, pnPDataManagerBeginCellEditEventArgs);
							if (pnPDataManagerBeginCellEditEventArgs.Cancel)
							{
								continue;
							}
						}
						SetCellValue(m_pnIDDataGridView.SelectedCells[i], DBNull.Value, true);
						if (DataManager != null)
						{
							Autodesk.ProcessPower.PnPDataManager.PnPDataManagerEndCellEditEventArgs e = new Autodesk.ProcessPower.PnPDataManager.PnPDataManagerEndCellEditEventArgs(DataManager, rowIndex, columnIndex);
							DataManager.DMDataView.FireEndCellEdit(this, e);
						}
					}
					if (operationStarted)
					{
						EndModelessOperation();
					}
				}
			}
			catch (ExternalException ex)
			{
				AcPpDataGrid.HandleException(ex);
			}
			catch (Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
			}
		}

		/// <summary>
		/// Unlike cut and paste, copy is allowed in report preview, since it changes nothing.
		/// </summary>
		private bool AllowCopy
		{
			get
			{
				if (m_pnIDDataGridView.SelectedCells.Count != 1)
				{
					return false;
				}
				if (m_pnIDDataGridView.GetClipboardContent() == null)
				{
					return false;
				}
				return true;
			}
		}

		private void PerformCopy()
		{
			if (m_pnIDDataGridView.SelectedCells.Count != 1)
			{
				return;
			}
			try
			{
				DataObject clipboardContent = m_pnIDDataGridView.GetClipboardContent();
				if (clipboardContent != null)
				{
					Clipboard.SetDataObject(clipboardContent);
				}
			}
			catch (ExternalException ex)
			{
				AcPpDataGrid.HandleException(ex);
			}
			catch (Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
			}
		}

		/// <summary>
		/// Paste needs: not in report preview, at least one selected cell, and VerifyCellPaste
		/// agreeing. The Tag check looks only at the first selected cell's column.
		/// </summary>
		private bool AllowPaste
		{
			get
			{
				if (m_bReportPreview)
				{
					return false;
				}
				if (m_pnIDDataGridView.SelectedCells.Count <= 0)
				{
					return false;
				}
				if (!VerifyCellPaste())
				{
					return false;
				}
				if (string.Compare(m_pnIDDataGridView.Columns[m_pnIDDataGridView.SelectedCells[0].ColumnIndex].DataPropertyName, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
				{
					return false;
				}
				if (Clipboard.GetText() == null)
				{
					return false;
				}
				return true;
			}
		}
	}
}
