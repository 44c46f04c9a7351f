using Autodesk.Windows;
using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows.Forms;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
	public partial class SelectPropertyPanel : WizardPanelWithNavigation
	{
		/// <summary>
		/// Snapshot of the selected rows, kept so that a check box click or Space can act on the
		/// whole selection after the grid has collapsed it.
		/// </summary>
		private List<DataGridViewRow> selectedRows = new List<DataGridViewRow>();
		private BindingSource bindingSource = null;
		private PropertyPanelData _propertyData;
		/// <summary>
		/// True means the next UpdateSelection takes the grid's selection. False means it restores
		/// selectedRows.
		/// </summary>
		private bool bUpdateSelectRows = true;

		/// <summary>
		/// These indices follow the order in which InitializeView adds the columns. Code elsewhere
		/// also uses the literals 0, 1, 3 and 4, so the column order must not change.
		/// </summary>
		private const int checkboxId = 0;
		private const int globalnameId = 1;
		private const int propertyId = 2;
		private const int displayId = 3;
		private const int categoryId = 4;

		public SelectPropertyPanel(WizardManager wManager, string name, string previous, string next, bool finish)
			: base(wManager, name, previous, next, finish)
		{
			InitializeComponent();
			InitializeView();
			dataGridView.EnableAutoScaleColumnWidth(this);

			toolTip = new ToolTip();
			toolTip.AutoPopDelay = 1000;
			toolTip.InitialDelay = 300;
			toolTip.ReshowDelay = 100;
		}

		#region Private methods

		/// <summary>
		/// Initialize Data Grid View
		/// </summary>
		private void InitializeView()
		{
			_propertyData = wizardManager.DataExtractionManager.WizardData.PropertyPanelData;
			bindingSource = new BindingSource();

			dataGridView.DataSource = bindingSource;
			// Only the five columns defined below are shown. Their cells are found by
			// DataPropertyName.
			dataGridView.AutoGenerateColumns = false;

			// Create Columns:
			// To add binding source to DataGridView, a new bindingSource is used to set as 
			// view source, so columns will get data from rows in the DataTable records.
			// Please check the following MSDN link:
			// http://blogs.msdn.com/vsdata/archive/2005/06/29/434097.aspx?pubDate=Wed%2C%2029%20Jun%202005%2007%3A28%3A00%20Z
			DataTable table = _propertyData.PropertyTable;
			DataView view = table.DefaultView;
			// Rows are shown by property name unless the user sorts by another column.
			view.Sort = "Property ASC";
			bindingSource.DataSource = view;
			
			DataGridViewCheckBoxColumn coloumnCheckBox;
			DataGridViewTextBoxColumn columnGlobalName;
			DataGridViewTextBoxColumn columnName;
			DataGridViewTextBoxColumn columnDisplayName;
			DataGridViewTextBoxColumn columnCategory;

			coloumnCheckBox = new DataGridViewCheckBoxColumn();
			coloumnCheckBox.Name = "CheckBox";
			coloumnCheckBox.DataPropertyName = "CheckBox";
			coloumnCheckBox.SortMode = DataGridViewColumnSortMode.Automatic;
			coloumnCheckBox.HeaderText = "";
			coloumnCheckBox.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

			dataGridView.Columns.Add(coloumnCheckBox);

			columnGlobalName = new DataGridViewTextBoxColumn();
			columnGlobalName.Name = "GlobalName";
			columnGlobalName.DataPropertyName = "GlobalName";
			dataGridView.Columns.Add(columnGlobalName);
			columnGlobalName.Visible = false;

			columnName = new DataGridViewTextBoxColumn();
			columnName.DataPropertyName = "Property";
			columnName.SortMode = DataGridViewColumnSortMode.Automatic;
            columnName.HeaderText = LocalResources.GetString("Property");
            columnName.ReadOnly = true;
            columnName.Resizable = DataGridViewTriState.True;
            dataGridView.Columns.Add(columnName);

			columnDisplayName = new DataGridViewTextBoxColumn();
			columnDisplayName.DataPropertyName = "DisplayName";
			columnDisplayName.SortMode = DataGridViewColumnSortMode.Automatic;
            columnDisplayName.HeaderText = LocalResources.GetString("DisplayName");
            columnDisplayName.Resizable = DataGridViewTriState.True;
            dataGridView.Columns.Add(columnDisplayName);

			columnCategory = new DataGridViewTextBoxColumn();
			columnCategory.DataPropertyName = "Category";
			columnCategory.SortMode = DataGridViewColumnSortMode.Automatic;
            columnCategory.HeaderText = LocalResources.GetString("Category");
            columnCategory.ReadOnly = true;
            columnCategory.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            dataGridView.Columns.Add(columnCategory);

		}

        protected override void ScaleControl(System.Drawing.SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // The scale factor is passed on to OnScaleControl after the base scaling.
            this.OnScaleControl(factor);
        }

		/// <summary>
		/// Event handler for mouse down. The row(s) is already selected by
		/// MouseBase_MouseDown, so here the purpose is to record the row for Copy
		/// from, so the rows can be copied to other rows even if the source cell 
		/// is scrolled off.
		/// </summary>
		private int rowIndexWhenMouseDown;

		private void dataGridView_CellMouseDown(object sender,
			DataGridViewCellMouseEventArgs e)
		{
			if (dataGridView.IsCurrentCellInEditMode)
				return;

			// Capturing the mouse makes MouseUp reach this grid even if the button is released
			// outside it.
			dataGridView.Capture = true;

			// The index is -1 for a header click. contextMenuStrip_Opening and
			// displayToolStripMenuItem_Click read it later.
			rowIndexWhenMouseDown = e.RowIndex;

			// MouseDown event arrives before Selection Changed event, so the row is
			// not highlighted, but the right click will highlight the row. This code
			// here is to avoid handling right button.
			if (e.RowIndex >= 0 && MouseButtons.Left == e.Button)
			{
				// Get Row
				DataGridViewRow draggedRow = dataGridView.Rows[e.RowIndex];

				// Clear any selection
				if (!selectedRows.Contains(draggedRow))
					bUpdateSelectRows = true;
			}
            else if (e.RowIndex >= 0 && MouseButtons.Right == e.Button)
            {
                try
                {
                    // Moving the current cell to the right-clicked row lets the context menu act
                    // on it. The grid can refuse the move, for example while an edit cannot be
                    // committed, and then the current cell is left unchanged.
                    dataGridView.CurrentCell = dataGridView[e.ColumnIndex, e.RowIndex];
                }
                catch(InvalidOperationException) { }
            }
		}

		private void UpdateSelection()
		{
			// When bUpdateSelectRows is false, the saved multi-row selection is re-applied.
			// Otherwise the grid's current selection becomes the new snapshot.
			if (!bUpdateSelectRows)
			{
				foreach (DataGridViewRow row in selectedRows)
				{
					row.Selected = true;
				}
			}
			else
			{
				selectedRows.Clear();
				foreach (DataGridViewRow row in dataGridView.SelectedRows)
				{
					selectedRows.Add(row);
					row.Selected = true;
				}
			}
		}

		private void dataGridView_MouseUp(object sender, MouseEventArgs e)
		{
			UpdateSelection();
			dataGridView.Capture = false;
		}

		private void dataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0)
				return;

			dataGridView.CurrentCell = dataGridView[e.ColumnIndex, e.RowIndex];

			// Check box column clicked
			DataGridViewCheckBoxColumn checkBoxColumn = dataGridView.Columns["CheckBox"]
				as DataGridViewCheckBoxColumn;

			if (selectedRows.Count > 1 && e.ColumnIndex == checkBoxColumn.Index)
			{
				// Get Row
				DataGridViewRow draggedRow = dataGridView.Rows[e.RowIndex];
				if (selectedRows.Contains(draggedRow))
				{
					// The clicked row is flipped first, and its new value is then copied to every
					// remembered selected row. Clearing bUpdateSelectRows makes the following
					// MouseUp re-select the saved rows instead of adopting the single row the
					// click selected.
					bool bChecked = (bool)draggedRow.Cells[checkBoxColumn.Index].Value;
					draggedRow.Cells[checkBoxColumn.Index].Value = !bChecked;

					foreach (DataGridViewRow row in selectedRows)
					{
						// Copy the check box value to other rows
						DataGridViewCheckBoxCell checkBox =
							row.Cells[checkBoxColumn.Index] as DataGridViewCheckBoxCell;
						checkBox.Value = (bool)draggedRow.Cells[checkBoxColumn.Index].Value;
					}

					bUpdateSelectRows = false;
				}
				else
				{
					bUpdateSelectRows = true;
				}

				EnableDisableNextButton();
			}
			else
			{
				bUpdateSelectRows = true;
			}
		}
		
		// To avoid hanf of the mouse processing, use Opening
		private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ToolStripItem item = contextMenuStrip.Items[editDisplayNameToolStripMenuItem.Name];
			
			// Disable editing display name for empty rows
			if (rowIndexWhenMouseDown < 0)
				item.Enabled = false;
			else
				item.Enabled = true;

		}
		#endregion
		
		#region Context menu event handlers
		private void checkAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (new RestoreScrollPosForDataGridView(dataGridView))
			{
				// The grid is detached while the table is rewritten and reattached afterwards. The
				// scroll position is restored when the using block ends.
				dataGridView.DataSource = null;
				foreach (DataRow row in _propertyData.PropertyTable.Rows)
				{
					// Column 0 of the table is the bound "CheckBox" column.
					row[0] = true;
				}
				dataGridView.DataSource = bindingSource;
                // Every row is now checked, so Next depends only on whether the filter leaves any
                // row visible.
                if (dataGridView.Rows.Count > 0)
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = true;
                }
                else
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = false;
                }
			}
		}

		private void unCheckAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (new RestoreScrollPosForDataGridView(dataGridView))
			{
                // Clearing the current cell ends any edit in progress before the grid is detached.
                dataGridView.CurrentCell = null;
				dataGridView.DataSource = null;
                DataTable oldTable;

				foreach (DataRow row in _propertyData.PropertyTable.Rows)
				{
					row[0] = false;
				}
			
				// Hold the old table util the new table is installed. The brand new table has entry, all
				// unchecked, which causes a problem when the old table is installed before
				// the new table is fully populated. By doing this, it shifts the check of All
				// deletion until the table is refreshed.
				oldTable = _propertyData.PropertyTable;

				dataGridView.DataSource = bindingSource;
				wizardManager.WizardBase.NavigateNext.Enabled = false;
			}
		}
		
		private void displayToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Column 3 is the display name column.
			dataGridView.CurrentCell = dataGridView[displayId, rowIndexWhenMouseDown];
			dataGridView.BeginEdit(true);
		}
		#endregion

		/// <summary>
		/// Handle CheckBox change in both Mouse Clicked and Key Down events
		/// The reason is for CheckBox Cell Mouse clicked, no event is sent before a cell is checked, once it is checked
		/// several events are received with more and less information. So key down event is used to cover the case
		/// that fewer data is received in the mouse click event.
		/// If CheckBox is checked, enable next button, else check if any other rows are checked, if not, disable the button.
		/// </summary>
		/// <param name="ColumnIndex">Column index of this event</param>
		/// <param name="RowIndex">Row index of this event</param>
		private void CheckBoxCellContentChanged(int ColumnIndex, int RowIndex)
		{
			DataGridViewCheckBoxColumn checkBoxColumn = dataGridView.Columns[checkboxId] as DataGridViewCheckBoxColumn;

			if (ColumnIndex != checkBoxColumn.Index)
				return;

			List<int> rowIndexsChecked = new List<int>();
			bool bChecked;
			foreach (DataGridViewRow row in dataGridView.Rows)
			{
				DataGridViewCheckBoxCell checkBox =
					row.Cells[checkBoxColumn.Index] as DataGridViewCheckBoxCell;
				if ((bool)checkBox.Value)
					rowIndexsChecked.Add(row.Index);
			}
			// The committed Value can lag the click being processed, so it is only trusted when it
			// settles the answer. With two or more rows checked, one stays checked whatever this
			// click does. With one checked row that is not the clicked row, that row stays
			// checked. Otherwise the clicked cell's pending EditedFormattedValue decides. For
			// example, if only row 2 is checked and row 2 is clicked, the edited value is false
			// and Next is disabled.
			if (rowIndexsChecked.Count > 1)
				bChecked = true;
			else if (rowIndexsChecked.Count == 1)
			{
				if (RowIndex != rowIndexsChecked[0])
					bChecked = true;
				else
					bChecked = (bool)dataGridView.Rows[RowIndex].Cells[checkBoxColumn.Index].EditedFormattedValue;
			}
			else
				bChecked = (bool)dataGridView.Rows[RowIndex].Cells[checkBoxColumn.Index].EditedFormattedValue;

			wizardManager.WizardBase.NavigateNext.Enabled = bChecked;
		}

		private void dataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			CheckBoxCellContentChanged(e.ColumnIndex, e.RowIndex);
		}
		
		private void dataGridView_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			CheckBoxCellContentChanged(e.ColumnIndex, e.RowIndex);
		}

		/// <summary>
		/// Check All category item in context menu clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void categoryCheckAllMenuItem_Click(object sender, EventArgs e)
		{
			categoryListBox.BeginUpdate();
			for (int i = 0; i < categoryListBox.Items.Count; i++)
			{
				categoryListBox.SetItemChecked(i, true);
			}
			categoryListBox.EndUpdate();
			categoryListBox.Update();
			FilterByCategory();
		}

		/// <summary>
		/// Uncheck All category item in context menu clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void categoryUncheckAllMenuItem_Click(object sender, EventArgs e)
		{
			categoryListBox.BeginUpdate();
			for (int i = 0; i < categoryListBox.Items.Count; i++)
			{
				categoryListBox.SetItemChecked(i, false);
			}
			categoryListBox.EndUpdate();
			categoryListBox.Update();
			FilterByCategory();
		}

		private void dataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (e.ColumnIndex != displayId)
				return;

			string newValue = e.FormattedValue.ToString();

			// Empty string and null string are used to indicate that a column is unused, which is
			// not allowed as display name. The Input Engine will not validate empty string.
			if (newValue == null || String.Empty == newValue)
			{
                AcadTaskDialogs.ShowInvalidNameEmptyNameTD(LocalResources.GetString("InvalidDisplayTDName"),
                                                    LocalResources.GetString("InvalidTDName"),
					 Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
				e.Cancel = true; // Reject the edit
				return;
			}

            char[] invalidChars = DxReport.GetInvalidCharsForDispName();
			int invalidIndex = newValue.IndexOfAny(invalidChars);

			if (-1 != invalidIndex)
			{
                AcadTaskDialogs.ShowInvalidNameUnsupportedCharactersTD(
                                LocalResources.GetString("InvalidDisplayTDName"),
                                LocalResources.GetString("InvalidTDName"),
                             Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
				e.Cancel = true; // Reject the edit
				return;
			}

			foreach (DataGridViewRow row in dataGridView.Rows)
			{
				// Names are compared case-sensitively, so "Name" and "name" can coexist. The
				// edited row itself is skipped.
				if (row.Index != e.RowIndex && String.Compare(row.Cells[displayId].Value as string, newValue, false) == 0)
				{
					AcadTaskDialogs.ShowDuplicateNameErrorTD(LocalResources.GetString("InvalidDisplayTDName"),
                                          newValue,
					 Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
					e.Cancel = true; // Reject the edit
					return;
				}
			}
		}

		#region Data Exchange

		/// <summary>
		/// Do data exchange and store context information when next
		/// </summary>
		private void DoDataExchange(bool bSave)
		{
			if (bSave)
			{
				// Saving replaces the previous selection entirely. A false argument does nothing.
				_propertyData.SelectedProperties.Clear();
				// save data
				foreach (DataGridViewRow row in dataGridView.Rows)
				{
					if ((bool)row.Cells[checkboxId].Value)
					{
						// add item to selectedProperties
						_propertyData.SelectedProperties.Add(row.Cells[globalnameId].Value as string);
					}
				}
				// unselected categories is used instread of selected categories, because we want to support new properties
				// which is new and not selected, but their categories are checked.
				_propertyData.UnSelectedCategories.Clear();
				// Start from every category and remove the checked ones. This leaves exactly the
				// unchecked set.
				foreach(String c in categoryListBox.Items)
				{
					_propertyData.UnSelectedCategories.Add(c);
				}
				foreach (String c in categoryListBox.CheckedItems)
				{
					_propertyData.UnSelectedCategories.Remove(c);
				}
				// reset dirty flag
				_propertyData.SaveCommittedSelection();
			}
		}

		// Implement Abstract methods
		public override bool TryNext()
		{
			DoDataExchange(true);
			// Leaving forward also requires the report table to be populated.
			return wizardManager.DataExtractionManager.PopulateReportTable(false);
		}
	
		public override bool TryPrevious()
		{
            DoDataExchange(true);
            return true;
		}

		/// <summary>
		/// To prevent shake after scroll bar emerges, we need to adjust the last 
		/// column's auto size mode, set the autoSizeMode to AllCells and then resize to 
		/// the width of all cells, after that set it back to AutoSizeMode.Fill 
		/// </summary>
		private void AdjustLastColumnWidth()
		{
			// Column 4 is the category column. Its width under AllCells becomes its minimum before
			// it is switched back to Fill.
			dataGridView.Columns[categoryId].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			dataGridView.Columns[categoryId].MinimumWidth = dataGridView.Columns[categoryId].Width;
			dataGridView.Columns[categoryId].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			dataGridView.Columns[categoryId].Resizable = DataGridViewTriState.True; ;
		}
		#endregion

		private void EnableDisableNextButton()
		{
			// Clearing the current cell ends any pending edit before the check values are read
			// below.
			dataGridView.CurrentCell = null;
			
			foreach (DataGridViewRow row in dataGridView.Rows)
			{
				// dataGridView.Rows holds only the rows that pass the category filter, so checked
				// rows that are hidden do not enable Next.
				if ((bool)row.Cells[checkboxId].Value)
				{
					wizardManager.WizardBase.NavigateNext.Enabled = true;
					return;
				}
			}
			wizardManager.WizardBase.NavigateNext.Enabled = false;
		}
		
		public override void InitPanel()
		{
			// SelectAllProperty is a one-shot request. It is reset after SelectAll so that later
			// visits merge instead.
			if (_propertyData.SelectAllProperty)
			{
				dataGridView.DataSource = null;
				_propertyData.SelectAll();
				dataGridView.DataSource = bindingSource;
				_propertyData.SelectAllProperty = false;
			}
			else
			{
				dataGridView.DataSource = null;
				_propertyData.Merge();
				dataGridView.DataSource = bindingSource;
			}
			AdjustLastColumnWidth();
			
			PopulateCategoryListBox();
			if (dataGridView.Rows.Count > 0 && dataGridView.Columns.Count > 0)
				dataGridView.CurrentCell = dataGridView[0, 0];
				
			// Init to the state in this UI, this can be kept between Data Extraction sessions.
			DoDataExchange(false);
			// The freshly loaded state counts as unchanged.
			_propertyData.Dirty = false;

			EnableDisableNextButton();
		}

		private void PopulateCategoryListBox()
		{
			// Using generic list of strings  to temporarily store the list of categories so that sorting 
			// can be done and adding to the list
			List<string> categories = new List<string>();
			// Each distinct category value appears once. Column 4 of the table holds the category.
			foreach (DataRow row in _propertyData.PropertyTable.Rows)
			{
				// the 5th column (with index 4) is the "Category" column that we are interested in.
				string category = row[4] as string;
				if(!categories.Contains(category))
				{
					categories.Add(category);
				}
			}
			// sort the list
			categories.Sort();
            
			// add to the list box
			categoryListBox.Items.Clear();
			foreach(string cat in categories)
			{
				categoryListBox.Items.Add(cat);
			}
            MergeCategoryList();
			// apply the category filter
			FilterByCategory();
		}

		/// <summary>
		/// Check all the category that are supposed to be checked
		/// </summary>
		private void MergeCategoryList()
		{
			categoryListBox.BeginUpdate();
			// Only categories absent from UnSelectedCategories are checked, so categories that
			// were never seen before start checked. Items were just re-added unchecked, so nothing
			// needs unchecking.
			for (int i = 0; i < categoryListBox.Items.Count; i++)
			{
                string item = categoryListBox.Items[i] as string;
                if (_propertyData.UnSelectedCategories.Contains(item))
                {
                    continue;
                }
				categoryListBox.SetItemChecked(i, true);
			}
			categoryListBox.EndUpdate();
		}
		
		private void categoryListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			FilterByCategory();
		}

		/// <summary>
		/// Filter items being shown based on the checked category items
		/// </summary>
		private void FilterByCategory()
		{
			StringBuilder strBuilder = new StringBuilder();

			for (int i = 0; i < categoryListBox.CheckedItems.Count; i++)
			{
				strBuilder.Append("'");
				// Apostrophes are doubled so a category name containing one cannot end the quoted
				// literal in the RowFilter expression. For example, O'Neil becomes 'O''Neil'.
				strBuilder.Append((categoryListBox.CheckedItems[i] as string ?? String.Empty).Replace("'", "''"));
				strBuilder.Append("', ");
			}
			
			DataView dataView = bindingSource.DataSource as DataView;
			if (categoryListBox.CheckedItems.Count > 0)
			{
				dataView.RowFilter = String.Format("Category in ({0})", strBuilder.ToString());
			}
			else
			{
				// Hide all items if no category is checked.
				dataView.RowFilter = "Category = ''";
			}
			EnableDisableNextButton();
		}

		private void categoryListBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Get the item under the mouse pointer
			int item = this.categoryListBox.IndexFromPoint(e.X, e.Y);

			// Get item
			if (item < 0)
				return;

			object list_item;
			list_item = categoryListBox.Items[item];

			// tool tip. show the text
			string currentTip = toolTip.GetToolTip(categoryListBox);
			string itemText = list_item.ToString();
			// The tooltip is set only when the item under the pointer changes, so it is not reset
			// on every mouse move.
			if (currentTip.CompareTo(itemText) != 0)
				toolTip.SetToolTip(categoryListBox, itemText);
		} 

		private void invertSelectionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (new RestoreScrollPosForDataGridView(dataGridView))
			{
				dataGridView.DataSource = null;
				foreach (DataRow row in _propertyData.PropertyTable.Rows)
				{
					row[0] = !(bool)row[0];
				}
				dataGridView.DataSource = bindingSource;
                if (dataGridView.Rows.Count > 0)
                {
                    EnableDisableNextButton();
                }
                else
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = false;
                }
			}
		}

		private void invertSelectionToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			categoryListBox.BeginUpdate();
			for (int i = 0; i < categoryListBox.Items.Count; i++)
			{
				categoryListBox.SetItemChecked(i, !categoryListBox.GetItemChecked(i));
			}
			categoryListBox.EndUpdate();
			categoryListBox.Update();
			FilterByCategory();
		}

		private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if (dataGridView.EditingControl != null)
			{
				// tell the editing control to directly listen and handle keydown event
				// why not read dataGridView control? because escape key
				// down event will never be sent to the dataGridView controls
				
				// Filters the PreviewKeyDown to fake a ESC Key Press.
				dataGridView.EditingControl.PreviewKeyDown += new PreviewKeyDownEventHandler(EditingControl_PreviewKeyDown); 
			}
		}

		private void EditingControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// Check for the Escape key.
			if (e.KeyData == Keys.Escape) 
			{
				// Remove the event handler.
				Control editControl = sender as Control; 
				
				if (editControl != null)
				{
					// The handler detaches itself from the editing control when Escape is pressed.
					editControl.PreviewKeyDown -= 
						new PreviewKeyDownEventHandler(EditingControl_PreviewKeyDown);
				}
				// Cancel the change.
				dataGridView.CancelEdit(); 
				
				// Call EndEdit to commit the cancel.
				dataGridView.EndEdit(); 
			}

		}

		private void categoryListBox_Click(object sender, EventArgs e)
		{
			// convert the current mouse position from the Screen coordinates
			// to the client coordinates
			Point mousePos = this.categoryListBox.PointToClient(new Point(Control.MousePosition.X,
																		  Control.MousePosition.Y));
			bool outsideTheItems = true;

			for (int i = 0; i < this.categoryListBox.Items.Count; i++)
			{
				// A click on empty space below the items clears the selection.
				if (this.categoryListBox.GetItemRectangle(i).Contains(mousePos))
				{
					outsideTheItems = false;
					break;
				}
			}
			if (outsideTheItems)
			{
				for (int i = 0; i < this.categoryListBox.Items.Count; i++)
				{
					this.categoryListBox.SetSelected(i, false);
				}
			}
		}

		private void categoryListBox_Enter(object sender, EventArgs e)
		{
			if (this.categoryListBox.Items.Count > 0
				&& this.categoryListBox.SelectedIndex == -1)
			{
				// Entering the list selects the first item if nothing is selected yet.
				this.categoryListBox.SelectedIndex = 0;
			}
		}

		private void dataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				// Get Row
				DataGridViewRow draggedRow = dataGridView.Rows[e.RowIndex];

				// Clear any selection
				if (!selectedRows.Contains(draggedRow))
					bUpdateSelectRows = true;
			}
		}

		private void dataGridView_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Space)
			{
				if (dataGridView.SelectedRows.Count > 1)
				{
					// Get the first Row as Dragged Row
					DataGridViewRow draggedRow = dataGridView.SelectedRows[0];

					// Check box column clicked
					DataGridViewCheckBoxColumn checkBoxColumn = dataGridView.Columns["CheckBox"]
						as DataGridViewCheckBoxColumn;

					bool bChecked = (bool)draggedRow.Cells[checkBoxColumn.Index].Value;
					draggedRow.Cells[checkBoxColumn.Index].Value = !bChecked;

					foreach (DataGridViewRow row in dataGridView.SelectedRows)
					{
						// Copy the check box value to other rows
						DataGridViewCheckBoxCell checkBox =
							row.Cells[checkBoxColumn.Index] as DataGridViewCheckBoxCell;
						
						if (DebugUtil.Verify( checkBox != null))
						{
							checkBox.Value = (bool)draggedRow.Cells[checkBoxColumn.Index].Value;
						}
					}
					EnableDisableNextButton();
					bUpdateSelectRows = false;

					this.UpdateSelection();
				}
			}
			else if (e.KeyCode == Keys.Return ||
			   e.KeyCode == Keys.Down ||
			   e.KeyCode == Keys.Up)
			{
				// Keyboard navigation changes the selection, so take a fresh snapshot.
				bUpdateSelectRows = true;
				this.UpdateSelection();
			}
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		static extern short GetKeyState(int nVirtKey);

		private const int VK_SHIFT = 16;

		private void dataGridView_KeyDown(object sender, KeyEventArgs e)
		{
			// Shift Home pressed
			// override system behavior because it clear the selection
			if (GetKeyState(VK_SHIFT) < 0 && e.KeyCode == Keys.Home)
			{
				// iStart is the largest selected index. Rows 0 to iStart-1 are added without
				// clearing the current selection. For example, with rows 5 and 8 selected, rows 0
				// to 8 end up selected. If nothing is selected, nothing is added.
				int iStart = 0;
				foreach (DataGridViewRow row in dataGridView.SelectedRows)
				{
					if (row.Index > iStart)
						iStart = row.Index;
				}
				for (int i = 0; i < iStart; i++)
				{
					dataGridView.Rows[i].Selected = true;
				}

				bUpdateSelectRows = true;
				this.UpdateSelection();
			}
			else
			// Shift End pressed
			// override system behavior because it clear the selection
				if (GetKeyState(VK_SHIFT) < 0 && e.KeyCode == Keys.End)
				{
					// iEnd is the smallest selected index, and everything from it to the last row
					// is selected. For example, with rows 5 and 8 selected among 20 rows, rows 5
					// to 19 end up selected. If nothing is selected, only the last row is
					// selected.
					int iEnd = dataGridView.Rows.Count - 1;
					foreach (DataGridViewRow row in dataGridView.SelectedRows)
					{
						if (row.Index < iEnd)
							iEnd = row.Index;
					}
					for (int i = Math.Max(iEnd, 0); i < dataGridView.Rows.Count; i++)
					{
						dataGridView.Rows[i].Selected = true;
					}

					bUpdateSelectRows = true;
					this.UpdateSelection();
				}
		}
	}
}
