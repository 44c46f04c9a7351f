/*
 * Custom painting and edit bracketing for a grid of database rows. The cell-painting handler finds
 * each cell's row id and column metadata and sets a tooltip on external-database columns whose
 * datasource cannot connect. It then picks selection colors from the changed-cells map, paints the
 * cell, hatches off-spec values and adds acquisition buttons, question marks and tooltips. Row
 * headers get a question-mark image for changed rows and hatching for off-spec rows. RowValidating
 * opens a document lock and modeless operation when a cell value changed, and RowValidated closes
 * it and clears the flag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Interop;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.ProjectManager.Acquisition;
using System.Linq;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.DataGrid
{
	public partial class PnPDataGridViewControl : UserControl
	{
		private void m_pnIDDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// Column header cells (row index -1) are left to the grid's default painting.
			if (e.RowIndex < 0) return;
			int rowid = -1;
			PnPRowView row = null;

			// SharedRow reads the row without unsharing it, so painting does not force each
			// painted row to become unshared.
			DataGridViewRow sharedRow = m_pnIDDataGridView.Rows.SharedRow(e.RowIndex);

			PnPDataView view = m_pnIDDataGridView.DataSource as PnPDataView;
			if (view != null)
				row = view[e.RowIndex] as PnPRowView;

			// rowid stays -1 unless the data source is a PnPDataView with a row at this index and
			// the grid has a PnPID column; -1 then fails every rowid > 0 test below.
			if (row != null && m_pnIDDataGridView.Columns.Contains(PnPDatabase.PnPID))
				rowid = row.RowId;

			// A non-negative column index is a data cell; -1 is the row header, handled in the
			// else branch and the block after it.
			if (e.ColumnIndex >= 0)
			{
				// The row id and column name together form the lookup key into changeCells.
				MapCellKey key;
				key.id = rowid;
				DataGridViewCell cell = sharedRow.Cells[e.ColumnIndex];
				DataGridViewColumn col = m_pnIDDataGridView.Columns[e.ColumnIndex];
				key.colName = col.Name;

				// Every data column's Tag must hold a table/column pair, because this unboxing
				// cast throws on any other value.
				KeyValuePair<PnPTable, PnPColumn> colInfo = (KeyValuePair<PnPTable, PnPColumn>)col.Tag;

				// columns of an external database get a tooltip when that database cannot be reached
				if (PnPDatabase.CompareIdentifiers(colInfo.Value.Name, col.Name) == 0)
				{
					PnPTable table = colInfo.Key;
					PnPColumn column = colInfo.Value;
					// Only extension columns that name an external reference are checked; all
					// other columns keep their tooltip.
					if (column.IsExtensionColumn)
					{
						string xrefName = column.ExtensionName;
						if (!string.IsNullOrEmpty(xrefName))
						{
							PnPXDbReferenceManager xdbManager = table.Database?.XDbReferenceManager;
							if (xdbManager != null)
							{
								// The reference set comes from the project reference when IsNewXDb
								// is set, otherwise from the manager itself; names match
								// case-insensitively and the first match is used.
								PnPXDbReferenceCollection references = xdbManager.IsNewXDb ? xdbManager.ProjectReference?.References : xdbManager.References;
								PnPXDbReference reference = references?.Where(r => string.Compare(r.Name, xrefName, StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();
								if (reference != null)
								{
									string datasourceName = reference.Referenced.DatasourceName;
									PnPXDbDatasource datasource = xdbManager.Datasources[datasourceName];
									bool bConnected = false;
									// Connection is tried each time the cell paints; any
									// exception, including one from a missing datasource entry,
									// counts as unconnected.
									try
									{
										datasource.Connect(string.Empty, string.Empty);
										bConnected = true;
									}
									catch
									{
									}

									// The tooltip is only set here, never cleared when a later
									// connect succeeds.
									if (!bConnected)
										cell.ToolTipText = PnPDataGrid.Properties.Resources.IDS_Tooltip_XDB_Unconnected;
								}
							}
						}
					}
				}

				Color backColor = m_pnIDDataGridView.DefaultCellStyle.SelectionBackColor;
				Color foreColor = m_pnIDDataGridView.DefaultCellStyle.SelectionForeColor;
				bool bHighlightChangedCell = false;
				// A changed cell selected alone (row not selected) is drawn yellow and later
				// outlined in red. For unchanged cells, a fully selected row gets normal colors so
				// its cells look unselected, and RowPostPaint outlines the row instead.
				if (changeCells != null &&
					changeCells.ContainsKey(key))
				{
					if (!sharedRow.Selected &&
						cell.Selected)
					{
						backColor = Color.Yellow;
						foreColor = SystemColors.WindowText;
						bHighlightChangedCell = true;
					}
				}
				else
				{
					if (!sharedRow.Selected)
					{
						backColor = m_pnIDDataGridView.DefaultCellStyle.SelectionBackColor;
						foreColor = m_pnIDDataGridView.DefaultCellStyle.SelectionForeColor;
					}
					else
					{
						backColor = m_pnIDDataGridView.DefaultCellStyle.BackColor;
						foreColor = m_pnIDDataGridView.DefaultCellStyle.ForeColor;
					}
				}

				// The chosen colors go into the cell style so the e.Paint calls below, or the
				// grid's default paint, use them.
				cell.Style.SelectionBackColor = backColor;
				cell.Style.SelectionForeColor = foreColor;
				bool bPaintAcquiredMark = false;
				AcquisitionStatus? acStatus = null;
				IPnPAcquisiteCell acqCell = cell as IPnPAcquisiteCell;

				// Cells that are not acquisition cells return without setting Handled, so the grid
				// paints them by default with the style just set.
				if (acqCell == null)
					return;

				// The cell's own project wins; the control's ProjectPart is the fallback.
				Project project = acqCell.ProjectPart;
				if (project == null)
					project = ProjectPart;

				if (project == null)
					return;

				// Status is queried only for unchanged cells; for changed cells acStatus stays
				// null, and a null status masked with any flag is null, so every flag test on it
				// is false.
				if (changeCells != null && !changeCells.ContainsKey(key))
				{
					acStatus = project.GetAcquisitionStatus(rowid, acqCell.PropertyName);
					// For example, a cell in acquisition mode with NoDataSource gets true here, so
					// its text is left out and a "?" is drawn in its place at the next call.
					bPaintAcquiredMark = (acqCell.IsAquisiteMode &&
									(acStatus & (AcquisitionStatus.NoDataSource | AcquisitionStatus.MultipleSource)) > (AcquisitionStatus)0);
				}

				// Painting two pixels short in width and height leaves the cell's right and bottom
				// edge strips unpainted and keeps the red rectangle inside the cell.
				Rectangle bounds = new Rectangle(e.CellBounds.Left,
													e.CellBounds.Top,
													e.CellBounds.Width - 2,
													e.CellBounds.Height - 2);

				if (bPaintAcquiredMark)
					e.Paint(bounds, DataGridViewPaintParts.All ^ DataGridViewPaintParts.ContentForeground);
				else
					e.Paint(bounds, DataGridViewPaintParts.All);

				if (bHighlightChangedCell)
				{
					e.Graphics.DrawRectangle(Pens.Red, bounds);
				}

				// Hatching is drawn after the normal paint so it lies over the background.
				HatchOffSpecCell(rowid, cell, e);

				// row is dereferenced only when m_bDocumentReport is set, so that mode needs a
				// PnPDataView source.
				if (m_bDocumentReport && string.Compare(row["PnPType"].ToString(), "FOLDER", StringComparison.OrdinalIgnoreCase) == 0)
					cell.ReadOnly = true;

				// The button must be drawn first, because it updates IsAquisiteMode, which the
				// question-mark step then reads.
				if (changeCells != null && !changeCells.ContainsKey(key))
				{
					DrawAcquiringStatusButton(e, rowid, cell, acStatus);
					DrawQuestionMarkAndSetCellToolTip(e, rowid, cell, acStatus);
				}

				// Handled stops the grid from painting over the custom drawing.
				e.Handled = true;
				return;
			}
			else if (rowid > 0 && RowHasChanges(rowid))
			{
				// The image is drawn first and the border over it; execution then falls through,
				// so off-spec hatching below can cover it.
				Bitmap bmQuestionMark = PnPDataGrid.Properties.Resources.QuestionHeader;
				e.Graphics.DrawImage(bmQuestionMark, e.CellBounds.Left + 1, e.CellBounds.Top + 1, e.CellBounds.Width - 2, e.CellBounds.Height - 2);
				e.Paint(e.CellBounds, DataGridViewPaintParts.Border);
				e.Handled = true;
			}

			// Only row headers reach here, since the data-cell branch always returns.
			if (rowid > 0)
			{
				if (ProjectPart == null)
					return;

				if (!ProjectPart.IsSpecDrivenProject())
					return;

				PnPDataGridMainFrame datagridControl = ParentControl as PnPDataGridMainFrame;

				if (datagridControl == null || !datagridControl.Visible)
					return;

				if (datagridControl.IsOffSpecRowId(rowid))
				{
					HatchCell(datagridControl, e);
					e.Handled = true;
				}
			}
		}
		/// <summary>
		/// The hatch fills the whole cell, so the right and bottom grid lines are redrawn over it
		/// and the content is painted last to stay readable.
		/// </summary>
		private void HatchCell(PnPDataGridMainFrame mainFrame, DataGridViewCellPaintingEventArgs e)
		{
			Color bgColor = mainFrame.HatchBackColor;
			Color fgColor = mainFrame.HatchForeColor;
			HatchBrush hatchBrush = new HatchBrush(HatchStyle.LightDownwardDiagonal, fgColor, bgColor);

			Pen myPen = new Pen(new SolidBrush(m_pnIDDataGridView.GridColor));

			e.Graphics.FillRectangle(hatchBrush, e.CellBounds);

			// Bottom and Right are exclusive, so an offset of 1 puts each line on the cell's last
			// pixel row or column.
			int nOffset = 1;
			// Draw lower and right-side Borders
			e.Graphics.DrawLine(myPen, e.CellBounds.Left, e.CellBounds.Bottom - nOffset,
										e.CellBounds.Right - nOffset, e.CellBounds.Bottom - nOffset);
			e.Graphics.DrawLine(myPen, e.CellBounds.Right - nOffset, e.CellBounds.Top,
										e.CellBounds.Right - nOffset, e.CellBounds.Bottom);

			// Row header cells also get a two-pixel line on their left edge.
			if (e.ColumnIndex < 0)
			{
				myPen.Width = 2;
				e.Graphics.DrawLine(myPen,
									e.CellBounds.Left,
									e.CellBounds.Top,
									e.CellBounds.Left,
									e.CellBounds.Bottom);
			}

			e.PaintContent(e.CellBounds);
		}

		/// <summary>
		/// Only the spec and size columns are ever hatched here, and only in a spec-driven project
		/// whose row class has spec driving enabled and whose main frame is visible.
		/// </summary>
		private void HatchOffSpecCell(int rowId, DataGridViewCell cell, DataGridViewCellPaintingEventArgs e)
		{
			if (!m_bIsSpecDrivenProject)
				return;

			string className = DLManager.GetObjectClassname(rowId);
			if (string.IsNullOrEmpty(className))
				return;

			if (!IsSpecDrivenEnabledForClass(className))
				return;

			PnPDataGridMainFrame datagridControl = ParentControl as PnPDataGridMainFrame;

			if (datagridControl == null || !datagridControl.Visible)
				return;

			// The column index is non-negative here because this is called only from the data-cell
			// branch.
			DataGridViewColumn column = m_pnIDDataGridView.Columns[e.ColumnIndex];
			if (column == null || column.Tag == null)
				return;

			KeyValuePair<PnPTable, PnPColumn> colInfo = (KeyValuePair<PnPTable, PnPColumn>)column.Tag;
			// A null value is validated as an empty string.
			string strCellValue = cell.Value == null ? string.Empty : cell.Value.ToString();

			if (PnPDatabase.CompareIdentifiers(colInfo.Value.Name, PNPCOLNAME_SPEC) == 0)
			{
				if (!IsSpecValid(strCellValue))
				{
					HatchCell(datagridControl, e);
				}
			}
			else if (PnPDatabase.CompareIdentifiers(colInfo.Value.Name, PNPCOLNAME_SIZE) == 0)
			{
				// A size is judged against the spec in the same row; with no spec column the size
				// is not checked.
				DataGridViewColumn specColumn = FindDataGridViewColumn(PNPCOLNAME_SPEC);
				if (specColumn == null)
					return;

				DataGridViewCell specCell = m_pnIDDataGridView.Rows[e.RowIndex].Cells[specColumn.Index];
				string spec = specCell.Value == null ? string.Empty : specCell.Value.ToString();

				if (!IsPartSizeValid(spec, className, strCellValue))
				{
					HatchCell(datagridControl, e);
				}
			}
		}

		/// <summary>
		/// Nothing is drawn while the cell is being edited, so the editing control is not
		/// overdrawn.
		/// </summary>
		private void DrawQuestionMarkAndSetCellToolTip(DataGridViewCellPaintingEventArgs e, int rowId, DataGridViewCell cell, AcquisitionStatus? status)
		{
			if (cell.IsInEditMode)
				return;

			IPnPAcquisiteCell acqCell = cell as IPnPAcquisiteCell;
			if (acqCell == null)
				return;

			if (acqCell.IsAquisite)
			{
				if (acqCell.IsAquisiteMode.Equals(true))
				{
					if ((status & (AcquisitionStatus.NoDataSource | AcquisitionStatus.MultipleSource)) > (AcquisitionStatus)0)
					{
						SolidBrush brush = new SolidBrush(e.CellStyle.ForeColor);
						Font cellFont = e.CellStyle.Font;
						SizeF fontSize = e.Graphics.MeasureString("?", cellFont);
						// The "?" is centered vertically and left-aligned; for a cell at Y 40 with
						// height 22 and a 16-pixel font, top = 40 + (22 - 16) / 2 = 43.
						float top = e.CellBounds.Y + (e.CellBounds.Height - fontSize.Height) / 2;
						e.Graphics.DrawString("?", cellFont, brush, e.CellBounds.X, top);
					}
				}

				// The tooltip is set for every acquisition cell, in or out of acquisition mode.
				SetCellToolTipByAcquireStatus(cell, status);
			}
		}

		private void DrawAcquiringStatusButton(DataGridViewCellPaintingEventArgs e, int rowId, DataGridViewCell cell, AcquisitionStatus? status)
		{
			IPnPAcquisiteCell acqCell = cell as IPnPAcquisiteCell; 
			if (acqCell == null)
				return;

			if (!acqCell.IsAquisite)
				return;

			// A null status or one without Defined turns acquisition mode off.
			acqCell.IsAquisiteMode = (status & AcquisitionStatus.Defined) > (AcquisitionStatus)0;

			try
			{
				// The cell is editable only when its property is not read-only and it is not in
				// acquisition mode.
				if (IsAcquisitionPropertyReadOnly(acqCell))
				{
					cell.ReadOnly = true;
				}
				else if (acqCell.IsAquisiteMode)
				{
					cell.ReadOnly = true;
				}
				else
				{
					cell.ReadOnly = false;
				}

				// The button appears only on a selected cell, as a square STATEBUTTONWIDTH wide at
				// the top of its right edge; for a cell at X 100 and width 120 it starts at 220 -
				// STATEBUTTONWIDTH.
				if (cell.Selected)
				{
					// The acquired bitmap marks acquisition mode, the local bitmap marks a local
					// value.
					Bitmap bitmap = sm_acqBitmap;
					if(!acqCell.IsAquisiteMode)
						bitmap = sm_locBitmap;

					Rectangle bitmapBounds = e.CellBounds;
					bitmapBounds.X = bitmapBounds.X + (e.CellBounds.Width - STATEBUTTONWIDTH);
					bitmapBounds.Width = STATEBUTTONWIDTH;
					bitmapBounds.Height = bitmapBounds.Width;
					Rectangle currBoundsForButtonDraw = bitmapBounds;
					ButtonRenderer.DrawButton(e.Graphics, bitmapBounds, bitmap, currBoundsForButtonDraw, false, System.Windows.Forms.VisualStyles.PushButtonState.Normal);
					// The rectangle is kept in screen coordinates; each selected cell painted
					// overwrites the previous one.
					m_BitmapRect = bitmapBounds;
					m_BitmapRect.Location = m_pnIDDataGridView.PointToScreen(bitmapBounds.Location);
				}
			}
			catch (Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
			}
		}

		/// <summary>
		/// Tooltips follow a fixed priority: no source, multiple sources, defined (conflict or the
		/// acquire text with its source), then local; a null status or none of these leaves the old
		/// tooltip.
		/// </summary>
		private void SetCellToolTipByAcquireStatus(DataGridViewCell cell, AcquisitionStatus? status)
		{
			IPnPAcquisiteCell acqCell = cell as IPnPAcquisiteCell;
			if (acqCell == null)
				return;

			if ((status & AcquisitionStatus.NoDataSource) > (AcquisitionStatus)0)
			{
				cell.ToolTipText = PnPDataGrid.Properties.Resources.IDS_Tooltip_NoDataSource;
				return;
			}

			if ((status & AcquisitionStatus.MultipleSource) > (AcquisitionStatus)0)
			{
				cell.ToolTipText = PnPDataGrid.Properties.Resources.IDS_Tooltip_MultipleSource;
				return;
			}

			if ((status & AcquisitionStatus.Defined) > (AcquisitionStatus)0)
			{
				if (string.IsNullOrEmpty(acqCell.ClassName)
				   || string.IsNullOrEmpty(acqCell.PropertyName))
				   return;

				var acqDef = AcPpDataGrid.GetAcqDefFromClassName(ProjectPart, acqCell.ClassName, acqCell.PropertyName);
				if (acqDef == null) return;

				if (IsAcqCellAcquireDefConflict(acqCell, acqDef))
				{
					cell.ToolTipText = PnPDataGrid.Properties.Resources.IDS_Tooltip_Conflict;
					return;
				}

				cell.ToolTipText = String.Concat(PnPDataGrid.Properties.Resources.IDS_ACQUIRE_TEXT, " ", acqDef.SourceProperty.ToString());
				return;
			}

			if ((status & AcquisitionStatus.Local) > (AcquisitionStatus)0)
			{
				cell.ToolTipText = PnPDataGrid.Properties.Resources.IDS_LOCAL_TEXT;
			}
		}

		/// <summary>
		/// check if the property sync to is different from the property the current cell represent
		/// </summary>
		/// <param name="acqCell">current cell</param>
		/// <param name="acqDef">property sync from</param>
		/// <returns>method that check if the property sync from is different from the property the current cell represent</returns>
		private bool IsAcqCellAcquireDefConflict(IPnPAcquisiteCell acqCell, PnPAcquisitionDefinition acqDef)
		{
			// Only object-property sources are compared; drawing and project properties never
			// conflict, and any other source leaves both types empty and so equal.
			if (acqCell == null || acqDef == null)
				return false;

			PnPProperty acqSourceProperty = acqDef.SourceProperty;
			if (acqSourceProperty == null)
				return false;

			if (acqSourceProperty is PnPDrawingProperty || acqSourceProperty is PnPProjectProperty)
				return false;

			// get source and destination types, type information is required for comparing the types.
			string sourceClassName = string.Empty;
			string sourcePropertyName = string.Empty;
			string sourceType = string.Empty;
			string destType = string.Empty;
			if (acqSourceProperty is PnPObjectProperty)
			{
				PnPObjectProperty acqObjectProperty = acqSourceProperty as PnPObjectProperty;
				sourceClassName = acqObjectProperty.ClassName;
				sourcePropertyName = acqObjectProperty.PropertyName;
				PnPTable table = pnpDatabase.Tables[sourceClassName];
				if (table == null)
					return false;
				// The types are the columns' "type" attributes, compared as exact strings below.
				sourceType = table.GetColumnAttribute(sourcePropertyName, "type");

				if (pnpDatabase.Tables[acqCell.ClassName] == null)
					return false;

				destType = pnpDatabase.Tables[acqCell.ClassName].GetColumnAttribute(acqCell.PropertyName, "type");
			}

			// a conflict exists when the source and destination types differ
			if (sourceType != destType)
				return true;

			return false;
		}

		/// <summary>
		/// Selected rows get a black outline across all visible columns plus the row header width,
		/// standing in for the selection colors CellPainting removes. Exceptions are swallowed so
		/// one row cannot stop painting.
		/// </summary>
		private void m_pnIDDataGridView_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
		{
			try
			{
				if ((e.State & DataGridViewElementStates.Selected) != 0)
				{
					//draw shading box
					Rectangle rowBounds = e.RowBounds;

					//calculate width of columns drawn
					int columnWidth = m_pnIDDataGridView.Columns.GetColumnsWidth(DataGridViewElementStates.Visible)
						+ GridView.RowHeadersWidth;

					//draw rectangle
					e.Graphics.DrawRectangle(Pens.Black, rowBounds.Left, rowBounds.Top,
						columnWidth, rowBounds.Height - 2);
				}

				//draw row headers explicitly
				e.PaintHeader(DataGridViewPaintParts.All);

				// This runs for each painted row, after its header is drawn.
				SetAcquiringCellProperty(e.RowIndex);
			}
			catch (Exception)
			{
			}
		}

		private void ShowAcceptFinalWarning(Int32 nSkippedCells, Int32 nTotalCells)
		{
			// The message shows the skipped and total counts and appears only when at least one
			// cell was skipped.
			if (nSkippedCells > 0)
				MessageBox.Show(this,
				String.Format(PnPDataGrid.Properties.Resources.IDS_NotAccepted_Text, nSkippedCells, nTotalCells),
				PnPDataGrid.Properties.Resources.IDS_Title_Warning,
				MessageBoxButtons.OK,
				MessageBoxIcon.Information);
		}

		/// <summary>
		/// Start the modeess operation for table undo and redo operation
		/// </summary> 
		public void StartModelessOperation()
		{
			// No active document means no lock; an existing lock means an operation is already
			// open, so a second call does nothing.
			if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == null)
				return;

			if (m_oDocLock != null)
				return;

			try
			{
				// The lock is taken even during undo, but the modeless operation and edit flag are
				// set only when not undoing.
				m_oDocLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();

				if (!DLManager.IsUndoing && m_oDocLock != null)
				{
					CommonUIUtils.startModelessOperation("PNPPROP_CHNG", "P&ID Edit");	//NOXLATE
					ParentControl.IsEditInProgress = true;
				}
			}
			catch { }
		}

		/// <summary>
		/// End the modeless operation for table undo and redo operation
		/// </summary> 
		public void EndModelessOperation()
		{
			try
			{
				// During undo no operation is ended here, but the lock is still released, and
				// finally clears both the lock and the changed flag.
				if(DLManager.IsUndoing)
				{
					m_oDocLock?.Dispose();
					return;
				}

				// Outside undo the edit flag is cleared, the operation ended and the command
				// prompt restored before the lock is released.
				if (m_oDocLock != null)
				{
					if (!DLManager.IsUndoing)
					{
						ParentControl.IsEditInProgress = false;
						CommonUIUtils.endModelessOperation("PNPPROP_CHNG", "P&ID Edit");	//NOXLATE
						Autodesk.AutoCAD.Internal.Utils.PostCommandPrompt();
					}

					m_oDocLock.Dispose();
				}
			}
			catch
			{
				// otherwise do nothing
			}
			finally
			{
				// Clearing the lock here lets the next StartModelessOperation take a new lock.
				m_bCellValueChanged = false;
				m_oDocLock = null;
			}
		}

		/// <summary>
		/// Method to cache the value of IsEditInProgress in Undo or redo Transaction
		/// </summary>
		/// <param name="bEditInProgress">cache value</param>
		public void SetIsEditInProgress(bool bEditInProgress)
		{
			ParentControl.IsEditInProgress = bEditInProgress;
		}


		private void m_pnIDDataGridView_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
		{
			// An operation opens only after a cell value changed; RowValidated always ends it and
			// resets that flag.
			if (!m_bCellValueChanged)
				return;
			StartModelessOperation();
		}

		private void m_pnIDDataGridView_RowValidated(object sender, DataGridViewCellEventArgs e)
		{
			EndModelessOperation();
		}

		private void m_pnIDDataGridView_MouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				// Over a cell in zoom mode, a theme-specific zoom cursor is created once and
				// reused, and the other theme's cached cursor is dropped so a theme change loads a
				// new one.
				if (m_pnIDDataGridView.HitTest(e.X, e.Y).Type == DataGridViewHitTestType.Cell && m_parentControl.DoZoom)
				{
					Cursor cursor = null;
					if (Utils.IsDarkTheme())
					{
						if (m_DarkZoomCursor == null)
						{
							m_DarkZoomCursor = new Cursor(HiPPiUtils.GetImageHandle("RCDATA_ICO_DARK_ZOOM_SELECT"));
						}
						cursor = m_DarkZoomCursor;
						m_LightZoomCursor = null;
					}
					else
					{
						if (m_LightZoomCursor == null)
						{
							m_LightZoomCursor = new Cursor(HiPPiUtils.GetImageHandle("RCDATA_ICO_LIGHT_ZOOM_SELECT"));
						}
						cursor = m_LightZoomCursor;
						m_DarkZoomCursor = null;
					}
					if (cursor != null)
						GridView.Cursor = cursor;
					// Returning here skips drag handling while zooming.
					return;
				}
				else
				{
					m_DarkZoomCursor = null;
					m_LightZoomCursor = null;
					this.Cursor = Cursors.Default;
				}

				// If the mouse moves outside the rectangle, start the drag.
				if (e.Button == MouseButtons.Left)
				{
					Rectangle epClientRectangle = new Rectangle(
						new Point(m_pnIDDataGridView.Location.X,
								  m_pnIDDataGridView.Location.Y),
						new Size(m_pnIDDataGridView.Size.Width,
								 m_pnIDDataGridView.Size.Height));

					// Dragging starts from the cell under the stored mouse-down point, not the
					// current position.
					if (!epClientRectangle.Contains(e.Location))
					{
						DataGridView.HitTestInfo oHitInfo = m_pnIDDataGridView.HitTest(m_XMouseDown, m_YMouseDown);
						InitiateDragging(oHitInfo.RowIndex, oHitInfo.ColumnIndex);
					}
				}
			}
			catch (Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
			}
		}

		public void RefreshTopLeftHeader()
		{
			// Invalidating the top-left header cell makes the grid repaint it.
			if (GridView.TopLeftHeaderCell != null)
				GridView.InvalidateCell(GridView.TopLeftHeaderCell);
		}
	};
};
