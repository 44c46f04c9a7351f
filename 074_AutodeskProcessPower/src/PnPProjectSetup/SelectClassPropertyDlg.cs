/*
 * Lets the user pick one class of a project part's database and one of its properties, and hands
 * both back through getters. The constructors build the class tree before the form shows. OnLoad
 * then adds the optional target object entry at the top and selects the starting node, whose
 * AfterSelect fills the property list, so the preset property can be preselected. The check box
 * and each tree selection refill the list through FillProperties; OK copies the chosen class and
 * property into the fields the getters return, or keeps the dialog open while either is missing.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Picks a class (a table of the project part's database: "PnId" for 2D, "Piping" for 3D) and one of its
    /// properties (columns, system columns left out). Without a class list every class is shown as a tree under its
    /// base class; with one, only the listed classes, each with its derived classes when asked. The check box limits
    /// the properties to the class's own columns; unchecked, the inherited ones are listed too.
    /// </summary>
    public class SelectClassPropertyDlg : Form
    {
        private readonly TreeView m_treeClasses = new TreeView();
        private readonly ListBox m_listProperties = new ListBox();
        private readonly CheckBox m_checkOwnProperties = new CheckBox();
        private readonly Button m_btnOK = new Button();
        private readonly Button m_btnCancel = new Button();
        private readonly Panel m_panelWpf = new Panel();
        /// <summary>
        /// Null when the part or its database is missing; the tree then stays empty and OK cannot
        /// succeed.
        /// </summary>
        private readonly PnPDatabase m_db;
        /// <summary>
        /// Preset through the setters and read back after OK; never null.
        /// </summary>
        private string m_selectedClass = string.Empty;
        private string m_selectedProperty = string.Empty;
        /// <summary>
        /// Created in OnLoad only when TargetClassName names a table of the database.
        /// </summary>
        private TreeNode m_targetNode;

        /// <summary>The class the "target object" entry stands for (tag fields); no entry when empty.</summary>
        public string TargetClassName { get; set; } = string.Empty;

        /// <summary>In: start on the target object entry. Out: the target object entry was chosen.</summary>
        public bool isTargetClass;

        /// <summary>
        /// No class list means every root class with its whole derived tree.
        /// </summary>
        public SelectClassPropertyDlg(bool b2d)
            : this((StringCollection)null, b2d, false)
        {
        }

        /// <summary>
        /// A single class, with its derived classes only when includeDerived is set.
        /// </summary>
        public SelectClassPropertyDlg(string className, bool b2d, bool includeDerived)
            : this(new StringCollection { className }, b2d, includeDerived)
        {
        }

        public SelectClassPropertyDlg(StringCollection classes, bool b2d)
            : this(classes, b2d, false)
        {
        }

        public SelectClassPropertyDlg(StringCollection classes, bool b2d, bool includeDerived)
        {
            // Controls are built first so an early return below still leaves a complete, empty
            // dialog.
            InitializeComponent();
            Project part = PlantApplication.ProjectPart(b2d ? "PnId" : "Piping");
            m_db = part?.DataLinksManager?.GetPnPDatabase();
            if (m_db == null)
                return;
            if (classes == null)
            {
                // Roots are the tables without a base table; MakeNode hangs every derived class
                // under them.
                foreach (PnPTable table in m_db.Tables)
                    if (table.BaseTable == null)
                        m_treeClasses.Nodes.Add(MakeNode(table, true));
            }
            else
            {
                // Names the database does not know are skipped.
                foreach (string name in classes)
                {
                    PnPTable table = m_db.Tables[name];
                    if (table != null)
                        m_treeClasses.Nodes.Add(MakeNode(table, includeDerived));
                }
            }
        }

        public void DisableCheckBox(bool disable)
        {
            m_checkOwnProperties.Enabled = !disable;
            // Disabling also clears the check, so the list then holds inherited properties too;
            // CheckedChanged refills it.
            if (disable)
                m_checkOwnProperties.Checked = false;
        }

        public void HideCheckBox(bool hide)
        {
            m_checkOwnProperties.Visible = !hide;
            // Hiding clears the check the same way, so inherited properties show.
            if (hide)
                m_checkOwnProperties.Checked = false;
        }

        /// <summary>Shows a WPF control (e.g. the sort direction) under the lists.</summary>
        public void SetWpfControl(System.Windows.UIElement control)
        {
            m_panelWpf.Controls.Clear();
            m_panelWpf.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = control });
            m_panelWpf.Visible = true;
        }

        /// <summary>
        /// Null becomes empty here and in setSelectedProperty, so the getters never return null.
        /// </summary>
        public void setSelectedClass(string className) => m_selectedClass = className ?? string.Empty;

        public void setSelectedProperty(string propertyName) => m_selectedProperty = propertyName ?? string.Empty;

        public string getSelectedClass() => m_selectedClass;

        public string getSelectedProperty() => m_selectedProperty;

        /// <summary>The property's DisplayName column attribute, else its name.</summary>
        public string getSelectedPropertyDisplayName()
        {
            // Reads the class from the tree's current node, not from m_selectedClass; for the
            // target object entry that is TargetClassName's table.
            PnPTable table = SelectedTable();
            string displayName = table == null || string.IsNullOrEmpty(m_selectedProperty) ? null :
                table.GetColumnAttribute(m_selectedProperty, PnPDatabase.DisplayNameAttribute);
            return string.IsNullOrEmpty(displayName) ? m_selectedProperty : displayName;
        }

        /// <summary>
        /// The display name of a property ("Property" or "Class.Property") an iso breaks on: its DisplayName attribute
        /// in the first class of the part's database that holds it, else its name; empty when no class holds it.
        /// </summary>
        public static string FetchBreakAttributeDisplayName(string attribute, bool b2d)
        {
            PnPDatabase db = PlantApplication.ProjectPart(b2d ? "PnId" : "Piping")?.DataLinksManager?.GetPnPDatabase();
            if (db == null || string.IsNullOrEmpty(attribute))
                return string.Empty;
            // The class part ends at the last dot: "A.B" gives class "A" and property "B", while
            // "B" (dot -1) or ".B" (dot 0) gives no class.
            int dot = attribute.LastIndexOf('.');
            string className = dot > 0 ? attribute.Substring(0, dot) : null;
            string property = attribute.Substring(dot + 1);
            // The first table in database order whose columns, inherited ones included, hold the
            // property decides; a given class name is compared ignoring case.
            foreach (PnPTable table in db.Tables)
            {
                if ((className != null && !string.Equals(table.Name, className, StringComparison.OrdinalIgnoreCase)) || !table.AllColumns.Contains(property))
                    continue;
                string displayName = table.GetColumnAttribute(property, PnPDatabase.DisplayNameAttribute);
                return string.IsNullOrEmpty(displayName) ? property : displayName;
            }
            return string.Empty;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The entry is added only for a class the database holds, and inserted at index 0 so
            // it leads the tree.
            if (!string.IsNullOrEmpty(TargetClassName) && m_db?.Tables[TargetClassName] != null)
            {
                // Its Tag is the class name, so SelectedTable and OnOK treat it as that class.
                m_targetNode = new TreeNode("Target Object") { Tag = TargetClassName };
                m_treeClasses.Nodes.Insert(0, m_targetNode);
            }
            string property = m_selectedProperty;
            // With isTargetClass set but no target entry, start is null and the first node is used
            // instead.
            TreeNode start = isTargetClass ? m_targetNode : FindNode(m_treeClasses.Nodes, m_selectedClass);
            // Setting SelectedNode raises AfterSelect, which fills the property list before the
            // check below; with an empty tree nothing is selected.
            m_treeClasses.SelectedNode = start ?? (m_treeClasses.Nodes.Count > 0 ? m_treeClasses.Nodes[0] : null);
            // The preset property is selected only when the chosen class lists it.
            if (!string.IsNullOrEmpty(property) && m_listProperties.Items.Contains(property))
                m_listProperties.SelectedItem = property;
        }

        private TreeNode MakeNode(PnPTable table, bool withDerived)
        {
            TreeNode node = new TreeNode(table.Name) { Tag = table.Name };
            if (withDerived)
            {
                foreach (string derived in table.DerivedTables)
                {
                    PnPTable child = m_db.Tables[derived];
                    // Only tables whose BaseTable is this one become children, so each class
                    // appears under its direct base.
                    if (child != null && child.BaseTable == table)
                        node.Nodes.Add(MakeNode(child, true));
                }
            }
            return node;
        }

        /// <summary>
        /// Depth-first, comparing node text ignoring case; the first match wins.
        /// </summary>
        private static TreeNode FindNode(TreeNodeCollection nodes, string className)
        {
            if (string.IsNullOrEmpty(className))
                return null;
            foreach (TreeNode node in nodes)
            {
                if (string.Equals(node.Text, className, StringComparison.OrdinalIgnoreCase))
                    return node;
                TreeNode found = FindNode(node.Nodes, className);
                if (found != null)
                    return found;
            }
            return null;
        }

        private PnPTable SelectedTable()
        {
            // No selection, or a node without a string Tag, gives no table.
            string name = m_treeClasses.SelectedNode?.Tag as string;
            return name == null || m_db == null ? null : m_db.Tables[name];
        }

        private void FillProperties()
        {
            m_listProperties.Items.Clear();
            PnPTable table = SelectedTable();
            if (table == null)
                return;
            // Checked lists the class's own Columns, unchecked lists AllColumns with inherited
            // ones; system columns are never listed.
            foreach (PnPColumn column in m_checkOwnProperties.Checked ? table.Columns : table.AllColumns)
                if (!column.IsSystem)
                    m_listProperties.Items.Add(column.Name);
        }

        private void OnOK(object sender, EventArgs e)
        {
            PnPTable table = SelectedTable();
            if (table == null || m_listProperties.SelectedItem == null)
            {
                // The OK button's DialogResult would close the form; None keeps it open until a
                // class and a property are chosen.
                DialogResult = DialogResult.None;
                return;
            }
            // Records whether the pick came from the target entry; m_selectedClass still gets the
            // real table name.
            isTargetClass = m_targetNode != null && m_treeClasses.SelectedNode == m_targetNode;
            m_selectedClass = table.Name;
            m_selectedProperty = (string)m_listProperties.SelectedItem;
        }

        /// <summary>
        /// A double-click on a property acts as OK, which still validates through OnOK.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "Select Class Property";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 420);
            m_treeClasses.SetBounds(10, 10, 245, 330);
            m_treeClasses.HideSelection = false;
            m_treeClasses.AfterSelect += (s, e) => FillProperties();
            m_listProperties.SetBounds(265, 10, 245, 330);
            m_listProperties.Sorted = true;
            m_listProperties.DoubleClick += (s, e) => { if (m_listProperties.SelectedItem != null) m_btnOK.PerformClick(); };
            m_checkOwnProperties.SetBounds(10, 348, 300, 20);
            m_checkOwnProperties.Text = "Show the selected class's own properties only";
            m_checkOwnProperties.CheckedChanged += (s, e) => FillProperties();
            m_panelWpf.SetBounds(265, 344, 245, 30);
            m_panelWpf.Visible = false;
            m_btnOK.SetBounds(350, 385, 75, 25);
            m_btnOK.Text = "OK";
            m_btnOK.DialogResult = DialogResult.OK;
            m_btnOK.Click += OnOK;
            m_btnCancel.SetBounds(435, 385, 75, 25);
            m_btnCancel.Text = "Cancel";
            m_btnCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = m_btnOK;
            CancelButton = m_btnCancel;
            Controls.AddRange(new Control[] { m_treeClasses, m_listProperties, m_checkOwnProperties, m_panelWpf, m_btnOK, m_btnCancel });
        }
    }
}
