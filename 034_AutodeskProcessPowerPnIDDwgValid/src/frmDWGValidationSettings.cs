/*
 * Dialog that lets the user choose which validation rules are enabled and edit an annotation
 * offset distance. On Load it builds a two-level tree of rule groups and their rules, ticked from
 * the manager's EnabledRuleGuids, and strips the checkbox from each group node with a native
 * TVM_SETITEM message. Check handlers keep an "all entities" rule and its siblings consistent.
 * Selecting one specific rule reveals the distance box and grows the form. OK validates the
 * distance, saves expansion and selection history to the user configuration, then rewrites
 * EnabledRuleGuids from the checked nodes. The caller reads AnnotationOffsetDistance afterwards.
 */
using Autodesk.ProcessPower.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Autodesk.ProcessPower.Common;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.HiPPI;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public partial class frmDWGValidationSettings : System.Windows.Forms.Form
    {
        /// <summary>
        /// Win32 SendMessage, used only in Load to send TVM_SETITEM straight to the tree's native
        /// window.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        public const int TV_FIRST = 0x1100;
        /// <summary>
        /// Set-item message for tree views, 0x1100 + 63 = 0x113F, which is the wide-character
        /// variant that takes a TVITEM pointer.
        /// </summary>
        public const int TVM_SETITEM = TV_FIRST + 63;
        /// <summary>
        /// Managed copy of the native TVITEM struct. Field order and types must match the native
        /// layout, because the struct is marshaled byte for byte into unmanaged memory. Load fills
        /// only mask, hItem, state and stateMask.
        /// </summary>
        public struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }
        /// <summary>
        /// TVIF_STATE tells the control that state and stateMask are valid. TVIS_STATEIMAGEMASK
        /// limits the change to bits 12–15, which hold the state-image index, and index 0 means no
        /// checkbox image.
        /// </summary>
        public const int TVIF_STATE = 0x8;
        public const int TVIS_STATEIMAGEMASK = 0xF000;

        /// <summary>
        /// Value exposed through AnnotationOffsetDistance; it changes only when OK accepts a
        /// parsed, non-negative number.
        /// </summary>
        private float m_annotationOffsetDistance;
        /// <summary>
        /// Text form of the constructor value. It fills the text box on Load and is restored into
        /// the box when OK rejects the input.
        /// </summary>
        private string m_annotationOffsetDistanceOriginal;
        private string m_projectName;
        /// <summary>
        /// Used as the "Project." history entry, so stored tree state is reapplied only for the
        /// same project file.
        /// </summary>
        private string m_projectXmlFile;
        /// <summary>
        /// Source of rule groups, rules and the enabled-guid collection; OK modifies that
        /// collection in place.
        /// </summary>
        private AcPpValidationManager m_validationMgr;

        /// <summary>
        /// Only stores the arguments; the tree is built later in Load. HelpRequested is wired here
        /// so that F1 opens the same topic as the Help button.
        /// </summary>
        public frmDWGValidationSettings(string projectName, string projectXmlFile, float annotationOffsetDistance, AcPpValidationManager validationMgr)
        {
            InitializeComponent();

            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmDWGValidationSettings_HelpRequested);

            m_annotationOffsetDistance = annotationOffsetDistance;
            // ToString and the later float.TryParse both use the current culture, so the original
            // value round-trips through the text box.
            m_annotationOffsetDistanceOriginal = annotationOffsetDistance.ToString();
            m_projectName = projectName;
            m_projectXmlFile = projectXmlFile;
            m_validationMgr = validationMgr;
        }

        public float AnnotationOffsetDistance
        {
            get
            {
                return m_annotationOffsetDistance;
            }
        }

        /// <summary>
        /// Scales a design-time pixel width by the monitor's horizontal DPI factor, e.g. 470 × 1.5
        /// = 705; Convert.ToInt32 rounds to the nearest integer.
        /// </summary>
        public int HippiScaleControlWidth(int width)
        {
            double xMonitorScale = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            return Convert.ToInt32(width * xMonitorScale);
        }
        /// <summary>
        /// Height counterpart of the width scaling, e.g. 390 × 1.5 = 585.
        /// </summary>
        public int HippiScaleControlHeight(int height)
        {
            double yMonitorScale = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
            return Convert.ToInt32(height * yMonitorScale);
        }

        private void frmDWGValidationSettings_Load(object sender, EventArgs e)
        {
            lblDescription.Text = "";

            // Appends the project name to the caption, giving "<caption> - <project>".
            if (!String.IsNullOrEmpty(m_projectName))
                this.Text = String.Format("{0} - {1}", this.Text, m_projectName);

            treeView2.Nodes.Clear();
            // Checkboxes are turned on for the whole tree here; group nodes lose theirs one by one
            // further down.
            treeView2.CheckBoxes = true;

            TreeNode firstRuleNode = null;
            TreeNode firstTreeNode = null;
            // A live reference to the manager's collection, read here only to set the initial tick
            // of each rule.
            StringCollection enabledRuleGuids = m_validationMgr.Settings.EnabledRuleGuids;

            // Sort the rule groups according to a custom order.
            string[] primaryGroupOrderDescending = new string[] {
                "PnIDObjects.Guid", "Piping.Group.Guid"
            };

            // Combine the first rule groups with the rest into the new order
            var customOrderedRuleGroups = new AcPpValidationGuidCollection<AcPpValidationRuleGroup>();
            // Puts the two listed groups first, in array order, if they exist. The next loop
            // appends every other group in the manager's order and skips guids already added, so
            // each group appears once.
            foreach (string ruleGroup in primaryGroupOrderDescending)
            {
                if (m_validationMgr.Settings.RuleGroups.ContainsGuid(ruleGroup))
                    customOrderedRuleGroups.Add(m_validationMgr.Settings.RuleGroups[ruleGroup]);
            }
            foreach (var ruleGroup in m_validationMgr.Settings.RuleGroups)
            {
                if (!customOrderedRuleGroups.ContainsGuid(ruleGroup.Guid))
                    customOrderedRuleGroups.Add(ruleGroup);
            }

            foreach (AcPpValidationRuleGroup ruleGroup in customOrderedRuleGroups)
            {
                TreeNode groupNode = new TreeNode(ruleGroup.Name);
                treeView2.Nodes.Add(groupNode);
                // Node names hold guids so that Nodes.Find, OK and the history code can locate
                // nodes by guid. Tag holds the group or rule object for AfterSelect and
                // AfterCheck.
                groupNode.Name = ruleGroup.Guid;
                groupNode.Tag = ruleGroup;

                foreach (string ruleGuid in ruleGroup.RuleGuids)
                {
                    AcPpValidationRule rule = m_validationMgr.Rules[ruleGuid];
                    TreeNode ruleNode = new TreeNode(rule.Name);
                    ruleNode.Checked = enabledRuleGuids.Contains(ruleGuid);
                    ruleNode.Name = ruleGuid;
                    ruleNode.Tag = rule;

                    groupNode.Nodes.Add(ruleNode);

                    // Remembers the "all entities" rule node so that its graying can be applied
                    // once the whole tree exists.
                    if (ruleGuid == Rules.AcadAllEntities.Guid)
                        firstRuleNode = ruleNode;
                }

                // Do folder isolated sort of rules.
                IList<TreeNode> sortedNodes = groupNode.Nodes.Cast<TreeNode>().OrderBy(node => node.Text, StringComparer.Create(CultureInfo.GetCultureInfo(RegUtils.ProductUILanguage), true)).ToList();
                // Rules are sorted by display text within each group only, case-insensitively, in
                // the product UI language. Clearing and re-adding the nodes is what applies the
                // new order, while groups keep the custom order.
                groupNode.Nodes.Clear();
                foreach(TreeNode node in sortedNodes)
                {
                    groupNode.Nodes.Add(node);
                }

                // The default selection is the first rule, after sorting, of the first non-empty
                // group.
                if (firstTreeNode == null && groupNode.Nodes.Count > 0)
                    firstTreeNode = groupNode.Nodes[0];

                TVITEM tvItem = new TVITEM();
                // Reading groupNode.Handle gives the native item handle of a node that is already
                // in the tree. With state 0 under the state-image mask, the group node shows no
                // checkbox.
                tvItem.hItem = groupNode.Handle;
                tvItem.mask = TVIF_STATE;
                tvItem.stateMask = TVIS_STATEIMAGEMASK;
                tvItem.state = 0;

                // SendMessage takes a pointer, so the struct is copied into unmanaged memory
                // before the call.
                IntPtr itmPtr = Marshal.AllocHGlobal(Marshal.SizeOf(tvItem));
                Marshal.StructureToPtr(tvItem, itmPtr, false);

                SendMessage(this.treeView2.Handle, TVM_SETITEM, IntPtr.Zero, itmPtr);
            }

            // Keeps the selected node highlighted even when focus moves to the text box or the
            // buttons.
            treeView2.HideSelection = false;
            treeView2.SelectedNode = firstTreeNode;

            // Runs the check handler directly so that, if "all entities" starts out checked, its
            // siblings are already grayed when the dialog opens.
            if (firstRuleNode != null)
                treeView2_AfterCheck(firstRuleNode, new TreeViewEventArgs(firstRuleNode));

            // Runs after the default selection, so a stored selection and expansion for this
            // project override it.
            HistoryRead(treeView2);

            this.tolDistanceTextBox.Text = m_annotationOffsetDistanceOriginal;

            // The item order matters: MouseDown enables items by index, with 0 as Check All and 1
            // as Clear All.
            mnuContext = new ContextMenuStrip();
            ToolStripMenuItem menuItemCheckAll = new ToolStripMenuItem(LocalResources.IDS_MNU_CHECKALL);
            menuItemCheckAll.Click += new EventHandler(menuItemCheckAll_Click);
            mnuContext.Items.Add(menuItemCheckAll);

            ToolStripMenuItem menuItemClearAll = new ToolStripMenuItem(LocalResources.IDS_MNU_CLEARALL);
            menuItemClearAll.Click += new EventHandler(menuItemClearAll_Click);
            mnuContext.Items.Add(menuItemClearAll);

            treeView2.Focus();
        }

        /// <summary>
        /// Sets the size once the form is shown: the design size of 470 × 390 scaled for the
        /// monitor DPI.
        /// </summary>
        private void frmDWGValidationSettings_Shown(object sender, EventArgs e)
        {
            int size_width = 470;
            int size_height = 390;
            this.Size = new Size(HippiScaleControlWidth(size_width), HippiScaleControlHeight(size_height));
            treeView2.Focus();
        }

        /// <summary>
        /// The OK button already carries DialogResult.OK. Setting None on bad input keeps the
        /// dialog open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // An empty box skips validation and leaves the previous distance in place.
            if (tolDistanceTextBox.Text.Length > 0)
            {
                String error = String.Empty;
                float annotationOffsetDistance;
                // For example, "abc" gives the numeric warning, "-1" gives the negative warning
                // and "2.5" is accepted.
                if (!float.TryParse(this.tolDistanceTextBox.Text, out annotationOffsetDistance))
                {
                    error = LocalResources.IDS_WARNING_INPUT_NUMERIC_VALUE;
                }
                else if (annotationOffsetDistance < 0)
                {
                    error = LocalResources.IDS_WARNING_DISTANCE_CANT_NEGATIVE;
                }
                else
                {
                    m_annotationOffsetDistance = annotationOffsetDistance;
                }
                if (error.Length > 0)
                {
                    MessageBox.Show(error, LocalResources.IDS_WARNING_PROMPT_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.tolDistanceTextBox.Text = m_annotationOffsetDistanceOriginal;
                    this.DialogResult = DialogResult.None;
                    return;
                }
            }

            // History and the enabled rules are saved only after the distance has been accepted.
            HistoryWrite(treeView2);

            StringCollection enabledRuleGuids = m_validationMgr.Settings.EnabledRuleGuids;
            // The manager's own collection is cleared and refilled, so a rule with no node in the
            // tree ends up disabled.
            enabledRuleGuids.Clear();

            foreach (AcPpValidationRule rule in m_validationMgr.Rules)
            {
                // Searches the whole tree by guid name and uses the first match.
                var nodes = treeView2.Nodes.Find(rule.Guid, true);
                if (nodes?.Length > 0)
                {
                    TreeNode ruleNode = nodes[0];
                    if (ruleNode != null && ruleNode.Checked)
                        enabledRuleGuids.Add(rule.Guid);
                }
            }


            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Updates the description text for a group or a rule. The condition box is shown only for
        /// the ValidAnnotations rule. The Visible checks ensure the form is grown or shrunk only
        /// once per change.
        /// </summary>
        private void treeView2_AfterSelect(object sender, TreeViewEventArgs e)
        {
            bool showAnnotation = false;

            AcPpValidationRuleGroup group = e.Node.Tag as AcPpValidationRuleGroup;
            if (group != null)
            {
                lblDescription.Text = group.Description;
            }
            else
            {
                AcPpValidationRule rule = e.Node.Tag as AcPpValidationRule;
                if (rule != null)
                {
                    lblDescription.Text = rule.Description;
                    showAnnotation = (rule.Guid == Rules.ValidAnnotations.Guid);
                }
            }

            if (showAnnotation)
            {
                if (!this.conditionSettingsGroupBox.Visible)
                {
                    displayConditionSettingsBox();
                }
            }
            else
            {
                if (this.conditionSettingsGroupBox.Visible)
                {
                    removeConditionSettingsBox();
                }
            }
            treeView2.Focus();
        }
        /// <summary>
        /// Grows the form by the vertical gap between the condition box and the description box.
        /// The error group and the tree are anchored top and bottom while the form resizes, so they
        /// stretch with it, and are then re-anchored bottom, left and right. The minimum height
        /// rises to a scaled 390 + 72 = 462.
        /// </summary>
        private void displayConditionSettingsBox()
        {
            int size_width = 470;
            int size_height = 390 + 72;
            int displayConditionSettingsBoxHeight = gbDescription.Location.Y - conditionSettingsGroupBox.Location.Y;
            this.gbErrorReporting.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Right)));
            this.treeView2.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Right)));
            this.Size = new Size(this.Size.Width, this.Size.Height + displayConditionSettingsBoxHeight);
            this.gbErrorReporting.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right);
            this.treeView2.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right);
            this.conditionSettingsGroupBox.Visible = true;

            // Execute auto scaling.
            this.MinimumSize = new Size(HippiScaleControlWidth(size_width), HippiScaleControlHeight(size_height));
        }
        /// <summary>
        /// Reverse of the grow step. The minimum size is lowered before the form shrinks, because
        /// Size cannot go below MinimumSize and the old, larger minimum would block the shrink.
        /// </summary>
        private void removeConditionSettingsBox()
        {
            int size_width = 470;
            int size_height = 390;
            int displayConditionSettingsBoxHeight = gbDescription.Location.Y - conditionSettingsGroupBox.Location.Y;

            this.gbErrorReporting.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Right)));
            this.treeView2.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Right)));
            this.conditionSettingsGroupBox.Visible = false;

            // Execute auto scaling.
            this.MinimumSize = new Size(HippiScaleControlWidth(size_width), HippiScaleControlHeight(size_height));

            this.Size = new Size(this.Size.Width, this.Size.Height - displayConditionSettingsBoxHeight);
            this.gbErrorReporting.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right);
            this.treeView2.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right);
        }

        /// <summary>
        /// Ignores group nodes. Checking "all entities" checks and grays every sibling rule.
        /// Unchecking it only copies its own colors back to the siblings and leaves their ticks
        /// unchanged.
        /// </summary>
        private void treeView2_AfterCheck(object sender, TreeViewEventArgs e)
        {
            var rule = e.Node.Tag as AcPpValidationRule;
            if (rule == null)
                return;

            if (rule.Guid == Rules.AcadAllEntities.Guid)
            {
                foreach (TreeNode node in e.Node.Parent.Nodes)
                {
                    if (node != e.Node)
                    {
                        if (e.Node.Checked)
                        {
                            // Setting Checked raises AfterCheck for that sibling; because the node
                            // is now checked, the re-check branch below does nothing.
                            node.Checked = true;
                            node.ForeColor = Color.Gray;
                            node.BackColor = Color.FromArgb(242, 242, 242);
                        }
                        else
                        {
                            node.ForeColor = e.Node.ForeColor;
                            node.BackColor = e.Node.BackColor;
                        }
                    }
                }
                return;
            }

            TreeNode parentNode = e.Node.Parent;
            // Only rules in the base AutoCAD objects group are tied to "all entities"; rules in
            // other groups change freely.
            if (parentNode.Name != RuleGroups.BaseAutoCADObjects.Guid)
                return;

            var foundNodes = parentNode.Nodes.Find(Rules.AcadAllEntities.Guid, true);
            if (foundNodes == null || foundNodes.Length == 0)
                return;

            TreeNode AcadAllEntitiesNode = foundNodes[0];
            if (AcadAllEntitiesNode == null)
                return;

            // For example, with "all entities" checked, unticking a circle rule ticks it again at
            // once. The nested AfterCheck this raises finds the node checked and stops.
            if (AcadAllEntitiesNode.Checked && e.Node.Checked == false)
            {
                e.Node.Checked = true;
                e.Node.ForeColor = Color.Gray;
                e.Node.BackColor = Color.FromArgb(242, 242, 242);
            }
        }

        /// <summary>
        /// Ticks every child of the group that was right-clicked; each change raises AfterCheck.
        /// </summary>
        private void menuItemCheckAll_Click(object sender, EventArgs e)
        {
            if (m_nodeMouseDown != null)
            {
                foreach (TreeNode t in m_nodeMouseDown.Nodes)
                    t.Checked = true;
            }
        }

        private void menuItemClearAll_Click(object sender, EventArgs e)
        {
            if (m_nodeMouseDown != null)
            {
                foreach (TreeNode t in m_nodeMouseDown.Nodes)
                    t.Checked = false;
            }
        }
        private System.Windows.Forms.ContextMenuStrip mnuContext;
        /// <summary>
        /// Node under the most recent right-click; the context-menu handlers act on its children.
        /// </summary>
        private TreeNode m_nodeMouseDown;
        /// <summary>
        /// A right-click selects the node under the cursor. The menu is attached only for top-level
        /// group nodes. Check All is enabled if any child is unchecked and Clear All if any child
        /// is checked, and the loop stops once both are on. An empty group leaves both items
        /// disabled.
        /// </summary>
        private void treeView2_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeNode node = treeView2.GetNodeAt(e.X, e.Y);
                m_nodeMouseDown = node;

                if (node != null)
                    treeView2.SelectedNode = node;

                if (node == null || node.Parent != null)
                {
                    treeView2.ContextMenuStrip = null;
                    return;
                }

                treeView2.ContextMenuStrip = mnuContext;
                mnuContext.Items[0].Enabled = false;
                mnuContext.Items[1].Enabled = false;
                foreach (TreeNode t in node.Nodes)
                {
                    if (!t.Checked)
                        mnuContext.Items[0].Enabled = true;
                    else
                        mnuContext.Items[1].Enabled = true;

                    if (mnuContext.Items[0].Enabled && mnuContext.Items[1].Enabled)
                        return;
                }
            }
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            HelpHookup.InvokeHelpTopic("DrawingValidationSettingsDialog");
        }

        private void frmDWGValidationSettings_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            btnHelp_Click(sender, hlpevent);
            return;
        }

        /// <summary>
        /// KeyPreview is set on the form, so Ctrl+R moves focus to the tree even while another
        /// control has focus.
        /// </summary>
        private void frmDWGValidationSettings_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.R && e.Modifiers == Keys.Control)
                treeView2.Focus();
        }

        /// <summary>
        /// A left double-click toggles a rule's tick; group nodes are ignored.
        /// </summary>
        private void treeView2_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            TreeNode node = treeView2.GetNodeAt(e.X, e.Y);
            if (node == null)
                return;
            if (node.Tag as AcPpValidationRuleGroup != null)
                return;
            node.Checked = !node.Checked;
        }
        # region history

        /// <summary>
        /// History is stored as one semicolon-joined property in a subsection of this dialog's user
        /// configuration section. Each entry is prefixed to say whether it names the project, an
        /// expanded group or the selected node.
        /// </summary>
        private const string s_historyProperty = "ValidatioinSettingsHistory";
        private const string s_historySectionName = "VALSETTINGSHISTORYSTATUS";
        private const string s_prefixExpanded = "Expanded.";
        private const string s_prefixProject = "Project.";
        private const string s_prefixSelected = "Selected.";
        /// <summary>
        /// Splits the stored line on ';' and applies it only when it contains the entry for the
        /// current project file. A top-level node is fully expanded if it has an "Expanded." entry
        /// and collapsed otherwise. The selection is matched at group or rule level, and the last
        /// match wins.
        /// </summary>
        private void HistoryRead(TreeView tv)
        {
            StringCollection HistoryStrings = new StringCollection();
            using (var key = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.OpenDialogSection(this))
            {
                if (key.ContainsSubsection(s_historySectionName))
                {
                    using (var openHistory = key.OpenSubsection(s_historySectionName))
                    {
                        string storedHistory = openHistory.ReadProperty(s_historyProperty, string.Empty) as string;
                        if (storedHistory.Length > 0)
                            HistoryStrings.AddRange(storedHistory.Split(';'));
                    }
                }
            }
            if (HistoryStrings.Count == 0)
            {
                HistoryStrings.Add(s_prefixExpanded + RuleGroups.PnIDObjects.Guid);
            }
            if (!HistoryStrings.Contains(s_prefixProject + this.m_projectXmlFile))
            {
                return;
            }
            foreach (TreeNode node in tv.Nodes)
            {
                string guid = node.Name;
                if (HistoryStrings.Contains(s_prefixExpanded + guid))
                {
                    node.ExpandAll();
                }
                else
                {
                    node.Collapse();
                }
                if (HistoryStrings.Contains(s_prefixSelected + guid))
                {
                    tv.SelectedNode = node;
                }
                foreach (TreeNode child in node.Nodes)
                {
                    if (HistoryStrings.Contains(s_prefixSelected + child.Name))
                    {
                        tv.SelectedNode = child;
                    }
                }
            }
        }
        /// <summary>
        /// Builds a line such as "Project.&lt;xml file&gt;;Expanded.&lt;group
        /// guid&gt;;Selected.&lt;node guid&gt;". Only top-level expansion is recorded. Deleting and
        /// recreating the subsection replaces the old line rather than merging with it.
        /// </summary>
        public void HistoryWrite(TreeView tv)
        {
            // Register History
            StringCollection HistoryStrings = new StringCollection();
            HistoryStrings.Add(s_prefixProject + this.m_projectXmlFile);
            foreach (TreeNode node in tv.Nodes)
            {
                if (node.IsExpanded)
                {
                    HistoryStrings.Add(s_prefixExpanded + node.Name);
                }
            }
            TreeNode selectedTreeNode = tv.SelectedNode;
            if (selectedTreeNode != null)
            {
                HistoryStrings.Add(s_prefixSelected + selectedTreeNode.Name);
            }

            // Save History
            string[] theArray = new string[HistoryStrings.Count];
            HistoryStrings.CopyTo(theArray, 0);
            string theLine = string.Empty;
            if (theArray != null)
            {
                theLine = string.Join(";", theArray);
            }
            using (var key = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.OpenDialogSection(this))
            {
                if (key.ContainsSubsection(s_historySectionName))
                {
                    key.DeleteSubsection(s_historySectionName);
                }
                using (var saveHistory = key.CreateSubsection(s_historySectionName))
                {
                    saveHistory.WriteProperty(s_historyProperty, theLine);
                }
            }
        }
        # endregion
    }
}
