/*
 * Shows a modal picker where the user chooses an engineering class from a tree and one of its
 * properties from a list, and returns that choice as a PnPObjectProperty plus display names. The
 * constructor builds the controls, loads the Piping project part, then fills the tree with only
 * the pipe-run-component and fastener branches. Selecting a tree node fills the list from the
 * columns of the node's PnPTable, optionally limited to spec properties. Each list selection
 * enables OK only when a result can be built, and OK stores that result and closes the dialog with
 * DialogResult.OK.
 */
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class Select3dObjectDefinitionPropertyDlg : Form
    {
        private PnPDatabase m_db = null;
        private DataLinksManager m_dataLinksMgr = null;
        private ProjectManager.Project m_Project = null;
        private PnPTable m_table = null;
        /// <summary>
        /// When true, the property list keeps only columns named by the current spec's part and
        /// port properties.
        /// </summary>
        private bool m_bShowSpecPropOnly = false;
        /// <summary>
        /// Read by callers after DialogResult.OK; it stays null if the dialog is cancelled.
        /// </summary>
        private ProjectManager.Acquisition.PnPObjectProperty m_pnpProperty = null;
        /// <summary>
        /// These two are written whenever GetSourceProperty succeeds, including while the OK button
        /// state is refreshed, so they can hold a selection even after Cancel.
        /// </summary>
        private string m_sClassDisplayName = string.Empty;
        private string m_sPropertyDisplayName = string.Empty;

        private IContainer components = null;
        private ListBox m_objectPropertyListBox;
        private TreeView m_objectDefinitionTreeView;
        private Label m_objectPropertyLabel;
        private Label m_objectCategoryLabel;
        private Button m_button_ok;
        private Button m_button_cancel;
        private Button m_button_help;
        private SplitContainer splitContainer1;

        public ProjectManager.Acquisition.PnPObjectProperty ObjectDefinitionProperty
        {
            get { return m_pnpProperty; }
        }

        public string ClassDisplayName
        {
            get { return m_sClassDisplayName; }
        }

        public string PropertyDisplayName
        {
            get { return m_sPropertyDisplayName; }
        }

        /// <summary>
        /// Order matters: the controls must exist before the tree is filled, and m_Project must be
        /// loaded before any AfterSelect runs, since that handler uses it to localize column names.
        /// </summary>
        public Select3dObjectDefinitionPropertyDlg(bool bShowSpecPropOnly)
        {
            m_bShowSpecPropOnly = bShowSpecPropOnly;

            InitializeComponent();
            InitializeProjectData();
            PopulateTreeView();
        }

        private void InitializeProjectData()
        {
            // If no Piping project part is returned, m_Project, m_dataLinksMgr and m_db stay null,
            // and property names fall back to the column display attribute.
            m_Project = PlantInstance.PlantApplication.ProjectPart("Piping");
            if (m_Project == null)
                return;

            if (m_Project.DataLinksManager != null)
            {
                m_dataLinksMgr = m_Project.DataLinksManager;
                m_db = m_dataLinksMgr.GetPnPDatabase();
            }
        }

        /// <summary>
        /// With nothing usable selected this returns without setting DialogResult, so the dialog
        /// stays open.
        /// </summary>
        private void m_button_ok_Click(object sender, EventArgs e)
        {
            ProjectManager.Acquisition.PnPObjectProperty property = GetSourceProperty();
            if (property == null)
                return;

            m_pnpProperty = property;
            // Assigning DialogResult on a modal form closes it.
            this.DialogResult = DialogResult.OK;
        }

        private void PopulateTreeView()
        {
            TreeNode root = null;

            try
            {
                m_objectDefinitionTreeView.BeginUpdate();

                BaseUserControl.PopulateTreeViewForClass(ref m_objectDefinitionTreeView, ref root);

                //Remove AllComponents and spare subtree
                int i = 0;
                // Trace with roots [AllComponents, EngineeringItems, Spare]: index 0 does not
                // match and is removed; the new index 0 matches, so i becomes 1; Spare at index 1
                // is then removed and the loop stops with one root. Roots before EngineeringItems
                // go first, then those after it. If no root matches, roots are removed from the
                // front until only the last one remains.
                while (m_objectDefinitionTreeView.Nodes.Count > 1)
                {
                    if ( (i == 1) || (string.Compare(m_objectDefinitionTreeView.Nodes[i].Name,StandardItemClasses.EngineeringItems, StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        m_objectDefinitionTreeView.Nodes.Remove(m_objectDefinitionTreeView.Nodes[i]);
                    }
                    else
                        i = 1;

                }

                // Find with true searches every level, so these arrays hold matching nodes
                // anywhere under the remaining root; after Clear they become the new top-level
                // nodes and the EngineeringItems root itself is dropped.
                TreeNode[] PipeRunComponentNodes = m_objectDefinitionTreeView.Nodes.Find(StandardItemClasses.PipeRunComponent, true);
                TreeNode[] FittingNodes = m_objectDefinitionTreeView.Nodes.Find("Fasteners", true);

                m_objectDefinitionTreeView.Nodes.Clear();
                m_objectDefinitionTreeView.Nodes.AddRange(PipeRunComponentNodes);
                m_objectDefinitionTreeView.Nodes.AddRange(FittingNodes);
                m_objectDefinitionTreeView.EndUpdate();
            }
            catch (Exception ex) { Autodesk.ProcessPower.ProjectManager.Error.ReportException(ex); }
        }

        /// <summary>
        /// Returns null unless a tree node with a non-empty Name and a list item are both selected.
        /// The node's Name gives the class and the item's internal name gives the column. Both
        /// display names are recorded as a side effect.
        /// </summary>
        private ProjectManager.Acquisition.PnPObjectProperty GetSourceProperty()
        {
            if (m_objectDefinitionTreeView.SelectedNode == null)
                return null;

            string sSource = m_objectDefinitionTreeView.SelectedNode.Name;
            if (string.IsNullOrEmpty(sSource))
                return null;

            listboxItem item = (listboxItem)m_objectPropertyListBox.SelectedItem;
            if (item == null)
                return null;

            m_sClassDisplayName = m_objectDefinitionTreeView.SelectedNode.Text;
            m_sPropertyDisplayName = item.m_displayName;

            return new ProjectManager.Acquisition.PnPObjectProperty(sSource, item.m_internalName);
        }

        private void m_objectDefinitionTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Clearing first means a node whose Tag is not a PnPTable leaves the list empty.
            m_objectPropertyListBox.Items.Clear();

            if (m_objectDefinitionTreeView.SelectedNode == null)
                return;

            m_table = m_objectDefinitionTreeView.SelectedNode.Tag as PnPTable;
            if (m_table == null)
                return;

            int iCount = m_table.AllColumns.Count;

            PnPColumn column = null;
            string sColumnName = string.Empty;
            string sColumnDisplayName = string.Empty;
            string sType = string.Empty;

            StringCollection specProperties = null;
            if (m_bShowSpecPropOnly)
            {
                string sCurrentSpec = PnP3dUtils.GetCurrentSpec();

                StringCollection partProperties = PnP3dUtils.GetSpecPropertiesForPart(sCurrentSpec, m_table.Name);
                StringCollection portProperties = PnP3dUtils.GetSpecPropertiesForPort(sCurrentSpec, m_table.Name);

                // Part properties form the base, and port properties are merged in below, skipping
                // the four port-only names and any duplicates. If the part lookup returns null,
                // nothing is merged and the filter below drops every column.
                specProperties = partProperties;

                if (specProperties != null)
                {
                    // Do not add props "PortName", "PortUnit", "EndType", "NominalUnit" to spec Properties.These are coming from ports of part/fittings.
                    if (portProperties != null)
                    {
                        foreach (string sPortPropName in portProperties)
                        {
                            if ( (string.Compare(sPortPropName, "PortName", StringComparison.OrdinalIgnoreCase) == 0) ||
                                 (string.Compare(sPortPropName, "PortUnit", StringComparison.OrdinalIgnoreCase) == 0) ||
                                 (string.Compare(sPortPropName, "EndType", StringComparison.OrdinalIgnoreCase) == 0) ||
                                 (string.Compare(sPortPropName, "NominalUnit", StringComparison.OrdinalIgnoreCase) == 0) )
                            {
                                // Skip this Port property
                                continue;
                            }

                            if (!specProperties.Contains(sPortPropName))
                                specProperties.Add(sPortPropName);
                        }
                    }

                    // Add Spec to spec Properties
                    if (!specProperties.Contains("Spec"))
                        specProperties.Add("Spec");
                }
            }

            // A column is skipped if it is null, unnamed, a system column, of type PnPFlagType, or
            // marked isHidden "true". In spec-only mode it is also skipped if specProperties does
            // not contain it.
            for (int i = 0; i < iCount; i++)
            {
                column = m_table.AllColumns[i];
                if (column == null)
                    continue;

                sColumnName = column.Name;
                if (string.IsNullOrEmpty(sColumnName))
                    continue;
                if (column.IsSystem)
                    continue;

                sType = m_table.GetColumnAttribute(sColumnName, "type");

                if (!string.IsNullOrEmpty(sType) && string.Compare(sType, "PnPFlagType", StringComparison.OrdinalIgnoreCase) == 0)
                    continue;

                if (string.Compare(m_table.GetColumnAttribute(sColumnName, "isHidden"), "true", StringComparison.OrdinalIgnoreCase) == 0)
                    continue;

                // Filter specification properties.
                if (m_bShowSpecPropOnly && ( (specProperties == null) || (specProperties.Contains(sColumnName) == false) )   )
                {
                    continue;
                }

                string sLocalizedName = string.Empty;

                // Display text is chosen in order: the localized string for this table and column,
                // then the column's display-name attribute, then the internal name itself.
                if (m_Project != null && m_Project.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.PnPDataObjects, m_table.Name, sColumnName, ref sLocalizedName) == true)
                {
                    sColumnDisplayName = sLocalizedName;
                }
                else
                {
                    sColumnDisplayName = m_table.GetColumnAttribute(sColumnName, PnPDatabase.DisplayNameAttribute);
                }

                listboxItem newItem;

                if (!string.IsNullOrEmpty(sColumnDisplayName))
                    newItem = new listboxItem(sColumnDisplayName, sColumnName);
                else
                    newItem = new listboxItem(sColumnName, sColumnName);

                m_objectPropertyListBox.Items.Add(newItem);
            }

            //set default for the list box
            if (m_objectPropertyListBox.Items.Count > 0)
            {
                // Sorting happens before selecting index 0, so the alphabetically first property
                // is selected; that selection raises SelectedIndexChanged and refreshes the OK
                // button.
                m_objectPropertyListBox.Sorted = true;
                m_objectPropertyListBox.SetSelected(0, true);
            }
        }

        private void m_objectPropertyListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ResetOKButton();
        }

        /// <summary>
        /// OK is enabled exactly when GetSourceProperty can build a result.
        /// </summary>
        private void ResetOKButton()
        {
            if (null == GetSourceProperty())
            {
                m_button_ok.Enabled = false;
            }
            else
            {
                m_button_ok.Enabled = true;
            }
        }
        private void m_button_help_Click(object sender, EventArgs e)
        {
            Autodesk.ProcessPower.ProjectManagerUI.HelpHookup.InvokeHelp("ProjectSetupDialogPlant3DDWGSettingsSelClassProp");
        }

        /// <summary>
        /// F1 opens the same help topic as the Help button; any exception from the help call is
        /// caught and ignored so it does not leave the event.
        /// </summary>
        private void Select3dObjectDefinitionPropertyDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            try
            {
                m_button_help_Click(sender, new EventArgs());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Disposes the designer-owned components before the base form releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, sizes and positions come from the form's resources. Only Cancel has a fixed
        /// DialogResult; OK closes the form through its click handler.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Select3dObjectDefinitionPropertyDlg));
            this.m_objectPropertyListBox = new ListBox();
            this.m_objectDefinitionTreeView = new TreeView();
            this.m_objectPropertyLabel = new Label();
            this.m_objectCategoryLabel = new Label();
            this.m_button_ok = new Button();
            this.m_button_cancel = new Button();
            this.m_button_help = new Button();
            this.splitContainer1 = new SplitContainer();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_objectPropertyListBox
            // 
            resources.ApplyResources(this.m_objectPropertyListBox, "m_objectPropertyListBox");
            this.m_objectPropertyListBox.FormattingEnabled = true;
            this.m_objectPropertyListBox.Name = "m_objectPropertyListBox";
            this.m_objectPropertyListBox.SelectedIndexChanged += new EventHandler(this.m_objectPropertyListBox_SelectedIndexChanged);
            // 
            // m_objectDefinitionTreeView
            // 
            resources.ApplyResources(this.m_objectDefinitionTreeView, "m_objectDefinitionTreeView");
            this.m_objectDefinitionTreeView.HideSelection = false;
            this.m_objectDefinitionTreeView.Name = "m_objectDefinitionTreeView";
            this.m_objectDefinitionTreeView.AfterSelect += new TreeViewEventHandler(this.m_objectDefinitionTreeView_AfterSelect);
            // 
            // m_objectPropertyLabel
            // 
            resources.ApplyResources(this.m_objectPropertyLabel, "m_objectPropertyLabel");
            this.m_objectPropertyLabel.Name = "m_objectPropertyLabel";
            // 
            // m_objectCategoryLabel
            // 
            resources.ApplyResources(this.m_objectCategoryLabel, "m_objectCategoryLabel");
            this.m_objectCategoryLabel.Name = "m_objectCategoryLabel";
            // 
            // m_button_ok
            // 
            resources.ApplyResources(this.m_button_ok, "m_button_ok");
            this.m_button_ok.Name = "m_button_ok";
            this.m_button_ok.UseVisualStyleBackColor = true;
            this.m_button_ok.Click += new EventHandler(this.m_button_ok_Click);
            // 
            // m_button_cancel
            // 
            resources.ApplyResources(this.m_button_cancel, "m_button_cancel");
            this.m_button_cancel.DialogResult = DialogResult.Cancel;
            this.m_button_cancel.Name = "m_button_cancel";
            this.m_button_cancel.UseVisualStyleBackColor = true;
            // 
            // m_button_help
            // 
            resources.ApplyResources(this.m_button_help, "m_button_help");
            this.m_button_help.Name = "m_button_help";
            this.m_button_help.UseVisualStyleBackColor = true;
            this.m_button_help.Click += new EventHandler(this.m_button_help_Click);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.m_objectDefinitionTreeView);
            this.splitContainer1.Panel1.Controls.Add(this.m_objectCategoryLabel);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.m_objectPropertyListBox);
            this.splitContainer1.Panel2.Controls.Add(this.m_objectPropertyLabel);
            // 
            // Select3dObjectDefinitionPropertyDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.m_button_cancel;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.m_button_help);
            this.Controls.Add(this.m_button_cancel);
            this.Controls.Add(this.m_button_ok);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Select3dObjectDefinitionPropertyDlg";
            this.ShowInTaskbar = false;
            this.HelpRequested += new HelpEventHandler(this.Select3dObjectDefinitionPropertyDlg_HelpRequested);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
