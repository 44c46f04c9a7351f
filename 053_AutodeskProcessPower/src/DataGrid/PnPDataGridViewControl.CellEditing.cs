/*
 * Keeps a separate horizontal scrollbar in step with the grid's horizontal scroll offset, runs the
 * begin and end of cell edits, and holds helpers for paste checks, column freezing, class
 * hierarchy lookup and accepting or rejecting imported cell changes. Two flags,
 * m_scrollDrivenByHScrollbar and m_scrollDrivenByDataGridView, are set while one scroll handler
 * changes the other side, so the opposite handler returns at once and the two handlers do not feed
 * each other. A cell edit starts by notifying the data manager, then opening or activating the
 * row's drawing, then notifying again with that document. Ending an edit turns the data link
 * handler off, validates, clears error text, and then either marks the active drawing modified or
 * updates the entity, re-enabling the handler in finally.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// PnPDataGridViewControl
    /// </summary>
	public partial class PnPDataGridViewControl : UserControl
	{
		/// <summary>
		/// Removing a column changes the total visible width, so the scrollbar range is rebuilt and
		/// the current position is kept where the range still allows it.
		/// </summary>
		private void m_pnIDDataGridView_ColumnRemoved(object sender, DataGridViewColumnEventArgs e)
		{
			ReSetDataGridHScrollBar(false);
		}

		/// <summary>
		/// A width change alters the scrollable width in the same way a removed column does.
		/// </summary>
		private void m_pnIDDataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			ReSetDataGridHScrollBar(false);
		}

		/// <summary>
		/// Rebuilds Minimum, Maximum, LargeChange, Value and Visible of the scrollbar from the
		/// visible column widths and the grid's display width. A true resetHScrollValue moves both
		/// the scrollbar and the grid back to offset 0. Nothing happens while m_skipHScrollReset is
		/// set.
		/// </summary>
		private void ReSetDataGridHScrollBar(bool resetHScrollValue)
		{
			try
			{
				if (m_skipHScrollReset)
				{
					return;
				}

				// While this flag is set, m_pnIDDataGridView_Scroll ignores scroll events raised
				// by the offset changes below. The finally block clears it even when an exception
				// is thrown.
				m_scrollDrivenByHScrollbar = true;
				// With no visible column there is nothing to scroll, so the bar collapses to a
				// zero range and is hidden.
				if (null == m_pnIDDataGridView.Columns ||
					m_pnIDDataGridView.Columns.Count == 0 ||
					m_pnIDDataGridView.Columns.GetFirstColumn(DataGridViewElementStates.Visible) == null)
				{
					m_dataGridViewHScroll.Minimum = 0;
					m_dataGridViewHScroll.Maximum = 0;
					m_dataGridViewHScroll.SmallChange = 1;
					m_dataGridViewHScroll.LargeChange = 1;
					m_dataGridViewHScroll.Value = 0;
					m_dataGridViewHScroll.Visible = false;
					m_scrollDrivenByHScrollbar = false;
					return;
				}
				// The room for columns is the display width minus the row headers. For example, a
				// display width of 800, headers of 40 and visible columns of 700 give 760 >= 700,
				// so the bar is hidden and the offset goes back to 0.
				int totalLeftSpaceTaken = m_pnIDDataGridView.RowHeadersWidth;
				Rectangle rec = m_pnIDDataGridView.DisplayRectangle;
				int oldScrollValue = m_dataGridViewHScroll.Value;
				int totalColumnsWidth = m_pnIDDataGridView.Columns.GetColumnsWidth(DataGridViewElementStates.Visible);
				if (rec.Width - totalLeftSpaceTaken >= totalColumnsWidth)
				{
					m_dataGridViewHScroll.Minimum = 0;
					m_dataGridViewHScroll.Maximum = 0;
					m_dataGridViewHScroll.SmallChange = 1;
					m_dataGridViewHScroll.LargeChange = 1;
					m_dataGridViewHScroll.Value = 0;
					m_pnIDDataGridView.HorizontalScrollingOffset = 0;
					m_dataGridViewHScroll.Visible = false;
				}
				else
				{
					int lastVisibleColumnDisplayIndex;
					// Visible and Frozen are both required states here, so this finds the last
					// visible frozen column. Without one the display index becomes -1.
					DataGridViewColumn lastDisplayedCol = m_pnIDDataGridView.Columns.GetLastColumn(DataGridViewElementStates.Visible | DataGridViewElementStates.Frozen, DataGridViewElementStates.None);
					if (lastDisplayedCol == null)
					{
						lastVisibleColumnDisplayIndex = -1;
					}
					else
					{
						lastVisibleColumnDisplayIndex = lastDisplayedCol.DisplayIndex;

					}
					
					// Without a frozen column the full column width scrolls. For example, total
					// width 1500, display width 800 and headers 40 give Maximum 1500 and
					// LargeChange 760, so the highest reachable value is 740. An old value of 900
					// is clamped to 740.
					if (lastVisibleColumnDisplayIndex < 0 ||
						lastVisibleColumnDisplayIndex >= m_pnIDDataGridView.Columns.Count)
					{
						m_dataGridViewHScroll.Minimum = 0;
						m_dataGridViewHScroll.Maximum = totalColumnsWidth;
						m_dataGridViewHScroll.SmallChange = 1;
						int largeChange = rec.Width - totalLeftSpaceTaken;
						// The room goes negative when the row headers are wider than the display,
						// and LargeChange is then set to 1.
						if (largeChange < 0)
						{
							largeChange = 1;
						}
						m_dataGridViewHScroll.LargeChange = largeChange;
						if (resetHScrollValue == false)
						{
							m_dataGridViewHScroll.Value = oldScrollValue > (m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange) ?
								m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange : oldScrollValue;
							m_pnIDDataGridView.HorizontalScrollingOffset = m_dataGridViewHScroll.Value;
						}
						else
						{
							m_dataGridViewHScroll.Value = 0;
							m_pnIDDataGridView.HorizontalScrollingOffset = 0;
						}
						m_dataGridViewHScroll.Visible = true;
					}
					else
					{
						if (resetHScrollValue)
						{
							m_pnIDDataGridView.HorizontalScrollingOffset = 0;
							m_dataGridViewHScroll.Value = 0;
						}
						// FirstDisplayedScrollingColumnIndex is a column index. It is turned into
						// a display index so it can be compared with the frozen column's display
						// index.
						int firstScrollingColumnIndex = m_pnIDDataGridView.FirstDisplayedScrollingColumnIndex;
						if (firstScrollingColumnIndex >= 0 && firstScrollingColumnIndex < m_pnIDDataGridView.Columns.Count)
						{
							firstScrollingColumnIndex = m_pnIDDataGridView.Columns[firstScrollingColumnIndex].DisplayIndex;
						}
						// Frozen columns stay in place, so their width s is left out of both
						// Maximum and LargeChange. For example, total 1500, frozen 300, display
						// 800 and headers 40 give Maximum 1200 and LargeChange 460, with a ceiling
						// of 740.
						if (lastVisibleColumnDisplayIndex >= 0 && lastVisibleColumnDisplayIndex < firstScrollingColumnIndex)
						{
							//only the non frozen part of the columns is scrollable
							int s = m_pnIDDataGridView.Columns.GetColumnsWidth(DataGridViewElementStates.Frozen);
							m_dataGridViewHScroll.Minimum = 0;
							m_dataGridViewHScroll.Maximum = totalColumnsWidth - s;
							m_dataGridViewHScroll.SmallChange = 1;
							int largeChange = rec.Width - totalLeftSpaceTaken - s;
							if (largeChange < 0)
							{
								largeChange = 1;
							}
							m_dataGridViewHScroll.LargeChange = largeChange;
							// The value is only pulled down to the ceiling when that ceiling is
							// positive and no reset was asked for.
							if ((m_dataGridViewHScroll.Value > (m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange))
								&& (m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange) > 0
								&& resetHScrollValue == false)
							{
								m_dataGridViewHScroll.Value = (m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange);
								m_pnIDDataGridView.HorizontalScrollingOffset = m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange;
							}
							m_dataGridViewHScroll.Visible = true;
						}
						else
						{
							// This branch also runs when no scrolling column is displayed, since
							// an index of -1 is never greater than the frozen display index.
							m_dataGridViewHScroll.Minimum = 0;
							m_dataGridViewHScroll.Maximum = 0;
							m_dataGridViewHScroll.SmallChange = 1;
							m_dataGridViewHScroll.LargeChange = 1;
							m_pnIDDataGridView.HorizontalScrollingOffset = 0;
							m_dataGridViewHScroll.Value = 0;
							m_dataGridViewHScroll.Visible = false;
						}
					}					
				}
				m_scrollDrivenByHScrollbar = false;
			}
			catch (System.Exception ex)
			{
				// Exceptions go to the shared handler and are not rethrown, so the grid is still
				// invalidated below.
				AcPpDataGrid.HandleException(ex);
			}
			finally
			{
				m_scrollDrivenByHScrollbar = false;
			}

			this.GridView.Invalidate();
		}

		/// <summary>
		/// Turns a scrollbar event into a grid scroll. Small steps move one whole column, and thumb
		/// or large steps set the pixel offset directly. Changing e.NewValue moves the thumb to the
		/// position the grid actually reached.
		/// </summary>
		private void m_dataGridViewHScroll_Scroll(object sender, ScrollEventArgs e)
		{
			if(m_scrollDrivenByDataGridView == true)
			{
				return;
			}

			m_scrollDrivenByHScrollbar = true;
			try
			{
				// With no scrolling column displayed there is no column to step from, so the event
				// is left as it is.
				int firstCol = m_pnIDDataGridView.FirstDisplayedScrollingColumnIndex;
				if(firstCol < 0 || firstCol > m_pnIDDataGridView.Columns.Count - 1)
				{
					m_scrollDrivenByHScrollbar = false;
					return;
				}

				// GetNextColumn with Frozen excluded skips frozen columns, so the step lands on
				// the next scrollable column.
				if(e.Type == ScrollEventType.SmallIncrement)//right small change
				{
					DataGridViewColumn firstVisibleColumn = m_pnIDDataGridView.Columns.GetNextColumn(m_pnIDDataGridView.Columns[firstCol],
						DataGridViewElementStates.Visible, DataGridViewElementStates.Frozen);
					int newValueToScroll = 0;
					// When there is no further scrollable column, the grid jumps straight to the
					// end offset, Maximum - LargeChange.
					if(firstVisibleColumn == null)
					{
						m_pnIDDataGridView.HorizontalScrollingOffset = m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange;
						newValueToScroll = m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange;
						m_scrollDrivenByHScrollbar = false;
					}
					else
					{
						DataGridViewColumn nextVisibleColumn = m_pnIDDataGridView.Columns.GetNextColumn(firstVisibleColumn,
							DataGridViewElementStates.Visible, DataGridViewElementStates.Frozen);
						int firstVisIndex = firstVisibleColumn.Index;
						// The next column only becomes the first displayed one if another column
						// follows it. Otherwise it is the last scrollable column, and the view
						// scrolls to the end instead.
						if(nextVisibleColumn != null)
						{
							m_pnIDDataGridView.FirstDisplayedScrollingColumnIndex = firstVisIndex;
							newValueToScroll = m_pnIDDataGridView.HorizontalScrollingOffset;
						}
						else
						{
							m_pnIDDataGridView.HorizontalScrollingOffset = m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange;
							newValueToScroll = m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange;
						}

					}
					// The value handed back to the scrollbar never goes above the highest
					// reachable position.
					if(newValueToScroll > m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange)
					{
						newValueToScroll = m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange;
					}
					e.NewValue = newValueToScroll;
				}
				else if(e.Type == ScrollEventType.SmallDecrement)//left small change
				{
					// The helper sets the grid offset, and reading that offset back keeps the
					// thumb in line with the grid.
					ScrollToPreviousVisibleColumn(firstCol);
					e.NewValue = m_pnIDDataGridView.HorizontalScrollingOffset;
				}
                else if (e.Type == ScrollEventType.ThumbPosition || /*mouse click*/
                        e.Type == ScrollEventType.ThumbTrack ||/*mouse click drag*/
                        e.Type == ScrollEventType.LargeDecrement ||
                        e.Type == ScrollEventType.LargeIncrement)
				{
					// An unchanged value needs no grid update.
					if(e.NewValue == e.OldValue)
					{
						m_scrollDrivenByHScrollbar = false;
						return;
					}

					// The requested value is clamped into the range 0 to Maximum - LargeChange.
					// For example, Maximum 1200 and LargeChange 460 turn 900 into 740 and -5 into
					// 0. Other event types, such as First, Last or EndScroll, leave the grid as it
					// is.
					int newValue = e.NewValue;
					if (newValue > m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange)
					{
						newValue = m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange;
					}
					else if(newValue < 0)
					{
						newValue = 0;
					}

					m_pnIDDataGridView.HorizontalScrollingOffset = newValue;
				}
				m_scrollDrivenByHScrollbar = false;
			}
			catch (System.Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
			}
			finally
			{
				m_scrollDrivenByHScrollbar = false;
			}

			this.GridView.Invalidate();
        }

		/// <summary>
		/// totalheight adds up the widths of the visible non-frozen columns before the given
		/// column. If the offset already equals that sum, the column sits flush at the left, so the
		/// previous column becomes the first displayed. Otherwise the offset is set to the sum,
		/// which brings a partly hidden column fully into view. For example, with earlier widths
		/// 100 and 150, an offset of 300 becomes 250, and an offset of 250 steps to the previous
		/// column.
		/// </summary>
		private void ScrollToPreviousVisibleColumn(int currentColumnIndex)
		{
			int totalheight = 0;
			DataGridViewColumn nextCol = m_pnIDDataGridView.Columns[currentColumnIndex];
			if(nextCol == null)
			{
				return;
			}

			// The first scrollable column has nothing before it, so the view returns to offset 0.
			if(m_pnIDDataGridView.Columns.GetFirstColumn(DataGridViewElementStates.Visible, DataGridViewElementStates.Frozen) == nextCol)
			{
				m_pnIDDataGridView.HorizontalScrollingOffset = 0;
				return;
			}
			DataGridViewColumn nextPreCol = m_pnIDDataGridView.Columns.GetPreviousColumn(nextCol,
				DataGridViewElementStates.Visible, DataGridViewElementStates.Frozen);
			while(nextPreCol != null)
			{
				totalheight += nextPreCol.Width;
				nextPreCol = m_pnIDDataGridView.Columns.GetPreviousColumn(nextPreCol,
				DataGridViewElementStates.Visible, DataGridViewElementStates.Frozen);
			}

			// A sum of 0 means no earlier column with width, so the grid scrolls to the start.
			if(totalheight == 0)
			{
				m_pnIDDataGridView.HorizontalScrollingOffset = 0;
				return;

			}
			if(totalheight == m_pnIDDataGridView.HorizontalScrollingOffset)
			{
				nextPreCol = m_pnIDDataGridView.Columns.GetPreviousColumn(nextCol,
					DataGridViewElementStates.Visible, DataGridViewElementStates.Frozen);
				if(nextPreCol == null)
				{
					return;
				}
				m_pnIDDataGridView.FirstDisplayedScrollingColumnIndex = nextPreCol.Index;
			}
			else
			{
				m_pnIDDataGridView.HorizontalScrollingOffset = totalheight;
			}
			

		}

		/// <summary>
		/// Copies the grid's own horizontal scrolling onto the scrollbar. It is skipped when the
		/// scrollbar handler started the scroll.
		/// </summary>
		private void m_pnIDDataGridView_Scroll(object sender, ScrollEventArgs e)
		{
			if(m_scrollDrivenByHScrollbar == true)
			{
				return;
			}

			m_scrollDrivenByDataGridView = true;

			try
				{
					if(e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
					{
						// A large decrement reported with a new value of 0 gets its old value
						// back, and the scrollbar is left untouched in that case.
						if(e.Type == ScrollEventType.LargeDecrement && e.NewValue == 0)
						{
							e.NewValue = e.OldValue;
						}
						else
						{
							// The ceiling can go negative for a hidden bar, for example Maximum 0
							// with LargeChange 1 gives -1, so it is raised to 0 before use.
							int copyOfLetValue = m_dataGridViewHScroll.Maximum - m_dataGridViewHScroll.LargeChange;
							if(copyOfLetValue < 0)
							{
								copyOfLetValue = 0;
							}

							// The offset is clamped to Maximum - LargeChange, the highest value a
							// user can reach on a WinForms scrollbar. For example, Maximum 1000
							// and LargeChange 300 give a ceiling of 700. The offset already holds
							// the hidden width of the first partly shown column, so the thumb tracks the
							// exact pixel position.
							m_dataGridViewHScroll.Value = (m_pnIDDataGridView.HorizontalScrollingOffset > copyOfLetValue ? copyOfLetValue :
								m_pnIDDataGridView.HorizontalScrollingOffset);
						}
					}

					m_scrollDrivenByDataGridView = false;
				}
			catch (System.Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
			}
			finally
			{
				m_scrollDrivenByDataGridView = false;
			}
		}

		/// <summary>
		/// Cancels the edit when AutoCAD is busy, when the row is missing, when it has no PnPID,
		/// when a listener cancels, or when any exception is thrown. The drawing is opened or
		/// activated between the two FireBeginCellEdit calls, so the second call can pass that
		/// document.
		/// </summary>
		private void m_pnIDDataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			try
			{
				// While AutoCAD is busy, the edit is cancelled.
				if (AcPpDataGrid.IsAcadBusy(true, this))
				{
					e.Cancel = true;
					return;
				}

				DataGridViewRow dataRow = m_pnIDDataGridView.Rows[e.RowIndex];
				if (dataRow == null)
				{
					e.Cancel = true;
					return;
				}

				PnPRowView drView = null;
				// drView is only set for a PnPDataView source. For any other source, the second
				// notification and the row's BeginEdit are skipped.
				if (m_pnIDDataGridView.DataSource is PnPDataView)
				{
					drView = (PnPRowView)dataRow.DataBoundItem;
				}

				// The PnPID is needed to find the drawing to open, so rows without one are not
				// editable.
				if(dataRow.Cells[PnPDatabase.PnPID].Value == System.DBNull.Value)
				{
					e.Cancel = true;
					return;

				}
				int pnpId = Convert.ToInt32(dataRow.Cells[PnPDatabase.PnPID].Value);

				#region BeginCellEdit

				Document tDoc = null;

				PnPDataManagerBeginCellEditEventArgs bcArgs = new PnPDataManagerBeginCellEditEventArgs(this.DataManager,e.RowIndex,e.ColumnIndex);
				if (this.DataManager != null)
				{
					this.DataManager.DMDataView.FireBeginCellEdit(this, bcArgs);
				}
				if (bcArgs.Cancel)
				{
					e.Cancel = true;
					return;
				}

                if (m_parentControl != null)
				{
					// IsHandlingEvent is set to true while the drawing opens, and its earlier
					// value is put back in finally even if opening throws.
					bool noDialog = this.IsHandlingEvent;
					this.IsHandlingEvent = true;
					try
					{
						if (m_bDocumentReport)
						{
							string tDocPath = m_parentControl.GetDrawingPath(pnpId);
							tDoc = m_parentControl.OpenOrActivateDrawing(tDocPath, true, out _);
						}
						else
						{
                            tDoc = m_parentControl.OpenOrActivateDrawing(pnpId, true, out _);
                        }
					}
					finally
					{
						this.IsHandlingEvent = noDialog;
					}
				}

				//back up current cell value
				this.m_cellValueBeforeEdit = dataRow.Cells[e.ColumnIndex].Value;
				if (drView != null)
				{
					// tDoc is null here when there is no parent control.
					bcArgs = new PnPDataManagerBeginCellEditEventArgs(this.DataManager,e.RowIndex,e.ColumnIndex,tDoc);

					if (this.DataManager != null)
					{
						this.DataManager.DMDataView.FireBeginCellEdit(this, bcArgs);
					}
					if (!bcArgs.Cancel)
					{
						drView.BeginEdit();
					}
					else
					{
						e.Cancel = true;
					}
				}

				#endregion BeginCellEdit
			}
			catch (System.Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
				e.Cancel = true;
			}
        }

        /// <summary>
        /// Clears the edited cell's error text, and clears the row's error text only when no other
        /// cell in the row still has one. A document report then only marks the active drawing
        /// modified. Otherwise the entity for the row's PnPID is updated, and the spec part combo
        /// cell is refreshed last.
        /// </summary>
        private void m_pnIDDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				//we are disabling the datalink handler when cell end edit is called		
				//this prevents the un-necessary firing of the eventhandler when cell end edit is called for programmatically setting the cell values in the grid view
				m_bDataLinkHanlderEnabled = false;
				PnPDataManagerEndCellEditEventArgs ecArgs = new PnPDataManagerEndCellEditEventArgs(this.DataManager,e.RowIndex,e.ColumnIndex);
				if (this.DataManager != null)
				{
					this.DataManager.DMDataView.FireEndCellEdit(this, ecArgs);
				}

				// This is an exact type check, so a subclass of the combo cell takes the
				// base.Validate path.
				if (m_pnIDDataGridView.CurrentCell.GetType() != typeof(Autodesk.ProcessPower.DataGrid.PnPDataGridViewComboBoxCell))
				{
					base.Validate();
				}
				else
				{
					ValidateComboBoxCell();
				}
				ShowCurrentCellValue();
				// The Validating handler is detached so the next edit control does not leave a
				// second subscription.
				if(this.m_currentEditControl != null)
				{
					this.m_currentEditControl.Validating -= new CancelEventHandler(Control_Validating);
					this.m_currentEditControl = null;
				}
				// pnpId stays -1 when the row index is negative, and that value is what
				// UpdateEntity receives.
				int pnpId = -1;
				
				{
					//first if the row has any cells with error text clear the error text
					if (e.RowIndex >= 0)
					{
						DataGridViewRow dataRow = m_pnIDDataGridView.Rows[e.RowIndex];
						pnpId = Convert.ToInt32(dataRow.Cells[PnPDatabase.PnPID].Value);
						//now clear the cell text
						if (e.ColumnIndex >= 0)
						{
							dataRow.Cells[e.ColumnIndex].ErrorText = string.Empty;
						}
						//check if there are any othe cells with error text in this row
						//if none clear the entire row error text
						bool bContinueEntityUpdate = false;
						foreach (DataGridViewCell cell in dataRow.Cells)
						{
							if (string.IsNullOrEmpty(cell.ErrorText) == false)
							{
								bContinueEntityUpdate = true;
								break;
							}
						}
						if (bContinueEntityUpdate == false)
						{
							dataRow.ErrorText = string.Empty;
						}
					}
				}

                if (m_bDocumentReport == true)
                {
                    //we set the drawing as modified only if we are on the document report side
                    TriggerDrawingModification();
                }
                else
                {
                    Utils.UpdateEntity(this.ProjectPart, pnpId);
                }

                UpdateSpecPartComboCell(e);
			}
			catch (System.Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
            }
            finally
            {
				//enable the datalink hanlder
				m_bDataLinkHanlderEnabled = true;
			}
        }

 		/// <summary>
 		/// Sets the modified state of the active drawing only when its DBMOD reads 0, so a drawing
 		/// that is already modified is left as it is. It does nothing without an active document or
 		/// database.
 		/// </summary>
 		private void TriggerDrawingModification()
		{
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			if (doc == null)
			{
				return;
			}        

            Database db = doc.Database;
            if (db == null)
            {
                return;
            }
            //mark the drawing as changed only if it is not changed
            if (Autodesk.AutoCAD.Internal.Utils.GetDbmodFromDocument(doc) == 0)
			{
                Autodesk.AutoCAD.Internal.Utils.SetDbmod(5, db);
			}
		}

		/// <summary>
		/// Acts only when the current cell is in edit mode. CancelEdit throws the pending value
		/// away, while EndEdit commits it, and the edit control's Validating handler is then
		/// detached.
		/// </summary>
		private void ForceEndGridEdit(bool bCancel)
		{
			if (m_pnIDDataGridView.CurrentCell != null)
			{
				if(m_pnIDDataGridView.CurrentCell.IsInEditMode == true)
				{
					if (bCancel)
					{
						m_pnIDDataGridView.CancelEdit();
					}
					else
					{
						m_pnIDDataGridView.EndEdit();
					}
					if(this.m_currentEditControl != null)
					{
						this.m_currentEditControl.Validating -= new CancelEventHandler(Control_Validating);
						this.m_currentEditControl = null;
					}
				}
			}
		}

		/// <summary>
		/// These public wrappers let callers cancel or commit a pending edit.
		/// </summary>
		public void ForceCancelGridEdit()
		{
			ForceEndGridEdit(true);
		}

		public void ForceEndGridEdit()
		{
			ForceEndGridEdit(false);
		}


		/// <summary>
		/// Needs both the grid and the parent control. It refreshes the shown value and then checks
		/// whether a symbol pick list changed.
		/// </summary>
		private void m_pnIDDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				if ((null == m_pnIDDataGridView) || (null == m_parentControl))
				{
					return;
				}
				ShowCurrentCellValue();

				ReactToStyleChange(e);
			}
			catch (System.Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
			}
		}

		/// <summary>
		/// Goes on only when the column's type attribute is PnPPickListType and its pickListType
		/// matches Project.PicklistSymbol, both compared without regard to case. Then it sends the
		/// command string to the active document. Every exception is swallowed silently here.
		/// </summary>
		private void ReactToStyleChange(DataGridViewCellEventArgs e)
		{
			try
			{
				//this to refresh the graphics after a symbol pick list value changed
				string fieldname = m_pnIDDataGridView.Columns[e.ColumnIndex].DataPropertyName;
				if (m_currentTable == null)
				{
					return;
				}
				string strPnPType = m_currentTable.GetColumnAttribute(fieldname, "type");
				if ((string.IsNullOrEmpty(strPnPType)))
				{
					return;
				}
				if (string.Compare(strPnPType, "PnPPickListType", StringComparison.OrdinalIgnoreCase) != 0)
				{
					return;
				}
				string tableName = m_currentTable.GetColumnAttribute(fieldname, "pickListType");
				if (string.IsNullOrEmpty(tableName))
				{
					return;
				}
				if (string.Compare(tableName, Autodesk.ProcessPower.ProjectManager.Project.PicklistSymbol, StringComparison.OrdinalIgnoreCase) != 0)
				{
					return;
				}
				Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
				if (doc == null)
				{
					return;
				}
				//send the escape/cancel command
				doc.SendStringToExecute("\x0003\x0003", true, false, false);
			}
			catch
			{
			}
		}

		/// <summary>
		/// SelectionChanged is unsubscribed while CurrentCell is assigned, so its handler does not
		/// run for this programmatic change. A null or hidden cell clears the current cell.
		/// </summary>
		private void SetCurrentCellValue(DataGridViewCell dgvCell)
		{
			m_pnIDDataGridView.SelectionChanged -= new EventHandler(m_pnIDDataGridView_SelectionChanged);
			if(dgvCell == null || dgvCell.Visible == false)
			{
				m_pnIDDataGridView.CurrentCell = null;
			}
			else
			{
				m_pnIDDataGridView.CurrentCell = dgvCell;
			}
			m_pnIDDataGridView.SelectionChanged += new EventHandler(m_pnIDDataGridView_SelectionChanged);	
		}

		/// <summary>
		/// Returns true only when the PnP database exists, holds a table named strclassname, and
		/// that table IsKindOf the given type.
		/// </summary>
		private bool isClassType(string strclassname, string type)
		{
			PnPDatabase pnpDb = DLManager.GetPnPDatabase();

			if (pnpDb != null)
			{
				if ((pnpDb.Tables.Contains(strclassname)) && (pnpDb.Tables[strclassname].IsKindOf(type)))
				{
					return true;
				}
			    
			}

			return false;
		}

		/// <summary>
		/// Walks the BaseTable chain upward, adding each name and stopping at PnPBase, which is not
		/// added. For example, X based on Y, which is based on PnPBase, gives X then Y. The
		/// collection stays empty when the table is missing.
		/// </summary>
		public void GetClassHierarchy(out StringCollection clsHierarchy, string className)
		{
			clsHierarchy = new StringCollection();
			try
			{
				PnPTable pnpTable = DLManager.GetPnPDatabase().Tables[className];
				if (pnpTable == null)
				{
					return;
				}

				while (pnpTable != null)
				{
					if (pnpTable.Name == PnPDatabase.PnPBase)
					{
						break;
					}
					clsHierarchy.Add(pnpTable.Name);
					pnpTable = pnpTable.BaseTable;
				}
			}
			catch(System.Exception ex)
			{
				AcPpDataGrid.HandleException(ex);				
			}
		}
		
		/// <summary>
		/// Passes the first selected cell's text to the parent control, or an empty string when
		/// nothing is selected. A selected cell whose value is null leaves the parent's display
		/// unchanged.
		/// </summary>
		private void ShowCurrentCellValue()
		{
			try
			{
				if (this.m_pnIDDataGridView.SelectedCells.Count > 0 && this.m_pnIDDataGridView.SelectedCells[0] != null)
				{
					if (m_parentControl != null && m_pnIDDataGridView.SelectedCells[0].Value != null)
					{
						m_parentControl.SetCurrentValue(m_pnIDDataGridView.SelectedCells[0].Value.ToString());
					}
				}
				else
				{
					if (m_parentControl != null)
					{
						m_parentControl.SetCurrentValue(string.Empty);
					}
				}
			}
			catch (System.Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
			}
		}

		/// <summary>
		/// The context menu items hand off to the shared cut, copy and paste routines.
		/// </summary>
		private void cutToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			PerformCut();
		}

		private void copyToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			PerformCopy();
		}

		private void pasteToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			PerformPaste();
		}

		/// <summary>
		/// Returns false as soon as any selected cell is read-only, is a checkbox cell, or sits in
		/// a column bound to Tag, compared without regard to case. On an exception, the value
		/// reached so far is returned.
		/// </summary>
		private bool VerifyCellPaste()
		{
            bool verify = true;
            try
            {
                for (int i = 0; i < m_pnIDDataGridView.SelectedCells.Count; i++)
                {
                    if ((m_pnIDDataGridView.SelectedCells[i].ReadOnly == true) ||
                        (m_pnIDDataGridView.SelectedCells[i] as PnPDataGridViewCheckBoxCell) != null ||
                        (string.Compare(m_pnIDDataGridView.Columns[m_pnIDDataGridView.SelectedCells[i].ColumnIndex].DataPropertyName,
                        "Tag", StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        verify = false;
                        break;
                    }
                }
                return verify;
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
                return verify;
            }
		}

		/// <summary>
		/// An index of -1 means no column was right-clicked. The range is rebuilt afterwards, since
		/// frozen width does not scroll.
		/// </summary>
		private void freezeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				if (m_lastRightClickedColumnIndex != -1)
				{
					m_pnIDDataGridView.Columns[m_lastRightClickedColumnIndex].Frozen = true;
					//for dragging down the scrollbar reset the HScrollbar
					ReSetDataGridHScrollBar(false);
                }
			}
			catch (System.Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
			}
		}

		private void unFreezeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				if (m_lastRightClickedColumnIndex != -1)
				{
					m_pnIDDataGridView.Columns[m_lastRightClickedColumnIndex].Frozen = false;
					ReSetDataGridHScrollBar(false);
                }
			}
			catch (System.Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
            }
        }
		#region Accept/Reject Grid Cell Change

		/// <summary>
		/// Scans the keys of changeCells for a MapCellKey whose id equals rowid. It returns false
		/// when there are no imported changes.
		/// </summary>
		private bool RowHasChanges(int rowid)
		{
			if (HasImportedCells() == false)
			{
				return false;
			}
			foreach (object key in changeCells.Keys)
			{
				if (((Autodesk.ProcessPower.Common.MapCellKey)key).id == rowid)
				{
					return true;
				}
			}
			return false;
		}

		private bool HasImportedCells()
		{
            return (changeCells != null && changeCells.Count > 0);
		}

		/// <summary>
		/// Each accept or reject entry point does nothing while AutoCAD is busy.
		/// </summary>
		public void RejectCellChange()
		{
			if (AcPpDataGrid.IsAcadBusy(true, this))
			{
				return;
			}
			CellChange(false);
		}

		public void AcceptCellChange()
		{
			if (AcPpDataGrid.IsAcadBusy(true, this))
			{
				return;
			}
			CellChange(true);
		}

		public void RejectAllCellChange()
		{
			if (AcPpDataGrid.IsAcadBusy(true, this))
			{
				return;
			}
			AllCellChange(false);
		}

		public void AcceptAllCellChange()
		{
			if (AcPpDataGrid.IsAcadBusy(true, this))
			{
				return;
			}
			AllCellChange(true);
		}
		/// <summary>
		/// ReportView mode applies the change to the report, and every other mode applies it to the
		/// data grid.
		/// </summary>
		private void CellChange(bool isAccept)
		{

			try
			{
				if (ParentControl.ModeId == "ReportView")
				{
					CellChangeReport(isAccept);
				}
				else
				{
					CellChangeDataGrid(isAccept);
				}
			}
			catch (System.Exception ex)
			{
				AcPpDataGrid.HandleException(ex);
			}

		}

		/// <summary>
		/// Writes the imported new value into the named column. On failure it cancels the row edit
		/// and returns the exception instead of throwing, and it returns null on success.
		/// </summary>
		private Exception AcceptCellImport(PnPRow row, string colPropName,Autodesk.ProcessPower.Common.MapCellValue cellMapValue)
        {
			try
			{
                row[colPropName] = cellMapValue.cellNewValue;
			}
            catch(Exception ex)
            {
                row.CancelEdit();
                return ex;
            }
            return null;
		}

		/// <summary>
		/// Same as the PnPRow overload, but works on a row view.
		/// </summary>
		private Exception AcceptCellImport(PnPRowView row, string colPropName, Autodesk.ProcessPower.Common.MapCellValue cellMapValue)
		{
			try
			{
				row[colPropName] = cellMapValue.cellNewValue;
			}
			catch (Exception ex)
			{
				row.CancelEdit();
				return ex;
			}
			return null;
		}
		#endregion
	}
}
