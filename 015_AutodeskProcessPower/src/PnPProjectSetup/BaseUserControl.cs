using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// What the project setup pages share: the category list + property grid of the drawing properties page (a category
    /// in the list box, its properties in the grid: name, description), the picklist data of the selection list pages
    /// and the class tree of the object definition pages. The P&amp;ID part is read when b2d, else the piping part;
    /// categories and properties are written to both parts.
    /// </summary>
    public static class BaseUserControl
    {
        /// <summary>The picklist, its display name and the value added or removed last (UpdatePickListInfo).</summary>
        public static string AddedOrRemovedPickListName { get; private set; }
        public static string AddedOrRemovedPickListDisplayName { get; private set; }
        public static string AddedOrRemovedRowValue { get; private set; }
        public static bool AddedPickListValue { get; private set; }

        private static Project Part(bool b2d)
        {
            return PlantApplication.ProjectPart(b2d ? "PnId" : "Piping");
        }

        private static IEnumerable<Project> Parts()
        {
            return new[] { Part(true), Part(false) }.Where(p => p != null);
        }

        private static string SelectedCategory(ListBox listBox)
        {
            listboxItem item = listBox.SelectedItem as listboxItem;
            return item == null ? null : item.m_internalName;
        }

        public static void UpdateButtonsState(ref ListBox listBox, ref Button btnRemove, ref Button btnAddRow, ref Button btnDeleteRow, ref DataGridView grid)
        {
            bool selected = listBox.SelectedItem != null;
            btnRemove.Enabled = selected;
            btnAddRow.Enabled = selected;
            btnDeleteRow.Enabled = selected && grid.CurrentRow != null && grid.Rows.Count > 0;
        }

        /// <summary>Fills the grid with the selected category's properties; false when there is nothing to show.</summary>
        public static bool ListboxSelectedIndexChanged(ref ListBox listBox, ref DataGridView grid, PanelType type, bool b2d)
        {
            grid.Rows.Clear();
            string category = SelectedCategory(listBox);
            Project part = Part(b2d);
            if (type != PanelType.eDrawing || category == null || part == null)
                return false;
            foreach (DrawingProperty property in part.GetDrawingPropertyMetadata(category))
            {
                int index = grid.Rows.Add(property.DisplayName, property.Description);
                grid.Rows[index].Cells[0].Tag = property.Name;
            }
            return true;
        }

        /// <summary>Asks for a new category's name and adds it; false when cancelled or not added.</summary>
        public static bool btnAddClick(ref ListBox listBox, Control owner, PanelType type, bool b2d)
        {
            if (type != PanelType.eDrawing || Part(b2d) == null)
                return false;
            using (AddItemDlg dlg = new AddItemDlg(LocalResources.IDS_PS_ADD_CATEGORY, LocalResources.IDS_PS_NEW_CATEGORY_NAME,
                                                   LocalResources.IDS_PS_DESCRIPTION, "ProjectSetupDrawingPropertiesAddCategory"))
            {
                dlg.SetType(type);
                dlg.SetList(Part(b2d).GetDrawingCategoryMetadata().Select(c => c.Name).ToArray());
                if (dlg.ShowDialog(owner) != DialogResult.OK)
                    return false;
                string name = dlg.m_textBoxName.Text.Trim();
                if (!Util.CheckValidCharactersForCategoryOrPropertyName(name))
                {
                    MessageBox.Show(owner, LocalResources.IDS_PS_CATEGORY_NAME_INVALID, dlg.Text);
                    return false;
                }
                bool added = false;
                foreach (Project part in Parts())
                    added |= part.AddDrawingCategory(name, dlg.m_textBoxDesc.Text.Trim());
                return added;
            }
        }

        /// <summary>Removes the selected category with its properties, once confirmed.</summary>
        public static bool btnRemoveClick(ref ListBox listBox, PanelType type, bool b2d)
        {
            string category = SelectedCategory(listBox);
            if (type != PanelType.eDrawing || category == null)
                return false;
            if (MessageBox.Show(LocalResources.IDS_PS_DEL_SEL_CATEGORY, LocalResources.IDS_PS_DLG_TITLE_CONFIRM_DELETE, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return false;
            bool removed = false;
            foreach (Project part in Parts())
                removed |= part.RemoveDrawingCategory(category);
            return removed;
        }

        /// <summary>Asks for a new property of the selected category and adds it; false when cancelled or not added.</summary>
        public static bool btnAddRowClick(ref ListBox listBox, ref DataGridView grid, ref Button btnDeleteRow, Control owner, PanelType type, bool b2d)
        {
            string category = SelectedCategory(listBox);
            if (type != PanelType.eDrawing || category == null || Part(b2d) == null)
                return false;
            using (AddItemDlg dlg = new AddItemDlg(LocalResources.IDS_PS_ADD_ROW, LocalResources.IDS_PS_NAME, LocalResources.IDS_PS_DESCRIPTION,
                                                   "ProjectSetupDrawingPropertiesAddRow"))
            {
                dlg.SetType(type);
                dlg.SetList(Part(b2d).GetDrawingPropertyMetadata(null).Select(p => p.Name).ToArray());
                if (dlg.ShowDialog(owner) != DialogResult.OK)
                    return false;
                string name = dlg.m_textBoxName.Text.Trim();
                if (!Util.CheckValidCharactersForCategoryOrPropertyName(name))
                {
                    MessageBox.Show(owner, LocalResources.IDS_PS_PROPERTY_NAME_STARTS_WITH_NUMBER, dlg.Text);
                    return false;
                }
                bool added = false;
                foreach (Project part in Parts())
                    added |= part.AddDrawingProperty(category, name, dlg.m_textBoxDesc.Text.Trim());
                btnDeleteRow.Enabled = added || grid.Rows.Count > 0;
                return added;
            }
        }

        /// <summary>Removes the grid's current property from the selected category, once confirmed.</summary>
        public static bool btnDeleteRowClick(ref ListBox listBox, ref DataGridView grid, ref Button btnDeleteRow, PanelType type, bool b2d)
        {
            string category = SelectedCategory(listBox);
            if (type != PanelType.eDrawing || category == null || grid.CurrentRow == null)
                return false;
            DataGridViewCell cell = grid.CurrentRow.Cells[0];
            string name = cell.Tag as string ?? Convert.ToString(cell.Value);
            if (MessageBox.Show(LocalResources.IDS_PS_DO_YOU_WANT_TO_DEL_ROW, LocalResources.IDS_PS_DLG_TITLE_CONFIRM_DELETE, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return false;
            bool removed = false;
            foreach (Project part in Parts())
                removed |= part.RemoveDrawingProperty(category, name);
            btnDeleteRow.Enabled = grid.Rows.Count > 1;
            return removed;
        }

        /// <summary>The picklist's values and descriptions; false when the part has no picklist of the name.</summary>
        public static bool FillPickListData(string pickListName, bool b2d, List<KeyValuePair<string, string>> data)
        {
            Project part = Part(b2d);
            if (part == null || !part.Picklists.Contains(pickListName))
                return false;
            foreach (PnPPicklistItem item in part.Picklists[pickListName])
                data.Add(new KeyValuePair<string, string>(item.Value, item.Description ?? string.Empty));
            return true;
        }

        /// <summary>Whether a property of the part's classes takes its values from the picklist (its pickListName attribute); shows them when asked.</summary>
        public static bool IsPickListInUse(string pickListName, bool bShowMessage, bool b2d)
        {
            Project part = Part(b2d);
            PnPDatabase db = part?.DataLinksManager?.GetPnPDatabase();
            if (db == null)
                return false;
            List<string> users = new List<string>();
            foreach (PnPTable table in db.Tables)
            {
                foreach (PnPColumn column in table.Columns)
                {
                    if (string.Equals(table.GetColumnAttribute(column.Name, "pickListName"), pickListName, StringComparison.OrdinalIgnoreCase))
                        users.Add(table.Name + "." + column.Name);
                }
            }
            if (users.Count > 0 && bShowMessage)
                MessageBox.Show(string.Join(Environment.NewLine, users), LocalResources.IDS_PS_DLG_TITLE_ALERT);
            return users.Count > 0;
        }

        /// <summary>Keeps the picklist value added (added) or removed last, for the selection list notifications.</summary>
        public static void UpdatePickListInfo(string pickListName, string pickListDisplayName, string value, bool added)
        {
            AddedOrRemovedPickListName = pickListName;
            AddedOrRemovedPickListDisplayName = pickListDisplayName;
            AddedOrRemovedRowValue = value;
            AddedPickListValue = added;
        }

        /// <summary>
        /// Adds the class tree of the part's database under the node (at the tree's top when null): from the class
        /// named, else from the classes derived from PnPBase. Node names are class names, texts their display names.
        /// </summary>
        public static void PopulateTreeViewForClass(ref TreeView treeView, ref TreeNode parent, bool b2d = false, string className = null)
        {
            PnPDatabase db = Part(b2d)?.DataLinksManager?.GetPnPDatabase();
            if (db == null)
                return;
            TreeNodeCollection nodes = parent == null ? treeView.Nodes : parent.Nodes;
            if (!string.IsNullOrEmpty(className))
            {
                if (db.Tables.Contains(className))
                    AddClassNode(db, db.Tables[className], nodes);
                return;
            }
            if (!db.Tables.Contains(PnPDatabase.PnPBase))
                return;
            foreach (string derived in db.Tables[PnPDatabase.PnPBase].DerivedTables)
                AddClassNode(db, db.Tables[derived], nodes);
        }

        private static void AddClassNode(PnPDatabase db, PnPTable table, TreeNodeCollection nodes)
        {
            string displayName = table.GetTableAttributeValue("DisplayName");
            TreeNode node = nodes.Add(table.Name, string.IsNullOrEmpty(displayName) ? table.Name : displayName);
            foreach (string derived in table.DerivedTables)
                AddClassNode(db, db.Tables[derived], node.Nodes);
        }
    }
}
