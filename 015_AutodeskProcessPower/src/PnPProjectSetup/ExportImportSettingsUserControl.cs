/*
 * Lists a project's import/export settings by name and lets the user add, change or delete them,
 * writing each change to the project's ImportExportMaps collection. Initialize must run first: it
 * stores the project and lock provider, fills the list and sets the button states. Each edit
 * handler asks EditProjectSettingsDlg for the project write lock before changing anything, and
 * afterwards re-reads ImportExportMaps into m_settings. The list box holds only names, so the
 * handlers look each setting up by name in m_settings, and the mouse handlers show the selected
 * setting's description as a tooltip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using RegUtils = Autodesk.ProcessPower.Common.RegUtils;

using System.Globalization;

using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.PnPDataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class ExportImportSettingsUserControl : UserControl
    {
        /// <summary>
        /// Project whose ImportExportMaps are shown and edited; while it is null, list filling and
        /// deletion do nothing.
        /// </summary>
        private Autodesk.ProcessPower.ProjectManager.Project m_docProject = null;
        /// <summary>
        /// Cached reference to the project's ImportExportMaps, used for name lookups and reassigned
        /// after every add, change or delete.
        /// </summary>
        private Autodesk.ProcessPower.ProjectManager.PnPImportExportMapCollection m_settings = null;
        /// <summary>
        /// Passed to EditProjectSettingsDlg.AcquireProjectLock before each edit.
        /// </summary>
        private ProjectWriteLockProvider m_lockProvider = null;
        public ExportImportSettingsUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before the buttons are used, since the handlers rely on the project, the lock
        /// provider and m_settings, which are set here or in PopulateSettingListBox.
        /// </summary>
        public void Initialize(Autodesk.ProcessPower.ProjectManager.Project docProject, ProjectWriteLockProvider provider)
            {
            m_docProject = docProject;
            m_lockProvider = provider;

            PopulateSettingListBox();

            UpdateButtons();
        }

        /// <summary>
        /// Rebuilds the list from the project. Items and tooltips are cleared first, so with no
        /// project or no settings the list ends up empty.
        /// </summary>
        private void PopulateSettingListBox()
        {
            m_listBox.Items.Clear();
            m_toolTip.RemoveAll();
            // Don't populate if there is no Project.
            if (m_docProject == null)
                return;

            m_settings = m_docProject.ImportExportMaps;

            // If there is no settings in the PAW file.
            if (m_settings.Count <= 0)
                return;

            m_listBox.BeginUpdate();

            // Get the sorted list
            StringComparer sc = StringComparer.Create(CultureInfo.GetCultureInfo(RegUtils.ProductUILanguage), true);
            List<string> sortedNames = new List<string>();
            for (int i = 0; i < m_settings.Count; i++)
            {
                PnPMap currentSetting = m_settings[i];
                if (currentSetting != null)
                    sortedNames.Add(currentSetting.Name);
            }

            sortedNames.Sort(sc);

            foreach (string str in sortedNames)
                m_listBox.Items.Add(str);

            // Selecting the first name raises SelectedIndexChanged, which enables Modify and
            // Delete through UpdateButtons.
            if (m_listBox.Items.Count != 0)
                m_listBox.SelectedIndex = 0;
            m_listBox.EndUpdate();
            
        }

        /// <summary>
        /// Adds a setting built in the new-setting dialog. The write lock is taken before the
        /// dialog opens, and if it is refused no dialog is shown.
        /// </summary>
        private void m_btnNew_Click(object sender, EventArgs e)
        {
            #region Acquire write lock
            // Acquire write lock
            if (!EditProjectSettingsDlg.AcquireProjectLock(m_lockProvider))
            {
                return;
            }
            #endregion

            try
            {
                PnPNewExportImportSettingDlg dlgNewSetting =
               new PnPNewExportImportSettingDlg(m_docProject);

                if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this, dlgNewSetting) == DialogResult.OK)
                {
                    PnPMap currentSetting = dlgNewSetting.Setting;
                    if (currentSetting != null)
                    {
                        //Bug 70603:PnP1G19.1: Need duplicate warning message when creating a new export import setting
                        string newSettingName = currentSetting.Name.Trim();

                        string tempSettingName = string.Empty;
                        for (int cnt = 0; cnt < m_listBox.Items.Count; cnt++)
                        {
                            tempSettingName = m_listBox.Items[cnt].ToString().Trim();
                            if (!string.IsNullOrEmpty(tempSettingName) && string.Compare(newSettingName, tempSettingName, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                TaskDialogs.ShowImportExportWarningMessages(this, TaskDialogs.ImportExportSettingsTaskDialogIndex.eDUPSETTINGWARNINGMSG);
                                return;
                            }
                        }

                        // The setting object is added as the dialog returned it, while the list
                        // shows the trimmed name, appended at the end rather than placed in sorted
                        // order.
                        m_docProject.ImportExportMaps.Add(currentSetting);

                        m_listBox.Items.Add(newSettingName);
                        m_listBox.SelectedIndex = m_listBox.Items.IndexOf(newSettingName);
                        m_listBox.Update();
                        this.Update();

                        m_settings = m_docProject.ImportExportMaps;
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        
        /// <summary>
        /// Modify and Delete can be used only while a list item is selected.
        /// </summary>
        private void UpdateButtons()
        {
            if (m_listBox.SelectedIndex == -1)
            {
                m_btnModify.Enabled = m_btnDelete.Enabled = false;
            }
            else
            {
                m_btnModify.Enabled = m_btnDelete.Enabled = true;
            }
        }

        private void m_listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Deletes the selected setting after the user confirms. The lock is requested only after a
        /// Yes answer, so a No answer leaves the project untouched.
        /// </summary>
        private void m_btnDelete_Click(object sender, EventArgs e)
        {
            // Don't handle anything if there is no Project.
            if (m_docProject == null)
                return;

            // Exceptions from the lookups, dialogs or collection calls are caught and dropped
            // without a message.
            try
            {
                string userSelectedSetting = m_listBox.SelectedItem.ToString();

                if (string.IsNullOrEmpty(userSelectedSetting)) return;

                PnPMap currentSetting = null;

                if (m_settings.Contains(userSelectedSetting))
                {
                    currentSetting = m_settings[userSelectedSetting];
                    if (currentSetting == null)
                        return;
                }

                TaskDialogs.YesOrNoChoice deleteChoice = TaskDialogs.ShowImportExportDeleteWarningMsg(this, userSelectedSetting, currentSetting.Description);

                if (deleteChoice == TaskDialogs.YesOrNoChoice.No)
                {
                    return;
                }

                if (deleteChoice == TaskDialogs.YesOrNoChoice.Yes)
                {
                    #region Acquire write lock
                    // Acquire write lock
                    if (!EditProjectSettingsDlg.AcquireProjectLock(m_lockProvider))
                    {
                        return;
                    }
                    #endregion

                    m_docProject.ImportExportMaps.Remove(userSelectedSetting);
                    // The index is read before removal so that the selection can stay at the same
                    // position.
                    int selectedIdx = m_listBox.SelectedIndex;
                    m_listBox.Items.Remove(userSelectedSetting);

                    m_settings = m_docProject.ImportExportMaps;

                    int itemCount = m_listBox.Items.Count;
                    // Example: with A, B, C, deleting B at index 1 leaves A, C and selects C at
                    // index 1. Deleting C at index 2 leaves two items; 2 is not below 2, so A at
                    // index 0 is selected. When the last item goes, nothing is selected and
                    // UpdateButtons disables both buttons.
                    if (itemCount > 0)
                    {
                        if (selectedIdx < itemCount)
                        {
                            m_listBox.SelectedIndex = selectedIdx;
                        }
                        else
                        {
                            m_listBox.SelectedIndex = 0;
                        }
                    }

                    UpdateButtons();
                    m_listBox.Update();
                    this.Update();
                }
            }
            catch (SystemException)
            {
            }
            finally
            {
                // Resetting DialogResult to None keeps a click on this button from closing a form
                // that hosts the control.
                m_btnDelete.DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Replaces the selected setting with the one edited in the dialog. The lock is requested
        /// after the setting is found and before the dialog opens.
        /// </summary>
        private void m_btnModify_Click(object sender, EventArgs e)
        {
            try
            {
                string userSelectedSetting = m_listBox.SelectedItem.ToString();
                int selectedIdx = m_listBox.SelectedIndex;
                if (string.IsNullOrEmpty(userSelectedSetting)) return;

                if (m_settings.Contains(userSelectedSetting))
                {
                    PnPMap currentSetting = m_settings[userSelectedSetting];
                    if (currentSetting == null)
                        return;

                    #region Acquire write lock
                    // Acquire write lock
                    if (!EditProjectSettingsDlg.AcquireProjectLock(m_lockProvider))
                    {
                        return;
                    }
                    #endregion

                    PnPNewExportImportSettingDlg dlgNewSetting =
                   new PnPNewExportImportSettingDlg(m_docProject, currentSetting);

                    if(Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, dlgNewSetting, false) == DialogResult.OK)
                    {
                        PnPMap newSetting = dlgNewSetting.Setting;
                        if (newSetting != null)
                        {
                            string newSettingName = newSetting.Name;

                            // The old entry is removed under its previous name before the edited
                            // setting is added, so a rename leaves no entry under the old name.
                            string oldSettingName = currentSetting.Name;
                            if (m_settings.Contains(oldSettingName))
                            {
                                m_docProject.ImportExportMaps.Remove(oldSettingName);
                            }
                            m_docProject.ImportExportMaps.Add(newSetting);

                            m_settings = m_docProject.ImportExportMaps;

                            if (m_listBox.Items.Contains(oldSettingName))
                            {
                                m_listBox.Items.Remove(oldSettingName);
                            }


                            // Inserting at the old index keeps the position. With A, B, C and B
                            // selected at index 1, renaming B to Z gives A, Z, C with Z selected.
                            m_listBox.Items.Insert(selectedIdx, newSettingName);

                            m_listBox.SelectedIndex = selectedIdx;
                            m_listBox.Update();
                            this.Update();
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                m_btnModify.DialogResult = System.Windows.Forms.DialogResult.None;
            }
        }

        /// <summary>
        /// Sets the list tooltip to the selected setting's description only when the mouse is
        /// pressed over the item that is currently selected. Otherwise, or when nothing is
        /// selected, all tooltips are cleared. Nothing is set when the setting is not found or its
        /// description is empty.
        /// </summary>
        private void m_listBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (m_listBox.SelectedIndex < 0)
            {
                m_toolTip.RemoveAll();
                return;
            }

            int index = m_listBox.IndexFromPoint(e.X, e.Y);
            if (index != m_listBox.SelectedIndex)
            {
                m_toolTip.RemoveAll();
                return;
            }

            string userSelectedSetting = m_listBox.Items[index].ToString();

            if (string.IsNullOrEmpty(userSelectedSetting)) return;

            PnPMap currentSetting = null;

            if (m_settings.Contains(userSelectedSetting))
            {
                currentSetting = m_settings[userSelectedSetting];
            }

            if (currentSetting == null)
                return;

            string description = currentSetting.Description;
            if (string.IsNullOrEmpty(description))
                return;

            m_toolTip.SetToolTip(m_listBox, description);
        }

        /// <summary>
        /// Clears the tooltip when the mouse leaves the list, so a description does not linger.
        /// </summary>
        private void m_listBox_MouseLeave(object sender, EventArgs e)
        {
            m_toolTip.RemoveAll();
        }

    }
}
