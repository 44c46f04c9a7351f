/*
 * Edits a geometry map: a list of class maps, each holding script matches, each holding name and
 * value property pairs shown in a grid. The constructor builds a GeomMappingDataContext from the
 * given map and binds the control to it, and adding, removing, selecting and reordering class maps
 * and script matches are passed on to that context. When a script match is selected, its pairs are
 * loaded into one shared grid list; they are written back when the selection moves away or Save is
 * called. Rows edited in between are tracked so new rows are written back as well. Copy and paste
 * use the system clipboard under format names matching the type names, and paste replaces
 * collections on the selected item instead of adding a new one.
 */
namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Autodesk.ProcessPower.PnP3dContentMigration;
    using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorMgd;
    using Autodesk.ProcessPower.PnPUI;

    /// <summary>
    /// Interaction logic for SpecMigration_EditGeomMapping.xaml
    /// </summary>
    public partial class SpecMigration_EditGeomMapping : UserControl
    {
        /// <summary>
        /// The map being edited, set by the constructor.
        /// </summary>
        private P3dGeometryMap m_BaseMap = null;
        /// <summary>
        /// Owns the class and script lists and the current selections, and is the control's
        /// DataContext, so list bindings resolve against it.
        /// </summary>
        private GeomMappingDataContext m_gmDataContext;
        /// <summary>
        /// A single list reused for every script match: LoadPropertyData clears and refills it, so
        /// the grid keeps the same list object and only its contents change.
        /// </summary>
        private BindingList<GridPropertyPair> m_PropertyDataContext;
        /// <summary>
        /// Grid rows edited since the last SaveScript, each held once; it is null until the first
        /// edit and is set back to null after each save.
        /// </summary>
        private List<GridPropertyPair> m_PropertyPairChanged;

        /// <summary>
        /// Setting this only replaces the field; the data context built in the constructor keeps
        /// the map it was given.
        /// </summary>
        public P3dGeometryMap BaseMap
        {
            get
            {
                return m_BaseMap;
            }
            set
            {
                m_BaseMap = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the SpecMigration_EditGeomMapping class.
        /// </summary>
        /// <param name="baseMap"></param>
        public SpecMigration_EditGeomMapping(P3dGeometryMap baseMap)
        {
            this.InitializeComponent();
            // Must follow InitializeComponent so the named elements exist before DataContext is
            // set and the bindings attach.
            this.ExtraInitializeComponent(baseMap);
        }

        /// <summary>
        /// Helps decouple the refactoring a WPF User Control/ Dialog.
        /// Called after this.InitializeComponent(); so that the partial class file will be protected during a refactor.
        /// There will typically be more lines than this needed for refactoring.
        /// </summary>
        /// <param name="baseMap"></param>
        private void ExtraInitializeComponent(P3dGeometryMap baseMap)
        {
            m_BaseMap = baseMap;
            m_gmDataContext = new GeomMappingDataContext(baseMap);

            this.DataContext = m_gmDataContext;

            m_PropertyDataContext = new BindingList<GridPropertyPair>();
        }
      
        private void UserControl_Loaded(object sender, EventArgs args)
        {

        }

        private void ScriptNamesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The match being left is saved before the new one is loaded, because LoadPropertyData
            // clears the shared grid list; loading first would drop the grid's unsaved edits.
            foreach (P3dScriptMatch item in e.RemovedItems)
            {
                SaveScript(item);
            }

            P3dScriptMatch p3dScriptMatch = ScriptNamesListBox.SelectedValue as P3dScriptMatch;

            // With no selection, or a match with no pair collection, the grid keeps its current
            // list, which was just saved above.
            if (p3dScriptMatch == null
                || p3dScriptMatch.GeomPropertyPairCollection == null)
            {
                return;
            }

            // The shared list is passed back and set as the grid's DataContext again; SaveScript
            // later reads it from there.
            PropertyDataGrid.DataContext = LoadPropertyData(p3dScriptMatch);
        }

        /// <summary>
        /// Rows built here are marked Existing, so SaveScript's second pass ignores them. Null
        /// entries are skipped: pairs (A,"1"), null, (B,"2") give two rows.
        /// </summary>
        private BindingList<GridPropertyPair> LoadPropertyData(P3dScriptMatch p3dScriptMatch)
        {
            m_PropertyDataContext.Clear();

            foreach (P3dGeomPropertyPair item in p3dScriptMatch.GeomPropertyPairCollection)
            {
                if (item != null)
                {
                    GridPropertyPair item1 = new GridPropertyPair
                    {
                        Value1 = item.Name,
                        Value2 = item.ExternalValue,
                        Existing = true
                    };
                    m_PropertyDataContext.Add(item1);
                }
            }
            return m_PropertyDataContext;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // An empty name, or one the data context reports as not unique, is rejected with a
            // message and the text box keeps its text.
            if (string.IsNullOrEmpty(ClassNameWTextbox.InputText))
            {
                MessageBox.Show(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_SMM_ENTERVALIDNAME);
                return;
            }

            if (!m_gmDataContext.IsClassNameUnique(ClassNameWTextbox.InputText))
            {
                MessageBox.Show(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_SMM_ENTERUNIQUENAME);                
                return;
            }

            // A new class map starts with an empty script match collection, so selecting it shows
            // an empty script list.
            P3dGeomClassMap p = new P3dGeomClassMap();
            p.Name = ClassNameWTextbox.InputText;
            p.ScriptMatchCollection = new P3dScriptMatchCollection();

            m_gmDataContext.AddClassMap(p);

            // The new map is selected through the data context, then scrolled into view; the text
            // box is cleared only after a successful add.
            m_gmDataContext.SelectedClassMap = p;
            ClassNamesListBox.ScrollIntoView(p);

            ClassNameWTextbox.ClearInputText();
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // The index is taken before removal so the item that moves into the same position gets
            // selected. With three items and the last (index 2) removed, Count becomes 2, which is
            // not greater than 2, so no item is selected here.
            int iSelectedIndex = ClassNamesListBox.SelectedIndex;
            P3dGeomClassMap p3dGeomClassMap = ClassNamesListBox.SelectedValue as P3dGeomClassMap;

            if (p3dGeomClassMap == null)
            {
                return;
            }

            m_gmDataContext.RemoveClassMap(p3dGeomClassMap);
            if (ClassNamesListBox.Items.Count > iSelectedIndex)
            {
                ClassNamesListBox.SelectedIndex = iSelectedIndex;
                ClassNamesListBox.ScrollIntoView(ClassNamesListBox.Items[iSelectedIndex]);
            }
        }

        /// <summary>
        /// Add Script Match.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddScriptButton_Click(object sender, RoutedEventArgs e)
        {
            string sScriptName = ScriptNameWTextBox.InputText;
            string sPropertyValues = PropertyValuesWTextBox.InputText;

            // A name containing "..." is rejected like an empty one.
            if (string.IsNullOrEmpty(sScriptName) || ScriptNameWTextBox.InputText.Contains("..."))
            {
                MessageBox.Show(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_SMM_ENTERVALIDNAME);
                return;
            }

            // For property values, text containing "..." is not rejected; it becomes an empty
            // string instead.
            if (sPropertyValues.Contains("..."))
            {
                sPropertyValues = string.Empty;
            }

            P3dScriptMatch p = new P3dScriptMatch();
            p.Name = sScriptName;
            // The property values text is split into a string collection by
            // PropertyValueConverter; the new match starts with no property pairs.
            p.PropertyValues = PropertyValueConverter.GetStringCollectionFromString(sPropertyValues);
            p.GeomPropertyPairCollection = new P3dGeomPropertyPairCollection();

            m_gmDataContext.AddScriptMap(p);

            m_gmDataContext.SelectedScriptMatch = p;

            // The list's ItemsSource binding is read again from its source so the new match is in
            // the list before ScrollIntoView; both text boxes are cleared only on success.
            ScriptNamesListBox.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();            
            ScriptNamesListBox.ScrollIntoView(p);
            ScriptNameWTextBox.ClearInputText();
            PropertyValuesWTextBox.ClearInputText();
        }

        /// <summary>
        /// Remove Script Match.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveScriptButton_Click(object sender, RoutedEventArgs e)
        {
            P3dScriptMatch p3dScriptMatch = ScriptNamesListBox.SelectedValue as P3dScriptMatch;

            if (p3dScriptMatch == null)
            {
                return;
            }

            m_gmDataContext.RemoveScriptMap(p3dScriptMatch);

            // The ItemsSource binding is read again so the list shows the match list after
            // removal.
            ScriptNamesListBox.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
        }

        private void ClassNamesListBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Class paste is enabled only when the clipboard holds data under "P3dGeomClassMap"
            // that reads back as a P3dGeomClassMap.
            CM_PasteClassTag.IsEnabled = true;
            P3dGeomClassMap p3dGeomClassMap = Clipboard.GetData("P3dGeomClassMap") as P3dGeomClassMap;
            if (p3dGeomClassMap == null)
            {
                CM_PasteClassTag.IsEnabled = false;
            }
        }

        private void ScriptNamesListBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            CM_PasteScriptTag.IsEnabled = true;
            // Script paste checks only that the format is present; PasteScript checks the type
            // again before using it.
            if (!Clipboard.ContainsData("P3dScriptMatch"))
            {
                CM_PasteScriptTag.IsEnabled = false;
            }
        }

        private void CM_CopyClassTag_Click(object sender, RoutedEventArgs e)
        {
            CopyClass();
        }

        private void CM_PasteClassTag_Click(object sender, RoutedEventArgs e)
        {
            PasteClass();
        }

        private void CM_MoveUpClass_Click(object sender, RoutedEventArgs e)
        {
            m_gmDataContext.MoveUpClassMap();
        }

        private void CM_MoveDownClass_Click(object sender, RoutedEventArgs e)
        {
            m_gmDataContext.MoveDownClassMap();
        }

        private void CM_CopyScriptTag_Click(object sender, RoutedEventArgs e)
        {
            CopyScript();
        }

        private void CM_PasteScriptTag_Click(object sender, RoutedEventArgs e)
        {
            PasteScript();
        }

        private void CM_MoveUpScript_Click(object sender, RoutedEventArgs e)
        {
            m_gmDataContext.MoveUpScriptMatch();
        }

        private void CM_MoveDownScript_Click(object sender, RoutedEventArgs e)
        {
            m_gmDataContext.MoveDownScriptMatch();
        }

        private void ClassNamesListBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Minus keys move the selected class up and plus keys move it down, then the selection
            // is scrolled into view. Copy and paste match only when Control is the sole modifier,
            // so Ctrl+Shift+C does nothing.
            if (e.Key == Key.OemMinus || e.Key == Key.Subtract)  // moving up
            {
                m_gmDataContext.MoveUpClassMap();

                ClassNamesListBox.ScrollIntoView(ClassNamesListBox.SelectedItem);
            }
            else if (e.Key == Key.OemPlus || e.Key == Key.Add)  // moving down
            {
                m_gmDataContext.MoveDownClassMap();

                ClassNamesListBox.ScrollIntoView(ClassNamesListBox.SelectedItem);
            }
            else if (e.Key == Key.C && e.KeyboardDevice.Modifiers == ModifierKeys.Control)  // copy
            {
                CopyClass();
            }
            else if (e.Key == Key.V && e.KeyboardDevice.Modifiers == ModifierKeys.Control)  // paste
            {
                PasteClass();
            }
        }

        private void ScriptNamesListBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Same keys as the class list, but a moved script match is not scrolled into view.
            if (e.Key == Key.OemMinus || e.Key == Key.Subtract)  // moving up
            {
                m_gmDataContext.MoveUpScriptMatch();
            }
            else if (e.Key == Key.OemPlus || e.Key == Key.Add)  // moving down
            {
                m_gmDataContext.MoveDownScriptMatch();
            }
            else if (e.Key == Key.C && e.KeyboardDevice.Modifiers == ModifierKeys.Control)  // copy
            {
                CopyScript();
            }
            else if (e.Key == Key.V && e.KeyboardDevice.Modifiers == ModifierKeys.Control)  // paste
            {
                PasteScript();
            }

        }

        private void RefreshView()
        {
            if (m_BaseMap == null)
            {
                return;
            }

            foreach (P3dGeomClassMap item in m_BaseMap.GeomClassCollection)
            {
                ListViewItem lvi = new ListViewItem();

                lvi.Content = item.Name;

                lvi.Tag = item;

                ClassNamesListBox.Items.Add(lvi);
            }

            ClassNamesListBox.SelectedIndex = 0;
        }

        private void SaveScript(P3dScriptMatch p3dScriptMatch)
        {
            try
            {
                if (p3dScriptMatch == null)
                {
                    return;
                }

                // CommitEdit pushes a cell still being edited into its row, so the typed value is
                // read below.
                PropertyDataGrid.CommitEdit();

                // The pair collection is rebuilt from the grid rows. A row with a null name is
                // dropped, and a null value is saved as an empty string: rows (A,null) and
                // (null,"x") give one pair, A with "".
                p3dScriptMatch.GeomPropertyPairCollection.Clear();

                BindingList<GridPropertyPair> bindingList = PropertyDataGrid.DataContext as BindingList<GridPropertyPair>;
                if (bindingList == null)
                {
                    return;
                }

                foreach (GridPropertyPair grid in bindingList)
                {
                    if (grid.Value1 != null)
                    {
                        P3dGeomPropertyPair item1 = new P3dGeomPropertyPair();

                        item1.Name = grid.Value1;
                        if (grid.Value2 == null)
                        {
                            item1.ExternalValue = string.Empty;
                        }
                        else
                        {
                            item1.ExternalValue = grid.Value2;
                        }

                        p3dScriptMatch.GeomPropertyPairCollection.Add(item1);
                    }
                }

                // for new property name existing before, we need to add it back.
                if (m_PropertyPairChanged != null)
                {
                    // Edited rows still in the grid that were not loaded from the script are added again when no
                    // pair with that name exists yet. This keeps new rows whose name is already
                    // present from being added twice.
                    for (int ii = 0; ii < m_PropertyPairChanged.Count; ii++)
                    {
                        GridPropertyPair item = m_PropertyPairChanged[ii];
                        if (!item.Existing && bindingList.Contains(item))
                        {
                            P3dGeomPropertyPair item1 = new P3dGeomPropertyPair();

                            item1.Name = item.Value1;
                            if (item.Value2 == null)
                            {
                                item1.ExternalValue = string.Empty;
                            }
                            else
                            {
                                item1.ExternalValue = item.Value2;
                            }

                            if (!p3dScriptMatch.GeomPropertyPairCollection.Contains(item1.Name))
                            {
                                p3dScriptMatch.GeomPropertyPairCollection.Add(item1);
                            }
                        }
                    }
                }

                // Cleared only when the save reaches this point, so tracking for the next script
                // match starts empty.
                m_PropertyPairChanged = null;
            }
            catch (Exception)
            {
            }
        }

        public void Save()
        {
            try
            {
                // The selected match is saved from the grid before UpdateDataContext, so the data
                // context sees edits not yet written back by a selection change. Exceptions from
                // either step are caught and dropped here.
                SaveScript(m_gmDataContext.SelectedScriptMatch);

                m_gmDataContext.UpdateDataContext();
            }
            catch
            {
            }
        }

        private void CopyClass()
        {
            try
            {
                // The clipboard is cleared before the selection is checked, so copying with
                // nothing selected leaves it empty and the paste menu item is disabled.
                Clipboard.Clear();

                P3dGeomClassMap p3dGeomClassMap = ClassNamesListBox.SelectedValue as P3dGeomClassMap;

                if (p3dGeomClassMap == null)
                {
                    return;
                }

                // Stored under a format named after the type; ContextMenuOpening and PasteClass
                // read that same format name.
                Clipboard.SetData("P3dGeomClassMap", p3dGeomClassMap);
            }
            catch (Exception)
            {
            }
        }

        private void PasteClass()
        {
            try
            {
                P3dGeomClassMap p3dGeomClassMap = Clipboard.GetData("P3dGeomClassMap") as P3dGeomClassMap;

                if (p3dGeomClassMap == null)
                {
                    return;
                }

                P3dGeomClassMap selectedClassMap = ClassNamesListBox.SelectedItem as P3dGeomClassMap;

                if (selectedClassMap == null)
                {
                    return;
                }

                // The selected class map takes the pasted map's property names and script match
                // collection; its own name stays unchanged.
                selectedClassMap.PropertyNames = p3dGeomClassMap.PropertyNames;
                selectedClassMap.ScriptMatchCollection = p3dGeomClassMap.ScriptMatchCollection;

                // These bindings are read again because whole properties were replaced on the
                // selected object.
                PropertyNamesTextBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                ScriptNamesListBox.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
 

            }
            catch (Exception)
            {
            }
        }

        private void CopyScript()
        {
            try
            {
                Clipboard.Clear();

                P3dScriptMatch p3dScriptMatch = ScriptNamesListBox.SelectedValue as P3dScriptMatch;

                if (p3dScriptMatch == null)
                {
                    return;
                }

                Clipboard.SetData("P3dScriptMatch", p3dScriptMatch);
            }
            catch (Exception)
            {
            }
        }

        private void PasteScript()
        {
            if (!Clipboard.ContainsData("P3dScriptMatch"))
            {
                return;
            }

            P3dScriptMatch p3dScriptMatch = Clipboard.GetData("P3dScriptMatch") as P3dScriptMatch;

            if (p3dScriptMatch == null)
            {
                return;
            }

            // With nothing selected in the script list, the paste does nothing.
            P3dScriptMatch selectedScriptMatch = ScriptNamesListBox.SelectedValue as P3dScriptMatch;

            if (selectedScriptMatch == null)
            {
                return;
            }

            // Only the property pair collection is taken from the pasted match; the selected match
            // keeps its name and property values.
            selectedScriptMatch.GeomPropertyPairCollection = p3dScriptMatch.GeomPropertyPairCollection;

            // The grid is reloaded from the pasted pairs, and every row is marked Existing.
            PropertyDataGrid.DataContext = LoadPropertyData(selectedScriptMatch);
        }

        /// <summary>
        /// Remember the rows that were edited.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void datagrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Records the row being edited so SaveScript can write back rows not loaded from the
            // script match. A row already in the list is not added again, so editing both cells of
            // a row records it once.
            GridPropertyPair item = ((GridPropertyPair)e.Row.Item);
            if (m_PropertyPairChanged == null)
            {
                m_PropertyPairChanged = new List<GridPropertyPair>();    
            }


            if (!m_PropertyPairChanged.Contains(item))
            {
                m_PropertyPairChanged.Add(item);
            }
        }
    }
}
