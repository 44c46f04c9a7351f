/*
 * Dialog that saves the current ortho cube as a named view configuration on the sheet and lets
 * existing views be renamed in place. Load copies the sheet's view names into
 * m_existingViewConfigs, and PopulateViewListBox mirrors them, index for index, into the list box
 * and m_viewIndexPair. Typing in the name box, or double-clicking a row to edit it in an overlay
 * text box, runs IsNameValid, which both checks the name and maintains
 * m_viewConfigNeedToBeRemoved. OK then calls CreateOrUpdateViewConfigs, which applies the new
 * view, the renames and the removals to the sheet and to the .qry files in the ortho cube library
 * folder.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Collections.Generic;
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.P3dUI;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    public partial class frmSaveViewDetails : Form
    {
        #region Constructors

        public frmSaveViewDetails()
        {
            m_existingViewConfigs = new List<string>();
            m_viewIndexPair = new Dictionary<string, int>();
            m_viewConfigNeedToBeRemoved = new List<string>();
            // m_bDirty stays false until the name box is first edited, which keeps
            // m_viewNameTxtBox_Validated from flagging a box the user never touched.
            m_bDirty = false;

            InitializeComponent();
            // Runs after InitializeComponent because it scales the Width and Height that the
            // designer resources have just set.
            HippiScaleControls();
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Exposes m_existingViewConfigs itself, not a copy; Load appends the sheet's names to
        /// whatever list is set here.
        /// </summary>
        public List<string> ViewList { get { return m_existingViewConfigs; } set { m_existingViewConfigs = value; } }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Scale the minimum size of the window with the monitor DPI
        /// </summary>
        private void HippiScaleControls()
        {

            // With a DPI scale of 1.5 on both axes, dScaleX is 1 + 0.5/12 ≈ 1.042 and dScaleY is 1
            // + 0.5/5 = 1.1, so a 400×300 form gets a minimum size of 417×330; at scale 1.0 both
            // factors are 1 and the minimum equals the designed size.
            double dScaleX = 1 + (HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero) - 1.0) / 12;
            double dScaleY = 1 + (HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero) - 1.0) / 5;

            MinimumSize = new Size(Convert.ToInt32(Width * dScaleX), Convert.ToInt32(Height * dScaleY));

        }

        private string MakeQryFileName(string dwgDir, string viewName)
        {
            // Returns null when either part is empty, and callers use that to skip every file
            // step; otherwise it joins folder, name and extension, so "lib" and "Top" give
            // "lib\Top.qry".
            if(string.IsNullOrEmpty(dwgDir) || string.IsNullOrEmpty(viewName))
            {
                return null;
            }

            return dwgDir + "\\" + viewName + ".qry";
        }
 
        /// <summary>
        /// Runs in this order: the new view from the current box, then list renames, then scheduled
        /// removals, so a rename still reads its old config. The rename pass pairs each list row
        /// with m_existingViewConfigs at the same index, so both must keep the order set by
        /// PopulateViewListBox.
        /// </summary>
        private void CreateOrUpdateViewConfigs()
        {
            try
            {  
                string dwgDir = string.Empty;
                // The library folder is read once and shared by the new-view and rename steps
                // below.
                dwgDir = UIUtils.OrthoProjectPart.GetOrthoCubeLibraryPath();

                string strViewName = this.m_viewNameTxtBox.Text.Trim();

                // A new view is created only for a non-empty name that is neither among the names
                // loaded at start nor already on the sheet, so a name copied from a list row adds
                // nothing.
                if (!string.IsNullOrEmpty(strViewName)
                    && !UIUtils.ItContains(m_existingViewConfigs, strViewName)
                    && !m_sheetDefs.ViewConfigurations.Contains(strViewName))
                {

                    IDwgViewConfiguration viewconfig = null;
                    PlantOrthoView currentOrthoView = Commands.OrthoView;
                    // With no current ortho view or cube the method returns here, and the rename
                    // pass and the removals below are skipped as well.
                    if (currentOrthoView == null)
                    {
                        return;
                    }
                    PlantOrthoCube orthoCube = currentOrthoView.OrthoCube;
                    if (orthoCube == null)
                    {
                        return;
                    }

                    // The new configuration takes the cube's position and dimensions, plus the
                    // scale and view direction from the shared static settings.
                    UIUtils.CreateViewConfig(m_sheetDefs, strViewName, orthoCube.Position, orthoCube.Length,
                        orthoCube.Width, orthoCube.Height, settings.OrthoScale, settings.OrthoView,
                        out viewconfig);

                    // Save the ortho cube to disk and upload to the server project library if working online.
                    string qryFileName = MakeQryFileName(dwgDir, strViewName);
                    if (qryFileName != null)
                    {
                        
                        try
                        {
                            // Any earlier file of that name is removed first, so if SaveToFile
                            // then fails, the File.Exists check below finds nothing and no upload
                            // happens.
                            if (File.Exists(qryFileName))
                            {
                                File.Delete(qryFileName);
                            }
                        }
                        catch
                        {
                            ;
                        }
                        
                        //Locking doc as SaveToFile is affecting the Graphics Cache if it is not locked : PPO-7523
                        Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
                        using (docLock)
                        {
                            try
                            {
                                // A failure to write the cube is swallowed and the method carries
                                // on with the renames.
                                PnPDwg2dSolidUtil.SaveToFile(orthoCube.BoxId, qryFileName);
                            }
                            catch
                            {
                                ;
                            }
                        }

                        // Upload the new qry file to the server project library.
                        Autodesk.ProcessPower.ProjectManager.PlantProject plantProj = UIUtils.OrthoProjectPart.OwnerPlantProject;
                        // Uploads only when the save produced a file, a plant project is attached,
                        // and its document service name is not "Default" in any letter case.
                        if (File.Exists(qryFileName) && plantProj != null &&
                            String.Compare(plantProj.DocumentService.Name, "Default", System.StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            UIUtils.OrthoProjectPart.UploadOrthoViewConfigQryFile(qryFileName);
                        }
                    }
                }

                // A row whose text is not one of the loaded names was renamed in place. For
                // example, if row 2 read "Top" at load and now reads "Plan", a "Plan"
                // configuration is created from Top's geometry, scale and view, and Top.qry is
                // moved to Plan.qry. Rows still matching a loaded name are skipped.
                for (int idx = 0; idx < m_viewListBox.Items.Count; ++idx)
                {
                    string strViewName2 = m_viewListBox.Items[idx].ToString().Trim();
                    if (!string.IsNullOrEmpty(strViewName2) &&
                        !UIUtils.ItContains(m_existingViewConfigs, strViewName2))
                    {
                        // Rename the existing view configuration
                        string strExistingViewName =  m_existingViewConfigs[idx];
                        if (!string.IsNullOrEmpty(strExistingViewName) &&
                            m_sheetDefs.ViewConfigurations.Contains(strExistingViewName))
                        {
                            // This viewconfig is in the current ortho sheets's config collection
                            IDwgViewConfiguration viewconfig = m_sheetDefs.ViewConfigurations[strExistingViewName];
                            if (viewconfig != null)
                            {
                                IDwgViewConfiguration viewconfig2 = null;
                                UIUtils.CreateViewConfig(m_sheetDefs, strViewName2, viewconfig.LowerLeft, viewconfig.Length,
                                    viewconfig.Width, viewconfig.Height, viewconfig.Scale, viewconfig.OrthoView, out viewconfig2);

                                string qryFileName = MakeQryFileName(dwgDir, strViewName2);
                                string oldQryFileName = MakeQryFileName(dwgDir, strExistingViewName);
                                if (viewconfig2 != null && qryFileName != null)
                                {
                                    // Delete the new qry file name if it already exists (which it shouldn't).
                                    try
                                    {
                                        // File.Move throws when the destination exists, so a
                                        // leftover target file is deleted first.
                                        if (File.Exists(qryFileName))
                                        {
                                            File.Delete(qryFileName);
                                        }
                                    }
                                    catch
                                    {
                                        ;
                                    }
                                    if (oldQryFileName != null)
                                    {
                                        try
                                        {
                                            // If the old view had no file, the renamed view is
                                            // left without one; a failed move is swallowed.
                                            if (File.Exists(oldQryFileName))
                                            {
                                                File.Move(oldQryFileName, qryFileName);
                                            }
                                        }
                                        catch
                                        {
                                            ;
                                        }
                                    }

                                }
                                }
                            }
                        }
                    }

                // A scheduled name that is no longer in the sheet's collection is skipped.
                foreach (var oldViewConfigName in m_viewConfigNeedToBeRemoved)
                {
                    if (m_sheetDefs.ViewConfigurations.Contains(oldViewConfigName))
                    {
                        m_sheetDefs.ViewConfigurations.Remove(oldViewConfigName);

                        try
                        {
                            if (File.Exists(oldViewConfigName))
                            {
                                File.Delete(oldViewConfigName);
                            }
                        }
                        catch
                        {
                            ;
                        }
                    }
                }
                }
            catch (System.SystemException)
            {
                // Any SystemException above skips the remaining steps; Close and Abort are set
                // here, after which m_btnOK_Click still runs its own closing lines.
                Close();
                DialogResult = System.Windows.Forms.DialogResult.Abort;
            }

        }

        #endregion Private Methods

        #region Event Handlers

        private void frmSaveViewDetails_Load(object sender, EventArgs e)
        {
            try
            {
                // With no sheet definitions, the early return also skips disabling OK, and
                // m_btnOK_Click then does nothing while m_sheetDefs is null.
                m_sheetDefs = UIUtils.OrthoDwgSheetDefs;
                if (m_sheetDefs == null)
                {
                    return;
                }

                m_sheetDefs.ClearSaveSet();

                // The order of this loop fixes the index pairing that the list box,
                // m_viewIndexPair and the rename pass all rely on.
                foreach (IDwgViewConfiguration viewConfig in m_sheetDefs.ViewConfigurations)
                {
                    m_existingViewConfigs.Add(viewConfig.ViewConfigurationName);
                }

                // Display the list of existing views in the listbox
                PopulateViewListBox();

                // OK stays off until the first edit of the name box enables it.
                this.m_btnOK.Enabled = false;
                this.m_viewNameTxtBox.Focus();
            }
            catch (System.SystemException)
            {

            }
        }

        private void m_btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void m_viewNameTxtBox_TextChanged(object sender, EventArgs e)
        {
            // Each edit first clears any red error state and enables OK, then reapplies the error
            // if the text fails. Text-box checks never accept a loaded name, so a name that
            // matches an existing view fails here.
            this.m_viewNameTxtBox.BackColor = System.Drawing.SystemColors.Window;
            this.m_viewNameTxtBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_btnOK.Enabled = true;
            m_bDirty = true;

            if (!IsNameValid(this.m_viewNameTxtBox.Text, false))
            {
                SetErrorForTextBox();
            }
        }

        private void m_viewListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // If no item is selected, do nothing
                if (-1 == this.m_viewListBox.SelectedIndex) { return; }
                // UpdateTextBox copies the selected row's name into the box, and the box's
                // TextChanged check then flags it as an existing name.
                UpdateTextBox();
            }
            catch (System.SystemException)
            {

            }
        }

        private void m_viewListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Hit-tests the click point, so a double-click below the last row does nothing.
                int index = m_viewListBox.IndexFromPoint(e.Location);
                if (-1 == index)
                {
                    return;
                }
                string strSelItem = m_viewListBox.Items[index].ToString().Trim();
                // While the overlay is open, the box holds the row's old name; IsNameValid reads
                // it as the name being replaced, and Escape restores it.
                m_viewNameTxtBox.Text = strSelItem;

                // Create a textbox control for editing list item
                TextBox tb = new TextBox();
                if (null == tb)
                {
                    return;
                }

                // The overlay is a child of the list box placed over the row's rectangle, and
                // tb_Validated later finds the row again from this same location.
                Rectangle rect = m_viewListBox.GetItemRectangle(index);
                tb.Parent = m_viewListBox;
                tb.Location = rect.Location;
                tb.Size = rect.Size;
                tb.Font = m_viewListBox.Font;
                tb.Text = strSelItem;
                tb.Visible = true;
                tb.Focus();
                // Validated commits the edit when focus leaves, and the key handlers turn Enter
                // and Escape into leaving focus.
                tb.Validated += new EventHandler(tb_Validated);
                tb.PreviewKeyDown += new PreviewKeyDownEventHandler(tb_PreviewKeyDown);
                tb.KeyPress += new KeyPressEventHandler(tb_KeyPress);
            }
            catch (System.SystemException)
            {

            }
        }

        private void tb_KeyPress(object sender, KeyPressEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            // Enter moves focus to the list box, which validates the overlay and commits its text.
            if (e.KeyChar == Convert.ToChar(Keys.Return))
            {
                e.Handled = true;
                textBox.Parent.Focus();
            }
            else if (e.KeyChar == Convert.ToChar(Keys.Escape))
            {
                // Escape puts back the name copied into the name box at double-click, so the
                // commit that follows restores the row.
                textBox.Text = this.m_viewNameTxtBox.Text.Trim();
                e.Handled = true;
                textBox.Parent.Focus();
            }
        }

        private void tb_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                case Keys.Escape:
                    // Marking Enter and Escape as input keys delivers them to the overlay's
                    // KeyPress instead of letting the form treat them as its accept and cancel
                    // keys.
                    e.IsInputKey = true;
                    break;
            }
        }

        private void tb_Validated(object sender, EventArgs e)
        {
            try
            {
                TextBox textBox = sender as TextBox;

                if (null == textBox)
                {
                    return;
                }
                // The overlay's location is the row rectangle's top-left corner set at
                // double-click, so hit-testing it finds the edited row.
                textBox.Visible = false;
                string strText = textBox.Text.Trim();
                int nItem = this.m_viewListBox.IndexFromPoint(textBox.Location);

                if (-1 == nItem)
                {
                    return;
                }

                this.m_viewListBox.SelectedIndex = nItem;

                // The row takes the new text before the check because UpdateTextBox reads the
                // selected item.
                m_viewListBox.Items[nItem] = strText;

                // Renaming row "Top" to "Plan" passes and schedules "Top" for removal. Renaming it
                // back to "Top" passes because m_viewIndexPair maps "Top" to the selected row, and
                // that unschedules it. Renaming it to another row's name fails, turns the box red
                // and reverts the row to the name still in the box.
                if (!IsNameValid(strText, true))
                {
                    UpdateTextBox();

                    // Update the name in the box to be the same
                    this.m_viewListBox.Items[nItem] = this.m_viewNameTxtBox.Text.Trim();
                }
            }
            catch (System.SystemException)
            {
            }
        }

        private void m_viewNameTxtBox_Validated(object sender, EventArgs e)
        {
            // The check runs only after an edit, so leaving the untouched empty box on load does
            // not turn it red.
            if (m_bDirty && !IsNameValid(this.m_viewNameTxtBox.Text, false))
            {
                SetErrorForTextBox();
            }
        }

        private void m_btnOK_Click(object sender, EventArgs e)
        {
            // None keeps the dialog open through every early return below.
            DialogResult = System.Windows.Forms.DialogResult.None;

            //if the name is empty alert the user
            if (string.IsNullOrEmpty(this.m_viewNameTxtBox.Text.Trim()))
            {
                // An empty name disables OK and puts focus back in the box.
                m_viewNameTxtBox.Focus();
                m_btnOK.Enabled = false;
                return;
            }

            if (m_sheetDefs == null)
            {
                return;
            }

            // While the ORTHOEDITOR system variable is zero or less, nothing is saved and the
            // dialog stays open.
            if ((Int16)Autodesk.AutoCAD.Runtime.SystemObjects.Variables["ORTHOEDITOR"].Value <= 0)
            {
                return;
            }

            CreateOrUpdateViewConfigs();

            Close();
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        #endregion Event Handlers

        #region Private Methods

        private void PopulateViewListBox()
        {
            try
            {
                // Clearing first keeps the rows aligned index for index with
                // m_existingViewConfigs.
                m_viewListBox.Items.Clear();
                if (m_existingViewConfigs.Count == 0)
                {
                    return;
                }

                m_viewListBox.BeginUpdate();

                for (int idx = 0; idx < m_existingViewConfigs.Count; idx++)
                {
                    m_viewListBox.Items.Add(m_existingViewConfigs[idx]);
                    // Records each name's row index; IsNameValid uses it to accept a row renamed
                    // back to its own name.
                    m_viewIndexPair.Add(m_existingViewConfigs[idx], idx);
                }

                m_viewListBox.EndUpdate();
            }
            catch (System.SystemException)
            {
              
            }
        }

        private bool IsNameValid(String newName, bool calledFromDblClickList)
        {
            // Besides checking the name, an in-place rename check also updates
            // m_viewConfigNeedToBeRemoved; the text box passes false and the list passes true.
            bool bRet = false;
            if (String.IsNullOrEmpty(newName))
            {
                return bRet;
            }

            // Names of 250 characters or more fail, so the longest accepted name has 249.
            if (newName.Length >= 250)
            {
                return bRet;
            }

            // Characters not allowed in file names fail, since the name also becomes a .qry file
            // name.
            if (newName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return false;
            }

            // With no loaded views, there is nothing to clash with or to rename.
            if (0 == m_existingViewConfigs.Count)
            {
                return true;
            }
            // If the new name is identical with existing name, return false
            try
            {
                if (UIUtils.ItContains(m_existingViewConfigs, newName))
                {
                    int selectedIndex = this.m_viewListBox.SelectedIndex;
                    // name is identical except check if the selectedIndex is valid
                    // and if the name is due to dblclick to rename
                    if ((-1 != selectedIndex) && calledFromDblClickList)
                    {
                        // Check if the name is same as currently selected list item then valid except when
                        // name is obtained from txtbox
                        int indexValue = -1;
                        // A loaded name is accepted here only on the row it was loaded at; on any
                        // other row it would duplicate a view.
                        m_viewIndexPair.TryGetValue(newName, out indexValue);

                        if (selectedIndex != indexValue)
                        {
                            return bRet;
                        }

                        //Remove the name from m_viewConfigNeedToBeRemoved list if it was scheduled for removal.
                        if (UIUtils.ItContains(m_viewConfigNeedToBeRemoved, newName))
                        {
                            // Renaming a row back to its own name cancels the removal that an
                            // earlier rename scheduled.
                            m_viewConfigNeedToBeRemoved.Remove(newName);
                        }
                    }
                    else
                    {
                        // From the text box, any loaded name is a clash.
                        return bRet;
                    }
                }
                else if (calledFromDblClickList)
                {
                    string curTxt = this.m_viewNameTxtBox.Text.Trim();
                    if(!string.IsNullOrEmpty(curTxt))
                    { 
                        // The name box still holds the row's old name from the double-click, so
                        // that old name is scheduled for removal, at most once.
                        if (UIUtils.ItContains(m_existingViewConfigs, curTxt) && !UIUtils.ItContains(m_viewConfigNeedToBeRemoved, curTxt))
                        {
                            m_viewConfigNeedToBeRemoved.Add(curTxt);
                        }
                    }
                }
            }
            catch (System.SystemException)
            {
                return bRet;
            }
            return true;
        }

        private void SetErrorForTextBox()
        {
            //Change the foreground color here
            this.m_viewNameTxtBox.BackColor = System.Drawing.Color.Red;
            this.m_viewNameTxtBox.ForeColor = System.Drawing.Color.White;
            // Disabled OK is part of the error state, and the next TextChanged re-enables it.
            this.m_btnOK.Enabled = false;
        }

        private void UpdateTextBox()
        {
            try
            {
                // Set the text box with the new name
                string newName = this.m_viewListBox.SelectedItem.ToString().Trim();
                // The selected row is checked as a list rename, so an unchanged row passes and is
                // copied into the name box, while a clashing row only turns the box red.
                if (!IsNameValid(newName, true))
                {
                    SetErrorForTextBox();
                }
                else
                {
                    this.m_viewNameTxtBox.Text = newName;
                }
            }
            catch (System.SystemException)
            {
                
            }
        }

        /// <summary>
        /// Raised for F1 on the form and opens the same topic as InvokeHelp.
        /// </summary>
        private void frmSaveViewDetails_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            InvokeHelp();
        }

        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("SaveViewDialog");

        }
 
        #endregion Private Methods

        #region Private Variables

        /// <summary>
        /// Names as loaded from the sheet, in list-row order; in-place renames change only the list
        /// rows, never this list.
        /// </summary>
        private List<String> m_existingViewConfigs;
        private Autodesk.ProcessPower.Drawings2d.IDwgSheetDefs m_sheetDefs;

        /// <summary>
        /// Static, so every instance of the dialog reads the same scale and view settings for new
        /// views.
        /// </summary>
        private static UISettings settings = new UISettings();
        /// <summary>
        /// Maps each loaded name to its row index.
        /// </summary>
        private Dictionary<string, Int32> m_viewIndexPair;
        /// <summary>
        /// Old names of rows renamed in place, removed from the sheet on OK.
        /// </summary>
        private List<string> m_viewConfigNeedToBeRemoved;
        private bool m_bDirty;

        #endregion Private Variables
    }
}
