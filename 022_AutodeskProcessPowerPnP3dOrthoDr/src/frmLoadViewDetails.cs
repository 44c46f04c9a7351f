/*
 * Dialog that lists the drawing's existing view configurations, shows the selected one's ortho
 * view name, annotation scale and geometry, and lets the user rename or delete entries before
 * confirming with OK. On load it reads the sheet definitions from UIUtils, copies the
 * configuration names into m_existingViewConfigs and fills the list box, the read-only geometry
 * grid and the text boxes. Selection changes set m_selectedViewConfig and refresh the grid and
 * text boxes from it. Renames and deletes are written to the sheet definitions straight away
 * through AcceptChanges, and the caller reads the chosen configuration back through
 * LoadedViewConfig.
 */
namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Autodesk.AutoCAD.ApplicationServices;
	using Autodesk.AutoCAD.DatabaseServices;
	using Autodesk.ProcessPower.Drawings2d;
	using Autodesk.AutoCAD.Geometry;
	using Autodesk.AutoCAD.Runtime;
	using Autodesk.ProcessPower.Dataabstract;
	using Autodesk.ProcessPower.ProjectManager;
	using Autodesk.ProcessPower.ProjectManager.IO;
	using Autodesk.ProcessPower.ProjectManager.Objects;
	using Autodesk.ProcessPower.PartsRepository;
	using Autodesk.ProcessPower.PlantUtilities;
	using Autodesk.ProcessPower.AcPp3dObjects;
	using Autodesk.ProcessPower.Project;
	using Autodesk.ProcessPower.PnPIDGUIUtilMgd;
	using Autodesk.ProcessPower.CIP;
	using Autodesk.Aec.Windows.UI.ResourceProvider;
	using Autodesk.AecDotNetCatalogManager;
	using Autodesk.ProcessPower.HiPPI;

	/// <summary>
	/// Form to edit view details
	/// </summary>
	public class frmLoadViewDetails : System.Windows.Forms.Form {
        #region Constructor
        /// <summary>
        /// Constructor for frmLoadViewDetails being initialized for current plant view
        /// </summary>
        public frmLoadViewDetails() {
			// The name list and the name-to-index map must exist before Load runs, because every
			// handler reads them even when loading returns early.
			m_existingViewConfigs = new List<string>();
			m_viewIndexPair = new Dictionary<string, int>();
			m_scaleList = new List<AnnotationScale>();
			//Required for Windows Form Designer support
			InitializeComponent();
			// Runs after InitializeComponent so that Width and Height already hold the designed
			// size.
			HippiScaleControls();
		}
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets the minimum size from the monitor DPI scale, but damps the growth to a twelfth
        /// horizontally and a tenth vertically.
        /// </summary>
        private void HippiScaleControls() {
			double horzScaleFactor, vertScaleFactor;
			horzScaleFactor = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
			vertScaleFactor = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
			// Example: a DPI scale of 2.0 gives (2 - 1) / 12 + 1 ≈ 1.083 horizontally and (2 - 1)
			// / 10 + 1 = 1.1 vertically, so a 400 by 300 form gets a minimum of 433 by 330.
			horzScaleFactor = ((horzScaleFactor - 1) / 12) + 1;
			vertScaleFactor = ((vertScaleFactor - 1) / 10) + 1;
			MinimumSize = new Size(Convert.ToInt32(this.Width * horzScaleFactor), Convert.ToInt32(this.Height * vertScaleFactor));
		}

		private void frmLoadViewDetails_Load(object sender, EventArgs e) 
		{
            try
            {
				// With no sheet definitions the dialog stays empty and every other handler's work
				// is absorbed by its catch.
				m_sheetDefs = UIUtils.OrthoDwgSheetDefs;
				if (m_sheetDefs == null)
					return;

				m_sheetDefs.ClearSaveSet();
				// With no configurations there is nothing to load or delete, so OK and Delete are
				// both disabled.
				if (m_sheetDefs.ViewConfigurations.AsArray().Length == 0) {
					UpdateOKBtn(false);
					return ;
				}
				foreach (IDwgViewConfiguration viewConfig in m_sheetDefs.ViewConfigurations) {
					m_existingViewConfigs.Add(viewConfig.ViewConfigurationName);
				}

				// Without an active ortho view nothing is shown, even though the names were
				// already collected.
				PlantOrthoView plantOrthoView = Commands.OrthoView;
				if (plantOrthoView == null)
					return ;

				Database orthoDwgDatabase = plantOrthoView.OrthoDwgDatabase;
				if (orthoDwgDatabase != null)
					UIUtils.GetScaleList(orthoDwgDatabase, out m_scaleList);
				
				// Must run after m_existingViewConfigs is filled, because the list box, the index
				// map and the first selection are all built from it.
				PopulateData();
			} catch (SystemException) {} 
		}
        #endregion

        #region Event Handlers
        /// <summary>
        /// Deletes the selected configuration after confirmation and keeps the list box,
        /// m_existingViewConfigs and m_viewIndexPair in step with each other.
        /// </summary>
        private void m_btnDelete_Click(object sender, System.EventArgs e)
        {
            try
            {
				int idx = m_viewListBox.SelectedIndex;
				if (idx == -1)
					return;

				string selectedItem = m_viewListBox.SelectedItem.ToString().Trim();
				if (string.IsNullOrEmpty(selectedItem))
					return;

				TaskDialogs.TaskDialogResult res = TaskDialogs.DeleteViewConfigMsg(this, selectedItem); 
				if (TaskDialogs.TaskDialogResult.No == res)
					return;

				// Any answer other than Yes leaves everything unchanged.
				if (TaskDialogs.TaskDialogResult.Yes == res) {
					if (m_sheetDefs.ViewConfigurations.Contains(selectedItem)) {
						m_sheetDefs.ViewConfigurations.Remove(selectedItem);
						// The removal is committed at once, so Cancel does not bring a deleted
						// configuration back.
						m_sheetDefs.AcceptChanges();
					}
					if (m_existingViewConfigs.Contains(selectedItem)) {
						m_existingViewConfigs.Remove(selectedItem);
					}
					// Positions shift after a removal, so the name-to-index map is rebuilt from
					// scratch. Example: after deleting B from [A, B, C], C moves from 1... to
					// index 1 and A stays at 0.
					m_viewIndexPair.Clear();
					for (int index = 0; index < m_existingViewConfigs.Count; index++)
						m_viewIndexPair[m_existingViewConfigs[index]] = index;

					//selectedIndexChanged event wont be fired since no items will be present
					m_viewListBox.Items.Remove(selectedItem);


					// Keeps the same position when possible. Example: deleting the last of three
					// items (idx 2) leaves a count of 2, so the selection falls back to index 0.
					int count = m_viewListBox.Items.Count;
					if (count > 0) {
						if (idx < count)
							m_viewListBox.SelectedIndex = idx;
						else
							m_viewListBox.SelectedIndex = 0;
					}

					//need to refresh here else the items will not be removed in listbox
					m_viewListBox.Update();

					//When list becomes empty, else cleanup of rows differ in grid view
					bool status = (m_viewListBox.Items.Count > 0);
					// OK and Delete are enabled only while at least one configuration remains.
					UpdateOKBtn(status);

					Update();
				}
			} catch (SystemException) {}
		}

		private void m_btnOK_Click(object sender, System.EventArgs e) 
		{
			// The dialog closes with an OK result, and the caller then reads LoadedViewConfig.
			Close();
			DialogResult = DialogResult.OK;
		}

        private void m_btnCancel_Click(object sender, System.EventArgs e)
        {
			// The result is set before Close so the caller sees Cancel.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		#region Private Methods

		/// <summary>
		/// The Help button and the F1 help request both open the same help topic through
		/// InvokeHelp.
		/// </summary>
		private void m_btnHelp_Click(object sender, System.EventArgs e)
		{
			this.InvokeHelp();
		}
		private void InvokeHelp()
		{
			HelpHookup.InvokeHelp( "LoadViewDialog" );
		}

        #endregion

        private void frmLoadViewDetails_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            this.InvokeHelp();
        }

		/// <summary>
		/// Edit box is created as soon as a double click is used on the item of the list box to enable the editing
		/// of the current view name. Edit box is destroyed when focus is lost or when escape or enter key is pressed
		/// </summary>
		private void m_viewListBox_MouseDoubleClick(object sender, MouseEventArgs e) {
			try {
				// The item is located from the double-click position, not from the current
				// selection.
				int current = m_viewListBox.IndexFromPoint(e.Location);
				if (-1 == current)
					return;
				string curItem = m_viewListBox.Items[current].ToString().Trim();
				TextBox textBoxEdit = new TextBox();
				if (textBoxEdit == null)
					return ;

				// The text box is laid over the item's own rectangle inside the list box, so its
				// Location later identifies which item it edits.
				Rectangle r = m_viewListBox.GetItemRectangle(current);
				textBoxEdit.Parent		= m_viewListBox;
				textBoxEdit.Location	= r.Location;
				textBoxEdit.Size		= r.Size;
				textBoxEdit.Font		= m_viewListBox.Font;
				textBoxEdit.Text		= curItem;
				textBoxEdit.Visible		= true;
				textBoxEdit.Focus();
				// Validated commits the edit. Enter and Escape end it by moving focus back to the
				// list box, which triggers validation.
				textBoxEdit.Validated	+= new EventHandler(tb_Validated);
				textBoxEdit.PreviewKeyDown	+= new PreviewKeyDownEventHandler(tb_PreviewKeyDown);
				textBoxEdit.KeyPress	+= new KeyPressEventHandler(tb_KeyPress);
			} catch (SystemException) {}
		}

		/// <summary>
		/// Enter keeps the typed text. Escape first restores the selected item's name, so
		/// validation then sees an unchanged name and renames nothing.
		/// </summary>
		private void tb_KeyPress(object sender, KeyPressEventArgs e) {
            TextBox tb = sender as TextBox;
			if ('\r' == e.KeyChar) {
				e.Handled = true;
				tb.Parent.Focus();
				return;
			}
			if ('\x1b' == e.KeyChar) {	//escape key
				int selectedIndex = m_viewListBox.SelectedIndex;
				if (-1 != selectedIndex) {
					string curItem = m_viewListBox.SelectedItem.ToString().Trim();
					tb.Text = curItem;
				}

				e.Handled = true;
				tb.Parent.Focus();
			}
		}

		/// <summary>
		/// Marking Enter and Escape as input keys lets them reach the text box's KeyPress instead
		/// of the form's AcceptButton (OK) and CancelButton.
		/// </summary>
		private void tb_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
			if (e.KeyCode == Keys.Enter ||
				e.KeyCode == Keys.Return ||
				e.KeyCode == Keys.Escape)
				e.IsInputKey = true;
		}

		/// <summary>
		/// Hides the edit box and, if the new name passes IsNameValid, renames the configuration
		/// both in the sheet definitions and in the list box.
		/// </summary>
		private void tb_Validated(object sender, EventArgs e) {
			try {
				TextBox tb = sender as TextBox;
				if (tb == null)
					return;
				
				tb.Visible = false;
				string newText = tb.Text.Trim();
				// The row is found from the edit box's top-left corner, which equals the top-left
				// corner of the item rectangle it was placed on.
				int index = m_viewListBox.IndexFromPoint(tb.Location);
				if (-1 == index)
					return;

				if (IsNameValid(newText)) {
					UpdateViewConfig(index, newText);
					// The sheet definitions are updated first. The visible item is replaced only
					// after that, so both show the same name.
					m_viewListBox.Items[index] = newText;
					UpdateControls();
				}
			} catch (SystemException) {}
		}

		/// <summary>
		/// Clears m_selectedViewConfig first, so a name with no matching configuration leaves the
		/// grid at zeros and the text boxes at their defaults.
		/// </summary>
		private void m_viewListBox_SelectedIndexChanged(object sender, EventArgs e) {
			try {
				int idx = m_viewListBox.SelectedIndex;
				m_selectedViewConfig = null;
				if (-1 != idx) {
					string selectedItem = m_viewListBox.SelectedItem.ToString().Trim();

					if (!string.IsNullOrEmpty(selectedItem)) {
						if (m_sheetDefs.ViewConfigurations.Contains(selectedItem))
							m_selectedViewConfig = m_sheetDefs.ViewConfigurations[selectedItem];
					}
				}

				UpdateGeomInfo();
				UpdateControls();
			} catch (SystemException) {}
		}

        /// <summary>
        /// The grid's visibility follows the panel's Expanded state whenever the panel reports a
        /// collapse event.
        /// </summary>
        private void m_collapsiblePanel_geomInfo_Collapsed(object sender, System.EventArgs args)
        {
            try
            {
                if (m_collapsiblePanel_geomInfo.Expanded)
                {
                    m_dataGridView_geomInfo.Visible = true;
                }
                else
                {
                    m_dataGridView_geomInfo.Visible = false;
                }
            }
            catch { }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Order matters: the list box selects item 0, PopulateGeomInfo reads that selection, and
        /// UpdateControls uses the configuration it set.
        /// </summary>
        private void PopulateData() {
            PopulateViewListBox();
            PopulateGeomInfo();
            UpdateControls();
        }

        /// <summary>
        /// OK and Delete are always enabled or disabled together.
        /// </summary>
        private void UpdateOKBtn(bool enabled) {
			m_OKBtn.Enabled = enabled;
			m_deleteBtn.Enabled = enabled;
		}
	
		/// <summary>
		/// Resets the scale to the default name and clears the view name, then fills both from
		/// m_selectedViewConfig when there is one.
		/// </summary>
		private void UpdateControls() {
			try {
				m_scaleTextBox.Text = UIUtils.s_DefaultScaleName;
				m_orthoViewNameTextBox.Text = string.Empty;

				if (m_selectedViewConfig != null) {
                    //View Name
                    m_orthoViewNameTextBox.Text = UIUtils.GetDisplayViewName(m_selectedViewConfig.OrthoView);

					//Annotation scale
					AnnotationScale annotationScale = new AnnotationScale();				
					
					//set it, else displays previous entries 
					if (!string.IsNullOrEmpty(m_selectedViewConfig.Scale)) {
						// Scale names are resolved against the active ortho view's project part.
						// Without an active view the method returns with the defaults still shown.
						PlantOrthoView plantOrthoView = Commands.OrthoView;
						if (plantOrthoView == null)
							return ;

						UIUtils.GetAnnotationScaleFromName(m_selectedViewConfig.Scale, 
														   plantOrthoView.OrthoProjectPart, 
														   out annotationScale);
					}

					// The default scale name stays in place unless the resolved scale has a
					// non-empty name.
					if (annotationScale != null && 
						string.Compare(annotationScale.Name, "", StringComparison.OrdinalIgnoreCase) != 0)
					m_scaleTextBox.Text = annotationScale.Name;
				}
			}catch (SystemException) {}
		}
		
        /// <summary>
        /// Adds the names in order, so list box position i, m_existingViewConfigs[i] and
        /// m_viewIndexPair[name] = i all refer to the same configuration.
        /// </summary>
        private void PopulateViewListBox() {
			try {
				m_viewListBox.Items.Clear();
				if (m_existingViewConfigs.Count == 0)
					return ;
				
				m_viewListBox.BeginUpdate();
				for (int index = 0; index < m_existingViewConfigs.Count; index++) {
					m_viewListBox.Items.Add(m_existingViewConfigs[index]);
					m_viewIndexPair.Add(m_existingViewConfigs[index], index);
				}
				// Selecting index 0 raises SelectedIndexChanged, which fills in the details for
				// the first configuration.
				m_viewListBox.SelectedIndex = 0;
				m_viewListBox.Focus();
				m_viewListBox.EndUpdate();
			} catch (SystemException) {}
		}

        /// <summary>
        /// This method is called only once to populate the data grid view initially
        /// </summary>
        private void PopulateGeomInfo() {
			try {
				m_dataGridView_geomInfo.ReadOnly = true;
				m_dataGridView_geomInfo.Enabled = false;

				// The first column takes half the width of the view-name label, and the second
				// column takes the rest of the grid width.
				int width = mViewLbl.Width/2;
				int totalDataGridWidth = m_dataGridView_geomInfo.Width;

				DataGridViewTextBoxColumn col0 = new DataGridViewTextBoxColumn();
				col0.DisplayIndex = 0;
				m_dataGridView_geomInfo.Columns.Add(col0);
				col0.Width = width;

				DataGridViewTextBoxColumn col1 = new DataGridViewTextBoxColumn();
				col1.DisplayIndex = 1;
				m_dataGridView_geomInfo.Columns.Add(col1);
				col1.Width = totalDataGridWidth - width;

				//Get a reference view
				int idx = m_viewListBox.SelectedIndex;
				if (-1 == idx)
					return ;

				string selectedItem = m_viewListBox.SelectedItem.ToString().Trim();
				if (string.IsNullOrEmpty(selectedItem))
					return ;

				// Zeros are shown when the selected name has no matching configuration.
				Point3d orgin = Point3d.Origin;
				double length = 0, width1 = 0, height = 0;
				if (m_sheetDefs.ViewConfigurations.Contains(selectedItem)) {
					m_selectedViewConfig = m_sheetDefs.ViewConfigurations[selectedItem];
					if (m_selectedViewConfig != null) {
						orgin = m_selectedViewConfig.LowerLeft;
						length = m_selectedViewConfig.Length;
						width1 = m_selectedViewConfig.Width;
						height = m_selectedViewConfig.Height;
					}
				}

				// The six rows must stay in this order (X, Y, Z, length, width, height), because
				// UpdateGeomInfo writes values by fixed row positions 0 to 5.
				string[] row0 = new String[] { LocalResources.IDS_ViewSelection_lbl_x, orgin.X.ToString() };
				string[] row1 = new String[] { LocalResources.IDS_ViewSelection_lbl_y, orgin.Y.ToString() };
				string[] row2 = new String[] { LocalResources.IDS_ViewSelection_lbl_z, orgin.Z.ToString() };
				string[] row3 = new String[] { LocalResources.IDS_ViewSelection_lbl_length, length.ToString() };
				string[] row4 = new String[] { LocalResources.IDS_ViewSelection_lbl_width, width1.ToString() };
				string[] row5 = new String[] { LocalResources.IDS_ViewSelection_lbl_height, height.ToString() };
				m_dataGridView_geomInfo.Rows.Add(row0);
				m_dataGridView_geomInfo.Rows.Add(row1);
				m_dataGridView_geomInfo.Rows.Add(row2);
				m_dataGridView_geomInfo.Rows.Add(row3);
				m_dataGridView_geomInfo.Rows.Add(row4);
				m_dataGridView_geomInfo.Rows.Add(row5);

				foreach(DataGridViewRow row in m_dataGridView_geomInfo.Rows) {
					m_dataGridView_geomInfo[0, row.Index].Style.BackColor = SystemColors.InactiveBorder;
					m_dataGridView_geomInfo[1, row.Index].Style.BackColor = SystemColors.InactiveBorder;
				}
			} catch (SystemException) {}
		}

		/// <summary>
		/// Only the value column is rewritten. If PopulateGeomInfo has not added the rows yet,
		/// nothing happens.
		/// </summary>
		private void UpdateGeomInfo() {
			try {
				if (m_dataGridView_geomInfo.Rows.Count == 0)
					return ;

				//Get a reference view
				Point3d orgin = Point3d.Origin;
				double length = 0, width1 = 0, height = 0;

				if (m_selectedViewConfig != null) {
					orgin = m_selectedViewConfig.LowerLeft;
					length = m_selectedViewConfig.Length;
					width1 = m_selectedViewConfig.Width;
					height = m_selectedViewConfig.Height;
				}

				//set the cell values
				m_dataGridView_geomInfo.Rows[0].Cells[1].Value = orgin.X.ToString();
				m_dataGridView_geomInfo.Rows[1].Cells[1].Value = orgin.Y.ToString();
				m_dataGridView_geomInfo.Rows[2].Cells[1].Value = orgin.Z.ToString();
				m_dataGridView_geomInfo.Rows[3].Cells[1].Value = length.ToString();
				m_dataGridView_geomInfo.Rows[4].Cells[1].Value = width1.ToString();
				m_dataGridView_geomInfo.Rows[5].Cells[1].Value = height.ToString();
			} catch (SystemException) {}
		}

		/// <summary>
		/// Renames a configuration by removing the old one and creating a new one that keeps its
		/// origin, length, width, height, scale and ortho view.
		/// </summary>
		private void UpdateViewConfig(int idx, string newConfigName) {
			if (string.IsNullOrEmpty(newConfigName))
				return ;

			if (m_existingViewConfigs.Count == 0)
				return;

			string oldConfigName = m_existingViewConfigs[idx];
			if (string.IsNullOrEmpty(oldConfigName))
				return ;

			// A name that differs only in letter case counts as unchanged, so nothing is
			// recreated.
			if (string.Compare(oldConfigName, newConfigName, StringComparison.OrdinalIgnoreCase) == 0)
				return ;

			//Reference view
			Point3d orgin = new Point3d();
			double length = 0, height = 0, width = 0;
			string scale = UIUtils.s_DefaultScaleName, orthoView = string.Empty;
				
			//Get a reference view
			if (m_sheetDefs.ViewConfigurations.Contains(oldConfigName)) {
				IDwgViewConfiguration viewConfig = m_sheetDefs.ViewConfigurations[oldConfigName];
				if (viewConfig != null) {
					orgin = viewConfig.LowerLeft;
					length = viewConfig.Length;
					height = viewConfig.Height;
					width = viewConfig.Width;
					orthoView = viewConfig.OrthoView;
					scale = viewConfig.Scale;
				}

                //Delete the old configuration, but remember the scale if it is not the default scale
                //CR-3227 Geometry cannot be updated if the scale was previously customized in the Load View Dialog
                //The Load View Dialog (UI) sets the new values of the geometry parameters on a view configuration 
                //that had previously been created in the Drawings UI (supporting the same plant view). 
                //Then, when the geometry values are updated in the UI, the currently selected scale is not remembered.
                //When the change is accepted, the view configuration which already exists (for the same ortho view)
                //is re-written and the scale information gets lost, hence reverting to default.
                m_sheetDefs.ViewConfigurations.Remove(oldConfigName);
				// The removal is committed before the new configuration is created.
				m_sheetDefs.AcceptChanges();

				m_viewIndexPair.Remove(m_existingViewConfigs[idx]);
				// The entry is removed from both the name list and the map at idx, and the new
				// name is inserted back at the same idx, so no other entry's index changes.
				m_existingViewConfigs.RemoveAt(idx);
			}
				
			//Create new one with data
			if (m_sheetDefs.ViewConfigurations.Contains(newConfigName) == false) {
				IDwgViewConfiguration viewConfig = null;
				UIUtils.CreateViewConfig(m_sheetDefs, newConfigName, 
										 orgin, length, width, height, 
										 scale, orthoView, 
										 out viewConfig);
				if (viewConfig != null) {
					// The new configuration becomes the selected one and is what LoadedViewConfig
					// returns.
					m_selectedViewConfig = viewConfig;
					m_existingViewConfigs.Insert(idx, newConfigName);
					m_viewIndexPair.Add(m_existingViewConfigs[idx], idx);
				}
			}
		}

		/// <summary>
		/// Just checks for wild-card characters and that the name doesnt already exist in the existing view names.
		/// Like other records in the same address space, view config names to be distinct to avoid confusion when it is selected
		/// at the time of sheet generation
		/// </summary>
		private bool IsNameValid(string newName) {
			bool retVal = false;
			if (string.IsNullOrEmpty(newName) || UIUtils.HasSpecialCharacters(newName))
				return retVal;

			if (m_existingViewConfigs.Count == 0)
				return retVal;

			try {
				int idx = m_viewListBox.SelectedIndex;
				if (-1 == idx)
					return retVal;

				// A name that already exists is accepted only when it belongs to the selected item
				// itself. Example: in [A, B] with B (index 1) selected, renaming B to A finds A at
				// 0, which is not 1, so the name is rejected.
				if (UIUtils.ItContains(m_existingViewConfigs, newName)) {
					int found = -1;
					m_viewIndexPair.TryGetValue(newName, out found);
					if (idx != found)
						return retVal;
				}
			} catch (SystemException) {return retVal;}

			return true;
		}
        #endregion

        #region Form Designer
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer-owned components container is disposed here. The controls are
            // disposed by the base Form.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is not possible to edit using the editor.  
        /// It contains the Form Designer code for for initialization
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmLoadViewDetails));
            this.mViewDetailsGrpBox = new GroupBox();
            this.m_dataGridView_geomInfo = new DataGridView();
            this.m_collapsiblePanel_geomInfo = new CollapsiblePanel();
            this.m_scaleTextBox = new TextBox();
            this.mScaleLbl = new Label();
            this.m_orthoViewNameTextBox = new TextBox();
            this.mViewLbl = new Label();
            this.mViewListLbl = new Label();
            this.m_deleteBtn = new Button();
            this.m_OKBtn = new Button();
            this.m_cancelBtn = new Button();
            this.m_helpBtn = new Button();
            this.m_viewListBox = new ListBox();
            this.mViewDetailsGrpBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView_geomInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // mViewDetailsGrpBox
            // 
            this.mViewDetailsGrpBox.Controls.Add(this.m_dataGridView_geomInfo);
            this.mViewDetailsGrpBox.Controls.Add(this.m_collapsiblePanel_geomInfo);
            this.mViewDetailsGrpBox.Controls.Add(this.m_scaleTextBox);
            this.mViewDetailsGrpBox.Controls.Add(this.mScaleLbl);
            this.mViewDetailsGrpBox.Controls.Add(this.m_orthoViewNameTextBox);
            this.mViewDetailsGrpBox.Controls.Add(this.mViewLbl);
            resources.ApplyResources(this.mViewDetailsGrpBox, "mViewDetailsGrpBox");
            this.mViewDetailsGrpBox.MaximumSize = new System.Drawing.Size(198, 293);
            this.mViewDetailsGrpBox.MinimumSize = new System.Drawing.Size(198, 293);
            this.mViewDetailsGrpBox.Name = "mViewDetailsGrpBox";
            this.mViewDetailsGrpBox.TabStop = false;
            // 
            // m_dataGridView_geomInfo
            // 
            this.m_dataGridView_geomInfo.AllowUserToAddRows = false;
            this.m_dataGridView_geomInfo.AllowUserToDeleteRows = false;
            this.m_dataGridView_geomInfo.AllowUserToResizeColumns = false;
            this.m_dataGridView_geomInfo.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            this.m_dataGridView_geomInfo.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.m_dataGridView_geomInfo.BackgroundColor = SystemColors.Control;
            this.m_dataGridView_geomInfo.BorderStyle = BorderStyle.None;
            this.m_dataGridView_geomInfo.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.m_dataGridView_geomInfo.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_dataGridView_geomInfo.ColumnHeadersVisible = false;
            this.m_dataGridView_geomInfo.EditMode = DataGridViewEditMode.EditOnEnter;
            resources.ApplyResources(this.m_dataGridView_geomInfo, "m_dataGridView_geomInfo");
            this.m_dataGridView_geomInfo.MultiSelect = false;
            this.m_dataGridView_geomInfo.Name = "m_dataGridView_geomInfo";
            this.m_dataGridView_geomInfo.RowHeadersVisible = false;
            this.m_dataGridView_geomInfo.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // m_collapsiblePanel_geomInfo
            // 
            this.m_collapsiblePanel_geomInfo.Collapsible = true;
            this.m_collapsiblePanel_geomInfo.EnableExpanded = true;
            this.m_collapsiblePanel_geomInfo.Expanded = true;
            resources.ApplyResources(this.m_collapsiblePanel_geomInfo, "m_collapsiblePanel_geomInfo");
            this.m_collapsiblePanel_geomInfo.MinimumHeight = 0;
            this.m_collapsiblePanel_geomInfo.Name = "m_collapsiblePanel_geomInfo";
            this.m_collapsiblePanel_geomInfo.Collapsed += new CollapsiblePanel.ExpandedEventHandler(this.m_collapsiblePanel_geomInfo_Collapsed);
            // 
            // m_scaleTextBox
            // 
            resources.ApplyResources(this.m_scaleTextBox, "m_scaleTextBox");
            this.m_scaleTextBox.Name = "m_scaleTextBox";
            // 
            // mScaleLbl
            // 
            resources.ApplyResources(this.mScaleLbl, "mScaleLbl");
            this.mScaleLbl.Name = "mScaleLbl";
            // 
            // m_orthoViewNameTextBox
            // 
            resources.ApplyResources(this.m_orthoViewNameTextBox, "m_orthoViewNameTextBox");
            this.m_orthoViewNameTextBox.Name = "m_orthoViewNameTextBox";
            // 
            // mViewLbl
            // 
            resources.ApplyResources(this.mViewLbl, "mViewLbl");
            this.mViewLbl.Name = "mViewLbl";
            // 
            // mViewListLbl
            // 
            resources.ApplyResources(this.mViewListLbl, "mViewListLbl");
            this.mViewListLbl.Name = "mViewListLbl";
            // 
            // m_deleteBtn
            // 
            resources.ApplyResources(this.m_deleteBtn, "m_deleteBtn");
            this.m_deleteBtn.Name = "m_deleteBtn";
            this.m_deleteBtn.UseVisualStyleBackColor = true;
            this.m_deleteBtn.Click += new System.EventHandler(this.m_btnDelete_Click);
            // 
            // m_OKBtn
            // 
            resources.ApplyResources(this.m_OKBtn, "m_OKBtn");
            this.m_OKBtn.Name = "m_OKBtn";
            this.m_OKBtn.UseVisualStyleBackColor = true;
            this.m_OKBtn.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // m_cancelBtn
            // 
            this.m_cancelBtn.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.m_cancelBtn, "m_cancelBtn");
            this.m_cancelBtn.Name = "m_cancelBtn";
            this.m_cancelBtn.UseVisualStyleBackColor = true;
            this.m_cancelBtn.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_helpBtn
            // 
            resources.ApplyResources(this.m_helpBtn, "m_helpBtn");
            this.m_helpBtn.Name = "m_helpBtn";
            this.m_helpBtn.UseVisualStyleBackColor = true;
            this.m_helpBtn.Click += new System.EventHandler(this.m_btnHelp_Click);
            // 
            // m_viewListBox
            // 
            this.m_viewListBox.FormattingEnabled = true;
            resources.ApplyResources(this.m_viewListBox, "m_viewListBox");
            this.m_viewListBox.Name = "m_viewListBox";
            this.m_viewListBox.MouseDoubleClick += new MouseEventHandler(this.m_viewListBox_MouseDoubleClick);
            this.m_viewListBox.SelectedIndexChanged += new System.EventHandler(this.m_viewListBox_SelectedIndexChanged);
            this.m_viewListBox.CausesValidationChanged += new System.EventHandler(this.tb_Validated);
            // 
            // frmLoadViewDetails
            // 
            this.AcceptButton = this.m_OKBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.m_cancelBtn;
            this.Controls.Add(this.m_viewListBox);
            this.Controls.Add(this.m_helpBtn);
            this.Controls.Add(this.m_cancelBtn);
            this.Controls.Add(this.m_OKBtn);
            this.Controls.Add(this.m_deleteBtn);
            this.Controls.Add(this.mViewListLbl);
            this.Controls.Add(this.mViewDetailsGrpBox);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLoadViewDetails";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmLoadViewDetails_Load);
            this.HelpRequested += new HelpEventHandler(this.frmLoadViewDetails_HelpRequested);
            this.mViewDetailsGrpBox.ResumeLayout(false);
            this.mViewDetailsGrpBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView_geomInfo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion

        #region Private Data
        /// <summary>
        /// These values name the geometry grid's row positions in the order PopulateGeomInfo adds
        /// them.
        /// </summary>
        private enum RowIndex {
			LowerX = 0,
			LowerY,
			LowerZ,
			Length,
			Width,
			Height
		};
		/// <summary>
		/// The configuration whose details are shown. It is null when nothing or an unknown name is
		/// selected.
		/// </summary>
		private IDwgViewConfiguration m_selectedViewConfig = null;
		/// <summary>
		/// Holds the configuration names in list box order.
		/// </summary>
		private List<string> m_existingViewConfigs = null;
		private IDwgSheetDefs m_sheetDefs = null;
		/// <summary>
		/// Maps each name in m_existingViewConfigs to its position there. IsNameValid uses it to
		/// tell a real duplicate from the item being edited.
		/// </summary>
		private Dictionary<string, int> m_viewIndexPair = null;
		private List<AnnotationScale> m_scaleList = null;
		private IContainer components = null;
		private GroupBox mViewDetailsGrpBox;
		private Label mViewLbl;
		private TextBox m_scaleTextBox;
		private Label mScaleLbl;
		private TextBox m_orthoViewNameTextBox;
		private Label mViewListLbl;
		private Button m_deleteBtn;
		private Button m_OKBtn;
		private Button m_cancelBtn;
		private Button m_helpBtn;
		private ListBox m_viewListBox;
		private DataGridView m_dataGridView_geomInfo;
		private CollapsiblePanel m_collapsiblePanel_geomInfo;
        #endregion
        
        #region Properties
        /// <summary>
        /// Specify the ViewConfig for the current Plant 2D Ortho.
        /// </summary>
        public IDwgViewConfiguration LoadedViewConfig {
			// Returns whichever configuration was last selected or created by a rename, or null if
			// there is none.
			get { return m_selectedViewConfig; }
			set { m_selectedViewConfig = value; }
		}
        #endregion
    }	
}
