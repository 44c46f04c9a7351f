using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using PnP3dPlantEditCtrl;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using System.Collections.Generic;
using PnPLogging;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for EditPartsDlg.xaml
    /// </summary>
    public partial class EditPartsDlg : Window
    {
        private static string s_cfoUndoMarker = "Open CatalogPropertyEditor";
        private static string s_sfoUndoMarker = "Open SpecPropertyEditor";

        private SpecFileObject m_SpecFileObject = null;
        private CatalogFileObject m_CatalogFile = null;
        private EditProperties m_EditProperties;
        private EditPartsList m_EditPartsList;
        private ManageSizes m_ManageSizes;
        private PartFamilyWrapper m_PartFamilyWrapper = null;

        private SnCManager m_SnCManager = null;

        /// <summary>
        /// If currently editing spec property. 
        /// </summary>
        private bool IsSpecPropertyEditor
        {
            get
            {
                // The spec constructor sets this title and the catalog constructor sets a
                // different one, so the title is the only record of which file object this dialog
                // edits; changing either title text breaks every branch that uses this property.
                return Title == Properties.Resources.IDS_PROPERTY_EDITOR_SPEC ? true : false;
            }
        }

        public EditPartsDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Spec mode: only m_SpecFileObject is set and m_CatalogFile stays null, so catalog-only
        /// members such as PreCloseCFO must not be called in this mode.
        /// </summary>
        public EditPartsDlg(SnCManager sncManager, SpecFileObject FileObject, PartFamilyWrapper pfw,
                            Dictionary<string, CatalogFileObject> CatalogFileObjects,
                            Dictionary<string, BlockInfo> currentBlockInfoDic, FamilyType domain,
                            Dictionary<string, List<string>> comboSrc = null)
        {
            InitializeComponent();

            // Title must be set before any code reads IsSpecPropertyEditor.
            Title = Properties.Resources.IDS_PROPERTY_EDITOR_SPEC;
            InitCommonComponent(sncManager);

            ExtraInitializeComponent(FileObject, pfw, CatalogFileObjects, currentBlockInfoDic, domain, comboSrc);
        }

        /// <summary>
        /// Catalog mode: only m_CatalogFile is set and m_SpecFileObject stays null.
        /// </summary>
        public EditPartsDlg(SnCManager sncManager, CatalogFileObject FileObject, PartFamily pf,
                            Dictionary<string, BlockInfo> currentBlockInfoDic, FamilyType domain,
                             Dictionary<string, List<string>> comboSrc = null)
        {
            InitializeComponent();

            Title = Properties.Resources.IDS_PROPERTY_EDITOR_CATALOG;
            InitCommonComponent(sncManager);

            ExtraInitializeComponent(FileObject, pf, currentBlockInfoDic, domain, comboSrc);

        }

        private void InitCommonComponent(SnCManager sncManager)
        {
            m_SnCManager = sncManager;

            // Both editing constructors register the window with the tracker; the parameterless
            // constructor does not.
            Services.Tracker.Track(this);
        }

        /// <summary>
        /// Uncheck max and min button when window is loaded
        /// and add the undo marker
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="args"></param>
        void Window_Loaded(object Sender, EventArgs args)
        {
            // Loaded runs after a constructor has set the file object, so the undo mark sits
            // before any user edit; PreCloseCFO and PreCloseSFO undo back to this mark.
            Helper.DisableMaxmizeAndMinimizBox(this);

            if (IsSpecPropertyEditor)
            {
                AddUndoMarker(m_SpecFileObject);
            }
            else
            {
                AddUndoMarker(m_CatalogFile);
            }
        }

        /// <summary>
        /// AutoAccept is turned off before the start mark is written, so later repository changes
        /// stay undoable back to that mark.
        /// </summary>
        private void AddUndoMarker(CatalogFileObject cfo)
        {
            // disable AutoAccept
            cfo.PartsRepository.AutoAccept = false;
            cfo.UndoRecorder.WriteStartMark(s_cfoUndoMarker);
        }

        private void AddUndoMarker(SpecFileObject sfo)
        {
            // disable AutoAccept
            sfo.PartsRepository.AutoAccept = false;
            sfo.UndoRecorder.WriteStartMark(s_sfoUndoMarker);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void ExtraInitializeComponent(SpecFileObject SpecFileObject, PartFamilyWrapper pfw,
                                             Dictionary<string, CatalogFileObject> CatalogFileObjects,
                                             Dictionary<string, BlockInfo> currentBlockInfoDic, FamilyType domain,
                                             Dictionary<string, List<string>> comboSrc = null)
        {
            this.Icon = HelperUtils.loadIcon(Resourses.SEAppIco);

            m_SpecFileObject = SpecFileObject;

            //On opening property editor after copy/paste of parts in new spec catalog is crashing
            //PartFamily is not available in new catalog

            var catalogFileObject = FetchReferencedCatalog(pfw.Parts, CatalogFileObjects);
            PartFamily pf = new PartFamily(m_SpecFileObject, pfw.PartFamily.PartType, pfw.PartFamily.PartFamilyGUID);
            m_PartFamilyWrapper = new PartFamilyWrapper(pf);

            m_EditProperties = new EditProperties(m_SpecFileObject, m_PartFamilyWrapper, this);
            m_EditPartsList = new EditPartsList(m_SpecFileObject, m_SnCManager, m_PartFamilyWrapper, catalogFileObject, comboSrc);
            m_ManageSizes = new ManageSizes(m_SpecFileObject, m_PartFamilyWrapper, m_SnCManager, currentBlockInfoDic, domain, catalogFileObject, true);
            m_ManageSizes.ParentWindow = this;

            m_EditProperties.SelectedParts = m_PartFamilyWrapper.Parts;

            this.Content_Grid.Children.Add(m_EditProperties);
            this.Content_Grid.Children.Add(m_EditPartsList);
            this.Content_Grid.Children.Add(m_ManageSizes);
        }

        public void ExtraInitializeComponent(CatalogFileObject FileObject, PartFamily pf, Dictionary<string, BlockInfo> currentBlockInfoDic, FamilyType domain, Dictionary<string, List<string>> comboSrc = null)
        {
            this.Icon = HelperUtils.loadIcon(Resourses.SEAppIco);

            m_CatalogFile = FileObject;
            PartFamily pf2 = new PartFamily(m_CatalogFile, pf.PartType, pf.PartFamilyGUID);
            m_PartFamilyWrapper = new PartFamilyWrapper(pf2);

            m_EditProperties = new EditProperties(m_CatalogFile, m_PartFamilyWrapper, this);
            m_EditPartsList = new EditPartsList(m_CatalogFile, m_SnCManager, m_PartFamilyWrapper, comboSrc);
            m_ManageSizes = new ManageSizes(m_CatalogFile, m_PartFamilyWrapper, m_SnCManager, currentBlockInfoDic, domain, false);
            m_ManageSizes.ParentWindow = this;

            m_EditProperties.SelectedParts = m_PartFamilyWrapper.Parts;

            this.Content_Grid.Children.Add(m_EditProperties);
            this.Content_Grid.Children.Add(m_EditPartsList);
            this.Content_Grid.Children.Add(m_ManageSizes);
        }

        /// <summary>
        /// Returns the first catalog in dictionary order whose repository holds a part with the
        /// class name and family id of the first selected part, or null if none matches or if the
        /// first entry is null.
        /// </summary>
        CatalogFileObject FetchReferencedCatalog(PartCollection SelectedParts, Dictionary<string, CatalogFileObject> CatalogFileObjects)
        {
            // Only the first part is inspected, and the collection is indexed before any check;
            // the null test below covers only a null entry.
            var part = SelectedParts[0];
            if (part == null)
            {
                return null; // no parts selected => don't need catalog file
            }

            //Both catalog class name and catalog family Id are of interest
            string partType = part.PartType;
            string tempIL7_catalogClassName = PartHelper.GetPartCatalogClassName(part, partType);
            string tempIL7_catalogFamilyId = PartHelper.GetPartCatalogFamilyId(part);

            //Now finding the referenced catalog from the available list which has the tempIL7_catalogClassName and tempIL7_catalogFamilyId
            CatalogFileObject retCatalogFile = null;

            foreach (var kvPair in CatalogFileObjects)
            {
                var cfo = kvPair.Value;
                // The ?. skips null dictionary values; it guards only cfo, not PartsRepository or
                // the query result.
                if (cfo?.PartsRepository.SelectPartsByFamilyGuid(tempIL7_catalogClassName,
                        tempIL7_catalogFamilyId).NextPart() != null)
                {
                    retCatalogFile = cfo;
                    break;
                }
            }

            return retCatalogFile;
        }

        /// <summary>
        /// Call this function when this window is called from ManagePartsWindow to undo all the changes made in the CFO when the window was opened when it is closed without saving
        /// </summary>
        public void PreCloseCFO()
        {
            using (var uLogger = new UnifiedLogger())
            {
                // Redo recording is off during the rollback and the previous setting is restored
                // in finally, even when Undo throws.
                bool prevVal = m_CatalogFile.UndoRecorder.EnableRedoRecording(false);   // we don't need to redo this change
                try
                {
                    //Undo it to go back to the state as is when this window was opened.                
                    m_CatalogFile.UndoRecorder.Undo(s_cfoUndoMarker);
                }
                catch (Exception exp)
                {
                    // An undo failure is logged and not rethrown, so closing goes ahead.
                    uLogger.Error = exp;
                }
                finally
                {
                    m_CatalogFile.UndoRecorder.EnableRedoRecording(prevVal);
                }
            }
        }

        /// <summary>
        /// Call this function when this window is called from ManagePartsWindow to undo all the changes made in the SFO when the window was opened when it is closed without saving
        /// </summary>
        public void PreCloseSFO()
        {
            using (var uLogger = new UnifiedLogger())
            {
                bool prevVal = m_SpecFileObject.UndoRecorder.EnableRedoRecording(false);   // we don't need to redo this change
                try
                {
                    //Undo it to go back to the state as is when this window was opened.                
                    m_SpecFileObject.UndoRecorder.Undo(s_sfoUndoMarker);
                }
                catch (Exception exp)
                {
                    uLogger.Error = exp;
                }
                finally
                {
                    m_SpecFileObject.UndoRecorder.EnableRedoRecording(prevVal);
                }
            }
        }

        /// <summary>
        /// A failed save returns early and keeps the dialog open with its edits; an unmodified
        /// family closes without saving.
        /// </summary>
        void OKButton_Clicked(object sender, RoutedEventArgs e)
        {
            //If property is changed save them, otherwise auto close
            if (m_PartFamilyWrapper.IsModified)
            {
                //Save the properties 
                if (!ApplySave()) return; //if failure, don't close the dialog
            }

            //Ctrl+Z on spec property editor is deleting the parts.
            else if (IsSpecPropertyEditor)
            {
                //EditPartsDlg save delete the parts from commoncatalog of sfo, events need to raise to update the thumb list
                ObjectData od = new ObjectData(m_PartFamilyWrapper.PartFamily.PartFamilyGUID, null);
                // In spec mode the parts preview is refreshed even when nothing was saved.
                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.RefreshPartsPreview, od));
            }

            this.Close();
        }

        void CancelButton_Clicked(object sender, RoutedEventArgs e)
        {
            using (var uLogger = new UnifiedLogger())
            {
                try
                {
                    // Setting DialogResult throws when the window was not opened with ShowDialog;
                    // the catch logs this and the window may then stay open.
                    DialogResult = false;
                    this.Close();
                }
                catch (Exception exp)
                {
                    uLogger.Error = exp;
                }
            }
        }

        /// <summary>
        /// Just apply the parameters
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ApplyButton_Clicked(object sender, RoutedEventArgs e)
        {
            //Only apply changes if property is changed
            if (m_PartFamilyWrapper.IsModified)
            {
                // Apply passes fresh = true and ignores the result; the dialog stays open either
                // way.
                ApplySave(true);
            }
        }

        /// <summary>
        /// Apply save parameters
        /// </summary>
        bool ApplySave(bool fresh = false)
        {
            List<string> depList = null;
            List<string> sizeList = null;

            // Both tabs are validated before anything is written, so an invalid tab saves nothing.
            if (!m_ManageSizes.IsPropertiesValid() || !m_EditPartsList.IsPropertiesValid())
            {
                Helper.ShowPropertyInvalidWarning(this);
                //Invalid, save unsuccessful
                return false;
            }

            //Property tab should be always editable
            (depList, sizeList) = m_EditProperties.Save(fresh);

            if (m_ManageSizes != null)
            {
                //Save the list of size
                m_ManageSizes.Save(fresh);
            }
            //Save the list of parts
            m_EditPartsList.Save(fresh, depList, sizeList);

            // Cleared only after every save has run, so OK after a successful Apply closes without
            // saving again.
            m_PartFamilyWrapper.IsModified = false;

            // Now we need to refresh the old dialog box so the same values appear when it's being loaded
            RaiseRefreshMainUIEvent();

            return true;
        }

        /// <summary>
        /// Handle help botton click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HelpButton_Clicked(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        private void InvokeHelp()
        {
            // Index 0 is the parts list tab; the sizes and properties tabs share one help topic.
            if (IsSpecPropertyEditor)
            {
                //depends on the active tab to determin which Help to load
                if (MainTabControl.SelectedIndex == 0)
                    HelpHookup.InvokeHelp("EditPartsDialogPartListDialog");
                else
                    HelpHookup.InvokeHelp("EditPartsDialogEditPropertiesDialog");
            }
            else
            {
                HelpHookup.InvokeHelp("ModifyCatalogPropertiesDialog");
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                InvokeHelp();
            }
        }

        /// <summary>
        /// Show the specified tabcontrol tab
        /// </summary>
        /// <param name="index"></param>
        public void ShowTabByIndex(int index = 0)
        {
            // Only indexes 0 to 2, the three tabs, are valid; anything else shows tab 0. For
            // example, 3 and -1 both select the parts list.
            if (index < 0 || index > 2)
            {
                index = 0;
            }
            MainTabControl.SelectedIndex = index;
        }

        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabItem selectedTab = MainTabControl.SelectedItem as TabItem;

            // Exactly one editor is visible per tab; any tab other than properties or parts list
            // shows the sizes editor.
            if (selectedTab == ManagePropsTab)
            {
                m_EditProperties.Visibility = Visibility.Visible;
                m_EditPartsList.Visibility = Visibility.Collapsed;
                m_ManageSizes.Visibility = Visibility.Collapsed;
                // Fields are cleared on every switch to the properties tab.
                m_EditProperties.ClearFields();    // wilst this is active, don't show the catalog items
            }
            else if (selectedTab == PartListTab)
            {
                m_EditProperties.Visibility = Visibility.Collapsed;
                m_EditPartsList.Visibility = Visibility.Visible;
                m_ManageSizes.Visibility = Visibility.Collapsed;
            }
            else
            {
                m_EditProperties.Visibility = Visibility.Collapsed;
                m_EditPartsList.Visibility = Visibility.Collapsed;
                m_ManageSizes.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Raises an event to update the main UI with the changes made here
        /// </summary>
        private void RaiseRefreshMainUIEvent()
        {
            RootEventArgsData eventArgs = new RootEventArgsData();

            if (IsSpecPropertyEditor)
            {
                //RefreshSpecWindow event will update Spec Browser Dialog, Filter window & Propery browser
                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.RefreshSpecWindow, eventArgs));
            }
            else
            {
                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.RefreshSearchDialog, eventArgs));
                // The backup event carries the catalog file name, so this branch needs
                // m_CatalogFile, which only catalog mode sets.
                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.BackupCatalog, new StringData(m_CatalogFile.FileName)));

                // Refresh CatalogComboBox in case new rows were added in ManageSizes
                if (m_PartFamilyWrapper != null && m_PartFamilyWrapper.Parts != null && m_PartFamilyWrapper.Parts.Count == 0)
                {
                    m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.NewCatalogPartsListItemActivated, eventArgs));
                }
            }
        }

        /// <summary>
        /// Tab expander is selected, validate the current selected tab content.
        /// If invalid, warn.
        /// If valid, switch.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Tab_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var senderTab = sender as TabItem;
            // Clicks on the selected tab, or from a non-TabItem sender, neither validate nor warn.
            if (senderTab == null || senderTab == MainTabControl.SelectedItem)
            {
                return;
            }

            bool allPropsValid = true;
            if (MainTabControl.SelectedItem == this.PartListTab)
            {
                // Focusing the current cell first makes a pending cell edit count in the check
                // that follows.
                m_EditPartsList.FocusCurrentCell();
                allPropsValid = m_EditPartsList.IsPropertiesValid();
            }
            else if (MainTabControl.SelectedItem == this.ManageSizesTab)
            {
                m_ManageSizes.FocusCurrentCell();
                allPropsValid = m_ManageSizes.IsPropertiesValid();
            }
            if (!allPropsValid)
            {
                Helper.ShowPropertyInvalidWarning(this);
                // Marking the event handled stops the tab switch, so the user stays on the invalid
                // tab.
                e.Handled = true;
            }
        }
    }
}
