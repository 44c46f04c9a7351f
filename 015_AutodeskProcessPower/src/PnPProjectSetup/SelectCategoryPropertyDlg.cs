/*
 * The abstract base builds the tree and handles OK, while each subclass supplies Categories, as
 * name and display-name pairs read from a part's metadata. The tree is filled on Load. A category
 * and property set through setSelectedClass and setSelectedProperty before the dialog is shown
 * therefore select the matching node. On OK the internal names are taken from the node names and
 * the display names from the node texts. The two subclasses read the drawing metadata and the
 * project metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Picks a property of a category for a tag format field: a tree of the P&amp;ID part's categories, each with its
    /// properties (node names are the internal names, texts the display names). OK is taken with a property selected.
    /// The class property pickers use it with another part's classes.
    /// </summary>
    public abstract class SelectCategoryPropertyDlg : Form
    {
        private readonly TreeView m_treeView;
        /// <summary>
        /// Holds internal names: the preselection before showing, and the choice after OK. A
        /// cancelled dialog leaves whatever was set before.
        /// </summary>
        private string m_selectedCategory;
        private string m_selectedProperty;

        protected SelectCategoryPropertyDlg(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(320, 380);
            m_treeView = new TreeView { Dock = DockStyle.Top, Height = 335, HideSelection = false };
            Button ok = new Button { Text = "OK", Location = new System.Drawing.Point(150, 345), Width = 75 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(235, 345), Width = 75 };
            // Only a property node, which has a parent, is accepted. With nothing or a category
            // selected the click does nothing, and the dialog stays open.
            ok.Click += (sender, e) =>
            {
                TreeNode node = m_treeView.SelectedNode;
                if (node == null || node.Parent == null)
                    return;
                m_selectedCategory = node.Parent.Name;
                m_selectedProperty = node.Name;
                SelectedCategoryText = node.Parent.Text;
                SelectedPropertyText = node.Text;
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { m_treeView, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            // Filling on Load lets a preselection made after construction but before showing pick
            // its node.
            Load += (sender, e) => FillTree();
        }

        /// <summary>The part whose categories are listed.</summary>
        protected virtual string PartName { get { return "PnId"; } }

        /// <summary>The display names of the category and property chosen, set on OK.</summary>
        protected string SelectedCategoryText { get; private set; }
        protected string SelectedPropertyText { get; private set; }

        /// <summary>The part's categories with their properties: (name, display name) each.</summary>
        protected abstract IEnumerable<KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>> Categories(Project part);

        /// <summary>
        /// Sets the category half of the preselection. A node is selected only when both the
        /// category and the property match, and only if this is called before the dialog loads.
        /// </summary>
        public void setSelectedClass(string category)
        {
            m_selectedCategory = category;
        }

        public void setSelectedProperty(string property)
        {
            m_selectedProperty = property;
        }

        public string getSelectedCategory()
        {
            return m_selectedCategory;
        }

        public string getSelectedProperty()
        {
            return m_selectedProperty;
        }

        private void FillTree()
        {
            m_treeView.Nodes.Clear();
            // With no project part open the tree stays empty, so OK can never be accepted.
            Project part = PlantApplication.ProjectPart(PartName);
            if (part == null)
                return;
            foreach (var category in Categories(part))
            {
                // The node's key is the internal name. The text falls back to that name when the
                // display name is empty, so a category with no display name shows its internal
                // name.
                TreeNode categoryNode = m_treeView.Nodes.Add(category.Key.Key, string.IsNullOrEmpty(category.Key.Value) ? category.Key.Key : category.Key.Value);
                foreach (var property in category.Value)
                {
                    TreeNode propertyNode = categoryNode.Nodes.Add(property.Key, string.IsNullOrEmpty(property.Value) ? property.Key : property.Value);
                    // Matching ignores case on both names. If no node matches, nothing is
                    // selected, although the stored names are kept.
                    if (string.Equals(category.Key.Key, m_selectedCategory, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(property.Key, m_selectedProperty, StringComparison.OrdinalIgnoreCase))
                        m_treeView.SelectedNode = propertyNode;
                }
            }
        }
    }

    /// <summary>Picks a property of the P&amp;ID drawings (a drawing category's property).</summary>
    public class SelectDrawingPropertyDlg : SelectCategoryPropertyDlg
    {
        public SelectDrawingPropertyDlg(ref EditProjectSettingsDlg form)
            : base(LocalResources.IDS_PS_SELECT_DRAWING_PROP)
        {
        }

        protected override IEnumerable<KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>> Categories(Project part)
        {
            // The outer Select is lazy, but ToList reads each category's property metadata once,
            // while the tree is filled.
            return part.GetDrawingCategoryMetadata().Select(c => new KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>(
                new KeyValuePair<string, string>(c.Name, c.DisplayName),
                part.GetDrawingPropertyMetadata(c.Name).Select(p => new KeyValuePair<string, string>(p.Name, p.DisplayName)).ToList()));
        }
    }

    /// <summary>Picks a property of the project's general information (a project category's property).</summary>
    public class SelectProjectPropertyDlg : SelectCategoryPropertyDlg
    {
        public SelectProjectPropertyDlg()
            : base(LocalResources.IDS_PS_SELECT_PROJECT_PROP)
        {
        }

        protected override IEnumerable<KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>> Categories(Project part)
        {
            // Built the same way as the drawing list, but from the project category and property
            // metadata.
            return part.GetProjectCategoryMetadata().Select(c => new KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>(
                new KeyValuePair<string, string>(c.Name, c.DisplayName),
                part.GetProjectPropertyMetadata(c.Name).Select(p => new KeyValuePair<string, string>(p.Name, p.DisplayName)).ToList()));
        }
    }
}
