/*
 * Code-behind for a WPF control that edits a PnPMap's class mappings. A list box is bound to a
 * ClassMappingDataContext, and a data grid shows the property pairs of the selected class map. The
 * grid rows are GridPropertyPair objects built from the selected wrapper. They are written back
 * into its PropertyPairCollection only when the selection moves away or when Save runs. Save must
 * be called for any edit to reach the PnPMap. Copy and paste pass only a class name through the
 * clipboard, and paste copies the named entry's details onto the selected entry.
 */
namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;
    using System.Windows.Input;
    using Autodesk.ProcessPower.Common;

    /// <summary>
    /// Interaction logic for SpecMigration_EditClassMapping.xaml
    /// </summary>
    public partial class SpecMigration_EditClassMapping : UserControl
    {
        // ================================================================
        // Constructors
        // ================================================================
        public SpecMigration_EditClassMapping(PnPMap baseMap)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the named XAML elements already exist when the
            // DataContext is set.
            ExtraInitializeComponent(baseMap);
        }

        private void ExtraInitializeComponent(PnPMap baseMap)
        {
            m_cmDataContext = new ClassMappingDataContext(baseMap);
            DataContext = m_cmDataContext;

            m_PropertyDataContext = new BindingList<GridPropertyPair>();
        }

        // ================================================================
        // Event handlers
        // ================================================================
        private void UserControl_Loaded(object sender, EventArgs args)
        {
        }

        private void ClassNamesListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            foreach (PnPClassMapWrapper map in e.RemovedItems)
            {
                //When you make a selection, the data in the propertydatagrid will be correct
                //at the same time the selected collection gets recreated - so when you switch
                //you should grab the data from the propertydatagrid and save it.
                SavePropertyPairs(map);
            }

            // After flushing the old selection, loads the new one. A null value, for example when
            // the selection is cleared, leaves the grid's DataContext unchanged.
            PnPClassMapWrapper pnpClassMapW = ClassNamesListBox.SelectedValue as PnPClassMapWrapper;
            if(pnpClassMapW == null)
                return;

            // LoadPropertyData returns the one shared BindingList, cleared and refilled, so the
            // grid keeps the same list instance.
            PropertyDataGrid.DataContext = LoadPropertyData(pnpClassMapW);            
        }

        private BindingList<GridPropertyPair> LoadPropertyData(PnPClassMapWrapper current_pnpClassMapW)
        {
            m_PropertyDataContext?.Clear();

            foreach (PnPPropertyPair pair in current_pnpClassMapW.PropertyPairCollection)
            {
                // Null pairs are skipped.
                if (pair != null)
                {
                    // Existing marks rows that were loaded from the map. SyncPropertyIndex 0 means
                    // sync on and 1 means off; SavePropertyPairs maps it back with == 0.
                    GridPropertyPair gridPP = new GridPropertyPair
                    {
                        Value1 = pair.Name,
                        Value2 = pair.ExternalPropertyName,
                        Existing= true,
                        SyncPropertyIndex= pair.SyncExtProperty ? 0 : 1
                    };
                    m_PropertyDataContext.Add(gridPP);
                }
            }
            return m_PropertyDataContext;
        }

        private void AddButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Validate
            //
            if (String.IsNullOrEmpty(ClassNameWTextbox.InputText))
            {
                MessageBox.Show(Properties.Resources.IDS_SMM_ENTERVALIDNAME);
                return;
            }

            // Case-insensitive, so a name differing from an existing one only by case is rejected.
            if (!m_cmDataContext.IsClassNameUnique(ClassNameWTextbox.InputText))
            {
                MessageBox.Show(Properties.Resources.IDS_SMM_ENTERUNIQUENAME);
                return;
            }

            // Add new class map
            PnPClassMapWrapper pnpClassMapW = new PnPClassMapWrapper() { Name = ClassNameWTextbox.InputText };
            m_cmDataContext.AddClassMap(pnpClassMapW);
            // Selecting through the data context raises SelectedClassMap, so the list shows the
            // new entry as selected.
            m_cmDataContext.SelectedClassMap = pnpClassMapW;

            // Scroll to selected item
            ClassNamesListBox.ScrollIntoView(pnpClassMapW);

            // Clearup
            ClassNameWTextbox.ClearInputText();
        }

        private void RemoveButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The index is captured before removal so the entry that moves into that slot is
            // selected next. For example, removing index 1 of 5 selects the former index 2.
            // Removing index 4 of 5 leaves 4 items, so nothing is selected.
            int iSelectedIndex = ClassNamesListBox.SelectedIndex;

            PnPClassMapWrapper pnpClassMapW = ClassNamesListBox.SelectedValue as PnPClassMapWrapper;
            if (pnpClassMapW == null)
                return;

            m_cmDataContext.RemoveClassMap(pnpClassMapW);

            //try to set the selecteditem if the collection has at least i items in it.
            if (ClassNamesListBox.Items.Count > iSelectedIndex)
            {
                ClassNamesListBox.SelectedIndex = iSelectedIndex;
                ClassNamesListBox.ScrollIntoView(ClassNamesListBox.Items[iSelectedIndex]);
            }
        }

        private void CM_CopyTag_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CopyClass();
        }

        private void CM_PasteTag_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            PasteClass();
        }

        private void ClassNamesListBox_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            //default all enabled.
            CM_PasteTag.IsEnabled = true;
            CM_MoveUp.IsEnabled = true;
            CM_MoveDown.IsEnabled = true;

            // Paste is disabled unless the clipboard holds a non-empty string under the custom
            // format.
            if (String.IsNullOrEmpty(Clipboard.GetData("PnPClassMapWrapperName") as String))
            {
                //nothing to paste
                CM_PasteTag.IsEnabled = false;
            }

            if (ClassNamesListBox.SelectedIndex == 0)
            {
                //we are already at the top of the list, stop move up working
                CM_MoveUp.IsEnabled = false;
            }
            if (ClassNamesListBox.SelectedIndex == ClassNamesListBox.Items.Count - 1)
            {
                //we are already at the bottom of the list, stop move down working
                CM_MoveDown.IsEnabled = false;
            }
        }

        private void ClassNamesListBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // OemMinus or numpad Add moves up, and OemPlus or numpad Subtract moves down. Each is
            // followed by scrolling so the moved item stays visible.
            if (e.Key == Key.OemMinus || e.Key == Key.Add)
            {
                m_cmDataContext.MoveUp();
                ClassNamesListBox.ScrollIntoView(ClassNamesListBox.SelectedItem);
            }
            else if (e.Key == Key.OemPlus || e.Key == Key.Subtract)
            {
                m_cmDataContext.MoveDown();
                ClassNamesListBox.ScrollIntoView(ClassNamesListBox.SelectedItem);
            }
            else if (e.Key == Key.C && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                CopyClass();
            }
            else if (e.Key == Key.V && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                PasteClass();
            }
        }

        private void CM_MoveUp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cmDataContext.MoveUp();
        }

        private void CM_MoveDown_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cmDataContext.MoveDown();
        }

        private void SavePropertyPairs(int iIndex)
        {
            try
            {
                // Returns without saving when iIndex is outside the list. Otherwise it flushes the
                // grid into the currently selected wrapper. Exceptions are swallowed.
                if (iIndex < 0 || iIndex >= ClassNamesListBox.Items.Count)
                {
                    return;
                }

                PnPClassMapWrapper pnpClassMapW = ClassNamesListBox.SelectedValue as PnPClassMapWrapper;
                if (pnpClassMapW == null)
                    return;

                SavePropertyPairs(pnpClassMapW);

            }
            catch
            {
                // Dont rethrow
            }
        }

        private void SavePropertyPairs(PnPClassMapWrapper pnpClassMapW)
        {
            try
            {
                // CommitEdit runs first so a cell still being edited is pushed into its row before
                // the rows are read.
                PropertyDataGrid.CommitEdit();
                // The pairs are cleared and rebuilt from the grid rows, so rows deleted in the
                // grid drop out of the map.
                pnpClassMapW.PropertyPairCollection.Clear();

                var temp = PropertyDataGrid.DataContext as BindingList<GridPropertyPair>;
                foreach (var dataentry in temp)
                {
                    // Rows with no Value1 are ignored. A null Value2 is stored as an empty string.
                    if (dataentry.Value1 != null)
                    {
                        PnPPropertyPair addpair = new PnPPropertyPair();
                        addpair.Name = dataentry.Value1.ToString();
                        addpair.ExternalPropertyName = dataentry.Value2 == null ? "" : dataentry.Value2.ToString();
                        addpair.SyncExtProperty = dataentry.SyncPropertyIndex == 0;
                        // Contains checks by name, so the first row with a given name wins and
                        // later duplicates are dropped.
                        if (!pnpClassMapW.PropertyPairCollection.Contains(addpair.Name))
                        {
                            pnpClassMapW.PropertyPairCollection.Add(addpair);
                        }
                    }
                }

                // Rows still in the grid, edited there, that were not loaded from the map. Names already added
                // above are skipped, and any row added here always gets sync turned on.
                if (this.m_PropertyPairChanged != null)
                {
                    for (int i = 0; i < this.m_PropertyPairChanged.Count; i++)
                    {
                        GridPropertyPair gridpair = this.m_PropertyPairChanged[i];
                        if (!gridpair.Existing && temp.Contains(gridpair))
                        {
                            PnPPropertyPair addpair = new PnPPropertyPair();
                            addpair.Name = gridpair.Value1;
                            addpair.ExternalPropertyName = gridpair.Value2;
                            addpair.SyncExtProperty = true;
                            if (!pnpClassMapW.PropertyPairCollection.Contains(addpair.Name))
                            {
                                pnpClassMapW.PropertyPairCollection.Add(addpair);
                            }
                        }
                    }
                }
                // Resetting the list after every save keeps the edited rows of one class map from
                // carrying over to the next.
                this.m_PropertyPairChanged = null;
            }
            catch (Exception)
            {
                // Dont rethrow   
            }
        }

        public void Save()
        {
            // The grid is flushed first; otherwise edits to the selected map made since the last
            // selection change would not reach UpdateDataContext.
            SavePropertyPairs(ClassNamesListBox.SelectedValue as PnPClassMapWrapper);
            m_cmDataContext.UpdateDataContext();
        }

        private void CopyClass()
        {
            try
            {
                // Clearing first means that with no selection the clipboard ends up empty, which
                // disables paste.
                Clipboard.Clear();

                PnPClassMapWrapper pnpClassMapW = ClassNamesListBox.SelectedValue as PnPClassMapWrapper;
                if (pnpClassMapW == null)
                    return;

                // Only the name is stored. Paste looks it up in the current list, so a removed or
                // renamed source makes paste do nothing.
                Clipboard.SetData("PnPClassMapWrapperName", pnpClassMapW.Name);
            }
            catch (Exception)
            {
                // Dont rethrow   
            }
        }

        private void PasteClass()
        {
            try
            {
                if (!Clipboard.ContainsData("PnPClassMapWrapperName"))
                {
                    // Clipboard does not contain PnPClassMapWrapperName
                    return;
                }

                String strSourceName = Clipboard.GetData("PnPClassMapWrapperName") as String;

                PnPClassMapWrapper pnpClassMapW = ClassNamesListBox.SelectedValue as PnPClassMapWrapper;
                if (pnpClassMapW == null)
                    return;

                // Copies from the entry named on the clipboard onto the selected entry. Nothing
                // happens if either name is not found or both name the same entry.
                m_cmDataContext.CopyDetailsOver(strSourceName, pnpClassMapW.Name);

                // Forces the external name and class name controls to reread the selected wrapper
                // after the copy.
                ExternalNameTextBlock.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
                Plant3DNameComboBox.GetBindingExpression(ComboBox.TextProperty).UpdateTarget();
                // Reloads the grid from the target's new pairs, replacing any unsaved rows for
                // that entry.
                PropertyDataGrid.DataContext = LoadPropertyData(pnpClassMapW);
            }
            catch (Exception)
            {
                // Dont rethrow   
            }
        }

        private void datagrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            GridPropertyPair ro = (GridPropertyPair)e.Row.Item;
            // The list is created on the first edit and reset to null by SavePropertyPairs. Each
            // row is recorded once, however many of its cells are edited.
            if (this.m_PropertyPairChanged == null) { this.m_PropertyPairChanged = new List<GridPropertyPair>(); }
            if (!m_PropertyPairChanged.Contains(ro))
            {
                m_PropertyPairChanged.Add(ro);
            }
        }

        /// <summary>
        /// One BindingList is reused as the grid source for every class map.
        /// </summary>
        BindingList<GridPropertyPair> m_PropertyDataContext;
        /// <summary>
        /// Rows whose cell edits ended since the last save, used to pick up rows that were not
        /// loaded from the map.
        /// </summary>
        List<GridPropertyPair> m_PropertyPairChanged;
        ClassMappingDataContext m_cmDataContext;
     }
}
