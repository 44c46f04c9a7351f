/*
 * Edits a list of class maps, each holding property pairs that link an internal property name to
 * an external one, with the class names in a list box and the selected class's pairs in a data
 * grid. The grid shows GridPropertyPair copies, not the map's own pairs. Edits are written back to
 * the class map when the selection leaves it, when pairs are pasted, or when Save is called.
 * m_PropertyPairChanged collects edited rows between those write-backs. The grid is also reloaded
 * after any paste. Class-level operations (add, remove, move, copy details) go through the
 * ClassMappingDataContext, and the clipboard carries class names and property pairs under custom
 * formats.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Std;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.Common;
using System.Collections.Generic;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using Autodesk.ProcessPower.Logging;
using System.ComponentModel;
using Autodesk.ProcessPower.PnPUtilities;
using System.Collections;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI

{
    /// <summary>
    /// Interaction logic for SpecMigration_EditUtilityMapping.xaml
    /// </summary>
    public partial class SpecMigration_EditUtilityMapping : UserControl
    {
        #region private vars
        /// <summary>
        /// Data context of the whole control; class-level changes and the final UpdateDataContext
        /// all go through it.
        /// </summary>
        private ClassMappingDataContext m_cmDataContext = null;
        /// <summary>
        /// One list instance is reused for every class: LoadPropertyData clears and refills it, so
        /// the grid's DataContext always ends up as this same object.
        /// </summary>
        private BindingList<GridPropertyPair> m_PropertyDataContext;
        /// <summary>
        /// Grid rows whose cell edit has ended since the last write-back; null until the first edit
        /// and set back to null by SavePropertyPairs.
        /// </summary>
        private List<GridPropertyPair> m_PropertyPairChanged;
        
        #endregion

        #region Constructors
        /// <summary>
        /// InitializeComponent runs first so the XAML-named controls exist before the data context
        /// is attached.
        /// </summary>
        public SpecMigration_EditUtilityMapping( PnPMap baseMap )
        {
            this.InitializeComponent();
            ExtraInitializeComponent(baseMap);
        }

        #endregion


        #region ComponentModel initialization

        /// <summary>
        /// The property list starts empty; the grid gets it as DataContext only when a class is
        /// selected.
        /// </summary>
        private void ExtraInitializeComponent( PnPMap baseMap )
        {
            //Create the data context to allow the window to display
            m_cmDataContext = new ClassMappingDataContext( baseMap );

            this.DataContext = m_cmDataContext;

            m_PropertyDataContext = new BindingList<GridPropertyPair>();

        }
        #endregion

        #region ClassName listbox event handers

        #region Loaded

        private void UserControl_Loaded( object sender, EventArgs args )
        {
            
            
        }

        #endregion
        #region Selection Changed

        /// <summary>
        /// The class being left is saved before the new one is loaded, because both use the shared
        /// list; loading first would clear it and save the old class with no pairs.
        /// </summary>
        private void ClassNamesListBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            foreach( PnPClassMapWrapper rItem in e.RemovedItems )
                SavePropertyPairs( rItem );

            // When the selection becomes null, as after removing the last item, the grid keeps
            // whatever DataContext it had.
            PnPClassMapWrapper pnpClassMapW = ClassNamesListBox.SelectedValue as PnPClassMapWrapper;
            if ( pnpClassMapW != null )
            {
                // Reassigning the DataContext is what makes the grid show the refilled rows.
                PropertyDataGrid.DataContext = LoadPropertyData( pnpClassMapW );
            }
            
        }

        /// <summary>
        /// Rows built here are flagged Existing, which SavePropertyPairs uses to tell rows loaded
        /// from the map apart from rows added in the grid. Null entries in the collection are
        /// skipped.
        /// </summary>
        private BindingList<GridPropertyPair> LoadPropertyData( PnPClassMapWrapper current_pnpClassMapW )
        {
            m_PropertyDataContext.Clear();
            foreach ( PnPPropertyPair pair in current_pnpClassMapW.PropertyPairCollection )
            {
                if ( pair != null )
                {
                    GridPropertyPair curPair = new GridPropertyPair()
                    {
                        Value1 = pair.Name,
                        Value2 = pair.ExternalPropertyName,
                        Existing = true
                    };

                    m_PropertyDataContext.Add( curPair );
                }
            }
            // Returns the shared field, not a new list, so callers and the grid all see the same
            // rows.
            return m_PropertyDataContext;
        }
        #endregion
        #region buttons
        private void AddButton_Click( object sender, RoutedEventArgs e )
        {
            //Check if text has been added to control
            if ( String.IsNullOrEmpty( ClassNameWTextbox.InputText ) )
            {
                // An empty name stops here; a non-unique name stops at the next check, and in both
                // cases nothing is added.
                MessageBox.Show( Properties.Resources.IDS_SMM_ENTERVALIDNAME );
            }
            else
            {
                //Check if the name given is actually unique
                if ( !m_cmDataContext.IsClassNameUnique( ClassNameWTextbox.InputText ) )
                    MessageBox.Show( Properties.Resources.IDS_SMM_ENTERUNIQUENAME );
                else
                {
                    //names are valid so continue with adding the new classname element
                    PnPClassMapWrapper rnewCmW = new PnPClassMapWrapper();
                    rnewCmW.Name = ClassNameWTextbox.InputText;
                    // The wrapper is added before being made the selected class map.
                    m_cmDataContext.AddClassMap( rnewCmW );
                                       //put the new class map as the selected class map so that the prop mappings may be edited
                    m_cmDataContext.SelectedClassMap = rnewCmW;
                    //brings the new class name into view so that property mappings may be added immediately
                    this.ClassNamesListBox.ScrollIntoView( rnewCmW );
                    //clear the inputed name as not needed anymore
                    ClassNameWTextbox.ClearInputText();
                    
                }
            }
        }

        /// <summary>
        /// The index is read before removal because the item after the removed one shifts into it.
        /// Example: five items, remove index 2, four remain and 4 &gt; 2, so the former index 3 is
        /// selected. Removing index 4 leaves four items, 4 &gt; 4 fails, and this code selects
        /// nothing.
        /// </summary>
        private void RemoveButton_Click( object sender, RoutedEventArgs e )
        {
            //fetch the selected index and later use this to iterate to next item if this not last item.
            //fetch selecte value class
            int current_SelectedIndex = this.ClassNamesListBox.SelectedIndex;
            PnPClassMapWrapper current_SelectedClass = this.ClassNamesListBox.SelectedValue as PnPClassMapWrapper;
            if ( current_SelectedClass == null ) return;
            //ask datacontext to delete it from the list
            m_cmDataContext.RemoveClassMap( current_SelectedClass );
            //if an item now sits at the removed item's index, select it
            if ( this.ClassNamesListBox.Items.Count > current_SelectedIndex)
            {
                this.ClassNamesListBox.SelectedIndex = current_SelectedIndex;
                this.ClassNamesListBox.ScrollIntoView( this.ClassNamesListBox.Items[current_SelectedIndex] );
            }

        }

        #endregion

        #region Context Menu functions

        private void CM_CopyTag_Click( object sender, RoutedEventArgs e )
        {
            CopyClass();
        }

        private void CM_PasteTag_Click( object sender, RoutedEventArgs e )
        {
            PasteClass();
        }

        /// <summary>
        /// Every item is enabled first and then disabled case by case, so state from the previous
        /// opening never carries over.
        /// </summary>
        private void ClassNamesListBox_ContextMenuOpening( object sender, ContextMenuEventArgs e )
        {
            //Initialize controles to be able to be selected.
            this.CM_PasteTag.IsEnabled = true;
            // With an empty list SelectedIndex is -1 and Items.Count - 1 is also -1, so Move Down
            // is disabled while Move Up stays enabled.
            this.CM_MoveUp.IsEnabled = true;
            this.CM_MoveDown.IsEnabled = true;
            //check if the clipboard is empy, if yes disable the paste tags function.
            if ( string.IsNullOrEmpty( Clipboard.GetData( "PnPClassMapWrapperName" ) as string ) )
                this.CM_PasteTag.IsEnabled = false;
            //check if the selected class is the first if yes disable the move up function.
            if ( this.ClassNamesListBox.SelectedIndex == 0 )
                this.CM_MoveUp.IsEnabled = false;
            //check if the selected class is the last if yes disable the move down function.
            if ( this.ClassNamesListBox.SelectedIndex == this.ClassNamesListBox.Items.Count - 1 )
                this.CM_MoveDown.IsEnabled = false;
        }

        /// <summary>
        /// OemMinus or numpad Add moves the selected class map up; OemPlus or numpad Subtract moves
        /// it down. Ctrl must be the only modifier for copy and paste, so Ctrl+Shift+C does not
        /// match.
        /// </summary>
        private void ClassNamesListBox_KeyDown( object sender, KeyEventArgs e )
        {
            // Move Classmap up
            if ( e.Key == Key.OemMinus || e.Key == Key.Add )
            {
                //ask datacontext to  move it up
                m_cmDataContext.MoveUp();
                
                //keep the moved item visible
                this.ClassNamesListBox.ScrollIntoView( this.ClassNamesListBox.SelectedItem );
                return;
            }
            // Move Classmap down
            else if ( e.Key == Key.OemPlus || e.Key == Key.Subtract )
            {
                //ask datacontext to  move it down
                m_cmDataContext.MoveDown();

                //keep the moved item visible
                this.ClassNamesListBox.ScrollIntoView( this.ClassNamesListBox.SelectedItem );
                return;
            }
            else if ( e.Key == Key.C && e.KeyboardDevice.Modifiers == ModifierKeys.Control )
            {
                CopyClass();
                return;
            }
            else if ( e.Key == Key.V && e.KeyboardDevice.Modifiers == ModifierKeys.Control )
            {
                PasteClass();
                return;
            }
        }

        private void CM_MoveUp_Click( object sender, RoutedEventArgs e )
        {
            m_cmDataContext.MoveUp();
        }

        private void CM_MoveDown_Click( object sender, RoutedEventArgs e )
        {
            m_cmDataContext.MoveDown();
        }

        //*************************************************************************************//
        //***********************************Copy, Paste***************************************//
        //*************************************************************************************//

        private void SavePropertyPairs( int iIndex )
        {
            // The index is only range-checked; the class actually saved is the list box's current
            // selected value. Any exception is swallowed.
            try
            {

                if ( iIndex < 0 || iIndex >= ClassNamesListBox.Items.Count )
                    return; // an item may have just been deleted.

                PnPClassMapWrapper pnpClassMapW = ClassNamesListBox.SelectedValue as PnPClassMapWrapper;
                if ( pnpClassMapW == null )
                    return; // an item may have just been deleted.
                SavePropertyPairs( pnpClassMapW );
            }
            catch
            {
            }
        }

        private void SavePropertyPairs( PnPClassMapWrapper pnpClassMapW )
        {
            try
            {
                // Commits a cell still in edit so its value reaches the bound row before the rows
                // are read.
                PropertyDataGrid.CommitEdit();
                // The map's pairs are rebuilt from the grid, so pairs deleted in the grid
                // disappear from the map.
                pnpClassMapW.PropertyPairCollection.Clear();

                BindingList<GridPropertyPair> gridPairs = PropertyDataGrid.DataContext as BindingList<GridPropertyPair>;
                foreach ( GridPropertyPair pair in gridPairs )
                {
                    // A row with either value null is not saved in this loop.
                    if ( pair.Value1 != null && pair.Value2 != null )
                    {
                        PnPPropertyPair newPair = new PnPPropertyPair();
                        newPair.Name = pair.Value1;
                        newPair.ExternalPropertyName = pair.Value2;
                        // Every pair written back has SyncExtProperty set to true, whatever it was
                        // before loading.
                        newPair.SyncExtProperty = true;

                        //Check if the internal property value is unique 
                        if( !pnpClassMapW.PropertyPairCollection.Contains( newPair.Name ) )
                            pnpClassMapW.PropertyPairCollection.Add( newPair );
                    }
                }
                // Edited rows still in the grid that were not loaded from the map are added again here. The Contains
                // check keeps this from duplicating a Name that the loop above already added.
                if (m_PropertyPairChanged != null)
                {
                    for ( int x = 0; x < m_PropertyPairChanged.Count; x++ )
                    {
                        GridPropertyPair pair = m_PropertyPairChanged[x];
                        // Rows that were edited and then deleted from the grid fail the gridPairs
                        // check and are not saved.
                        if ( !pair.Existing && gridPairs.Contains( pair ) )
                        {
                            PnPPropertyPair newPair = new PnPPropertyPair();
                            newPair.Name = pair.Value1;
                            newPair.ExternalPropertyName = pair.Value2;
                            newPair.SyncExtProperty = true;

                            if ( !pnpClassMapW.PropertyPairCollection.Contains( newPair.Name ) )
                                pnpClassMapW.PropertyPairCollection.Add( newPair );
                        }
                    }
                }
                // Cleared so edits recorded from now on belong to the next class loaded.
                m_PropertyPairChanged = null;
                

            }
            catch ( Exception )
            {
            }

        }

        /// <summary>
        /// Public entry point that flushes the grid for the selected class and then updates the
        /// data context, in that order, so the update includes the last grid edits.
        /// </summary>
        public void Save()
        {
            SavePropertyPairs( ClassNamesListBox.SelectedValue as PnPClassMapWrapper );

            m_cmDataContext.UpdateDataContext();
        }

        /// <summary>
        /// Only the class name goes on the clipboard. The clipboard is cleared first, so with no
        /// selection it ends up empty and Paste is disabled the next time the menu opens.
        /// </summary>
        private void CopyClass()
        {
            try
            {
                Clipboard.Clear();

                PnPClassMapWrapper current_pnpClassMapW = ClassNamesListBox.SelectedValue as PnPClassMapWrapper;
                if ( current_pnpClassMapW == null ) return;

                Clipboard.SetData( "PnPClassMapWrapperName", current_pnpClassMapW.Name );
            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// Copies details from the class named on the clipboard to the selected class by name, then
        /// reloads the grid so it shows the selected class's pairs afterwards.
        /// </summary>
        private void PasteClass()
        {
            try
            {
                string data = Clipboard.GetData( "PnPClassMapWrapperName" ) as string;

                PnPClassMapWrapper current_pnpClassMapW = ClassNamesListBox.SelectedValue as PnPClassMapWrapper;
                if ( current_pnpClassMapW == null ) return;

                m_cmDataContext.CopyDetailsOver( data, current_pnpClassMapW.Name );

                PropertyDataGrid.DataContext = LoadPropertyData( current_pnpClassMapW );
            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// The selected grid rows are converted to PnPPropertyPair objects, with SyncExtProperty
        /// set, and placed in an ArrayList under the "PropertyPairCollection" format.
        /// </summary>
        private void CopyPropertyPairs()
        {
            try
            {
                Clipboard.Clear();

                ArrayList arr = new ArrayList();
                foreach ( GridPropertyPair pairitem in PropertyDataGrid.SelectedItems )
                {
                    PnPPropertyPair pair = new PnPPropertyPair();
                    pair.Name = pairitem.Value1;
                    pair.ExternalPropertyName = pairitem.Value2;
                    pair.SyncExtProperty = true;
                    arr.Add( pair );
                }

                Clipboard.SetData( "PropertyPairCollection", arr );
            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// Current grid edits are saved before the pasted pairs are merged, because the reload at
        /// the end rebuilds the grid from the map. A pasted pair is added only when its Name is not
        /// already in the collection. Example: class holds A and B, clipboard holds A and C; C is
        /// added and the existing A is kept.
        /// </summary>
        private void PastePropertyPairs()
        {
            try
            {
                if ( Clipboard.ContainsData( "PropertyPairCollection" ) )
                {
                    ArrayList arr = Clipboard.GetData( "PropertyPairCollection" ) as ArrayList;
                    if ( arr != null && arr.Count > 0 )
                    {
                        PnPClassMapWrapper current_pnpClassMapW = ClassNamesListBox.SelectedValue as PnPClassMapWrapper;
                        if ( current_pnpClassMapW == null ) return;

                        SavePropertyPairs( current_pnpClassMapW );

                        foreach ( PnPPropertyPair pair in arr )
                        {
                            if ( !current_pnpClassMapW.PropertyPairCollection.Contains( pair.Name ) )
                                current_pnpClassMapW.PropertyPairCollection.Add( pair );
                        }

                        //Reset the Grid
                        PropertyDataGrid.DataContext = LoadPropertyData( current_pnpClassMapW );
                    }
                }
            }
            catch ( Exception )
            {
            }
        }

        #endregion
        #endregion

        #region DataGrid

        /// <summary>
        /// A row edited several times is listed once, so SavePropertyPairs considers it only once.
        /// </summary>
        private void datagrid_CellEditEnding( object sender, DataGridCellEditEndingEventArgs e )
        {
            GridPropertyPair pair = ((GridPropertyPair) e.Row.Item);
            if (m_PropertyPairChanged == null)
                m_PropertyPairChanged = new List<GridPropertyPair>();
            
            if( !m_PropertyPairChanged.Contains( pair ) )
                m_PropertyPairChanged.Add( pair );

        }

        /// <summary>
        /// e.Handled is left false, so after the copy or paste here the key still travels on to the
        /// grid.
        /// </summary>
        private void datagrid_PreviewKeyDown( object sender, KeyEventArgs e )
        {
            if ( e.Key == Key.C && e.KeyboardDevice.Modifiers == ModifierKeys.Control )
            {
                CopyPropertyPairs();
                return;
            }
            else if ( e.Key == Key.V && e.KeyboardDevice.Modifiers == ModifierKeys.Control )
            {
                PastePropertyPairs();
                return;
            }
        }

        #endregion


    }
}
