/*
 * A user control that shows database tables as a tree and reports which one the user picks.
 * Initialize must run first with a PnPDatabase; until then DisplayClasses returns without drawing
 * anything. A toolbar toggle chooses the content. When checked, which is the designer's initial
 * state, it shows a flat, sorted list of the referencing tables of the cross-database references,
 * with no duplicates. When unchecked, it shows each name in ClassesToDisplay, or
 * PnPDatabase.PnPBase if that collection is empty, with all derived tables nested beneath. Each
 * node's Name equals its text, so SelectedItem and the ClassSelected event both deal in table
 * names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;


namespace XDbReferenceUI
{
    public delegate void ClassSelectedHandler(object sender, ClassSelectedEventArgs e);
    /// <summary>
    /// Summary description for XDbClassView.
    /// </summary>
    public class XDbClassView : System.Windows.Forms.UserControl
    {
        private PnPDatabase         m_db;
        private System.Windows.Forms.TreeView m_tViewClasses;
        /// <summary>
        /// Backing delegate for the public ClassSelected event; it stays null until someone
        /// subscribes, which is why FireClassSelected checks it.
        /// </summary>
        private event ClassSelectedHandler m_csevents;

        /// <summary>
        /// Roots used only when the toggle is unchecked; the tree picks up changes to this
        /// collection only on the next rebuild, which happens in Initialize or when the toggle
        /// changes.
        /// </summary>
        private StringCollection    m_classestodisplay;

        private System.Windows.Forms.ToolStrip m_toolStrip;
        private System.Windows.Forms.ToolStripButton m_tsBtnToggleShowWithExtension;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public XDbClassView()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            m_classestodisplay = new StringCollection();
        }
        /// <summary>
        /// Stores the database, syncs the toggle's tooltip and builds the tree; fill
        /// ClassesToDisplay before calling this, since editing that collection later does not
        /// redraw.
        /// </summary>
        public void Initialize( PnPDatabase db )
        {
            m_db = db;
            UpdateClassToggle();

            DisplayClasses();
        }
        public StringCollection ClassesToDisplay
        {
            get { return m_classestodisplay; }
        }

        public string SelectedItem
        {
            get 
            { 
                TreeNode node = m_tViewClasses.SelectedNode;
                // Node names are set to table names when nodes are created, so this returns a
                // table name rather than display text.
                return node == null ? null : node.Name;
            }
            set
            {
                // Null moves the selection to the first node and leaves the AfterSelect handler to
                // report it; listeners are sent null directly only when the tree is empty.
                if ( value == null )
                {
                    // In case it made sense to keep the selection, we set it to the first item
                    if (m_tViewClasses.Nodes.Count > 0)
                    {
                        m_tViewClasses.SelectedNode = m_tViewClasses.Nodes[0];
                        return;
                    }
                    FireClassSelected( null );
                    return;
                }
                // Searches every level by node Name; a table can appear twice in the nested tree
                // when ClassesToDisplay holds both it and an ancestor, and then the first match
                // wins.
                TreeNode[] nodes = m_tViewClasses.Nodes.Find( value, true );
                if (nodes != null && nodes.Length > 0)
                {
                    m_tViewClasses.SelectedNode = nodes[0];
                    return;
                }
                // An unknown name leaves the tree's selection untouched but tells listeners that
                // nothing is selected.
                FireClassSelected( null );
            }
        }

        public event ClassSelectedHandler ClassSelected
        {
            add
            {
                m_csevents += value;
            }
            remove 
            {
                m_csevents -= value;
            }
        }
        protected void FireClassSelected( string classname )
        {
            if (m_csevents != null)
                m_csevents(this, new ClassSelectedEventArgs( classname ));
        }
        private void DisplayClasses()
        {
            if (m_db == null) return;

            m_tViewClasses.Nodes.Clear();

            // Checked mode lists only the tables named on the referencing side of
            // XDbReferenceManager references, each once.
            if (m_tsBtnToggleShowWithExtension.Checked)
            {
                ArrayList tablenames = new ArrayList();
                // The dictionary gives quick duplicate checks; for references from A, C, A, C and
                // B the list becomes A, C, B, and after sorting A, B, C.
                Dictionary<string,bool>     seenTables = new Dictionary<string,bool>();
                foreach ( PnPXDbReference xref in m_db.XDbReferenceManager.References)
                {
                    if (!seenTables.ContainsKey( xref.Referencing.TableName ))
                    {
                        tablenames.Add( xref.Referencing.TableName );
                        seenTables[xref.Referencing.TableName] = true;
                    }
                }

                tablenames.Sort();
                foreach (string name in tablenames)
                {
                    TreeNode node = m_tViewClasses.Nodes.Add( name );
                    node.Name = name;
                }
            }
            else
            {
                // Unchecked mode builds one nested subtree per requested root, falling back to
                // PnPDatabase.PnPBase when none are requested.
                if (ClassesToDisplay.Count > 0)
                {
                    foreach (string classname in ClassesToDisplay)
                    {
                        AddTableSubtree( classname );
                    }
                }
                else
                {
                    AddTableSubtree( PnPDatabase.PnPBase );
                }
            }
            // Only the first root is expanded, and only to its direct children.
            if (m_tViewClasses.Nodes.Count > 0)
                m_tViewClasses.Nodes[0].Expand();
        }

        private void AddTableSubtree( string tabname )
        {
            // Unknown table names are skipped without an error, so a misspelled ClassesToDisplay
            // entry simply yields no node.
            if (m_db == null || !m_db.Tables.Contains(tabname) )
                return;

            PnPTable         table        = m_db.Tables[tabname];
            TreeNode        currentNode  = m_tViewClasses.Nodes.Add( table.Name );
            currentNode.Name             = table.Name;
            AddDerivedTables( currentNode, table );
        }
        /// <summary>
        /// Recurses depth-first through DerivedTables, adding each derived table under its parent
        /// node so the tree mirrors the inheritance chain.
        /// </summary>
        private void AddDerivedTables( TreeNode node, PnPTable tab )
        {
            foreach (string subtabname in tab.DerivedTables )
            {
                PnPTable subtab = m_db.Tables[subtabname];
                TreeNode subnode = node.Nodes.Add( subtab.Name );
                subnode.Name = subtab.Name;
                AddDerivedTables( subnode, subtab );
            }
        }

        /// <summary>
        /// The tooltip names the action a click would take: ShowAllTooltip while checked,
        /// HideUnusedTooltip while unchecked.
        /// </summary>
        private void UpdateClassToggle()
        {
            if (m_tsBtnToggleShowWithExtension.Checked)
                m_tsBtnToggleShowWithExtension.ToolTipText = Properties.Resources.ShowAllTooltip;
            else
                m_tsBtnToggleShowWithExtension.ToolTipText = Properties.Resources.HideUnusedTooltip;

        }

        #region Private Event Handlers
        /// <summary>
        /// Every selection change, including one made by the SelectedItem setter, is reported here
        /// by node Name.
        /// </summary>
        private void m_tViewClasses_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode node = m_tViewClasses.SelectedNode;
            if (node != null)
                FireClassSelected( node.Name );
        }

        private void m_tsBtnToggleShowWithExtension_CheckedChanged(object sender, EventArgs e)
        {
            // Order matters: the rebuild clears all nodes and so the old selection, and the reset
            // afterwards selects the new first node or reports null.
            UpdateClassToggle();
            DisplayClasses();
            this.SelectedItem = null;
        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XDbClassView));
            this.m_tViewClasses = new System.Windows.Forms.TreeView();
            this.m_toolStrip = new System.Windows.Forms.ToolStrip();
            this.m_tsBtnToggleShowWithExtension = new System.Windows.Forms.ToolStripButton();
            this.m_toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tViewClasses
            // 
            this.m_tViewClasses.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tViewClasses.HideSelection = false;
            this.m_tViewClasses.Location = new System.Drawing.Point(0, 25);
            this.m_tViewClasses.Margin = new System.Windows.Forms.Padding(0);
            this.m_tViewClasses.Name = "m_tViewClasses";
            this.m_tViewClasses.Size = new System.Drawing.Size(254, 310);
            this.m_tViewClasses.TabIndex = 1;
            this.m_tViewClasses.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_tViewClasses_AfterSelect);
            // 
            // m_toolStrip
            // 
            this.m_toolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.m_toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_tsBtnToggleShowWithExtension});
            this.m_toolStrip.Location = new System.Drawing.Point(0, 0);
            this.m_toolStrip.Name = "m_toolStrip";
            this.m_toolStrip.Size = new System.Drawing.Size(113, 25);
            this.m_toolStrip.TabIndex = 0;
            this.m_toolStrip.TabStop = true;
            this.m_toolStrip.Text = "m_toolStrip";
            // 
            // m_tsBtnToggleShowWithExtension
            // 
            this.m_tsBtnToggleShowWithExtension.Checked = true;
            this.m_tsBtnToggleShowWithExtension.CheckOnClick = true;
            this.m_tsBtnToggleShowWithExtension.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_tsBtnToggleShowWithExtension.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.m_tsBtnToggleShowWithExtension.Image = ((System.Drawing.Image)(resources.GetObject("m_tsBtnToggleShowWithExtension.Image")));
            this.m_tsBtnToggleShowWithExtension.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_tsBtnToggleShowWithExtension.Name = "m_tsBtnToggleShowWithExtension";
            this.m_tsBtnToggleShowWithExtension.Size = new System.Drawing.Size(79, 22);
            this.m_tsBtnToggleShowWithExtension.Text = "&Hide Unused";
            this.m_tsBtnToggleShowWithExtension.ToolTipText = "Click to show all classes";
            this.m_tsBtnToggleShowWithExtension.CheckedChanged += new System.EventHandler(this.m_tsBtnToggleShowWithExtension_CheckedChanged);
            // 
            // XDbClassView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_toolStrip);
            this.Controls.Add(this.m_tViewClasses);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "XDbClassView";
            this.Size = new System.Drawing.Size(254, 335);
            this.m_toolStrip.ResumeLayout(false);
            this.m_toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
