/*
 * Edits catalog builder settings: global build defaults, long-description styles, the template's
 * unit, and per-category part defaults. The constructor fills the combo boxes, then the
 * long-description style lists, then loads the global settings. Selecting a category loads that
 * category's settings table into m_CurrentDataTable, and each control's change or lost-focus
 * handler writes its value straight back into that table's "Property"/"Value" rows. The From/To
 * size combos hold the same diameter list in the same order, so one index means the same size in
 * both. OK copies the check boxes and style names into StaticGlobalSetting and persists them.
 */
using Autodesk.ProcessPower.PartsRepository;
using System;
using System.Collections;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Collections.Generic;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using CatalogBuilderUI.Properties;
using CatalogBuilderUI.Models;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Linq;

namespace CatalogBuilderUI
{
    /// <summary>
    /// Interaction logic for CatalogSettingDlg.xaml
    /// </summary>
    public partial class CatalogSettingDlg : Window
    {
        /// <summary>
        /// Unit used to pick the valid nominal diameter list and to look up the category settings
        /// table; InitUnit and UnitRadio_Checked change it.
        /// </summary>
        private Units m_unit = Units.Imperial;
        /// <summary>
        /// Settings table of the category currently selected; InitCategorySetting reads from it and
        /// every change handler below writes into its "Value" column.
        /// </summary>
        private DataTable m_CurrentDataTable = null;
        /// <summary>
        /// Set while the size combos are being cleared, refilled or loaded from a table, so the
        /// SizeFrom/SizeTo handlers don't write those programmatic selections back into
        /// m_CurrentDataTable.
        /// </summary>
        private bool bSizeRangeInitializing = false;

        public CatalogSettingDlg()
        {
            // The XAML controls must exist before any of the init steps below touch them.
            InitializeComponent();

            this.Icon = HelperUtils.loadIcon(Resourses.CTBAppIcon);
            Title = String.Format(CatalogBuilderUI.Properties.Resources.IDS_CATALOG_SETTING_TITLE, Helper.GetCatalogBuilderName());
            // Runs before InitByGlobalSettings; setting the unit first means the size lists are
            // built from the template's unit.
            InitializeDefaultPropertyComboBoxes();
            // The style lists are filled before InitByGlobalSettings so that the style names it
            // assigns can be matched against existing items.
            InitializeLDComboBox();
            InitByGlobalSettings();
        }

        #region LD settings things
        /// <summary>
        /// Builds the long-description style choices from the style files on disk: each key is a
        /// full file path and each value is that file's name without its extension. Paths are
        /// unique, so Add cannot meet a duplicate key. A missing styles folder yields an empty
        /// dictionary rather than an exception.
        /// </summary>
        public Dictionary<string, string> StylesList
        {
            get
            {
                Dictionary<string, string> stylesDictionary
                         = new Dictionary<string, string>();
                string path = HelperUtils.GetLDStylesPath();
                // No styles folder means no choices; the combos simply show no items.
                if (!Directory.Exists(path))
                {
                    return stylesDictionary;
                }
                string[] files = Directory.GetFiles(path, String.Format("*.{0}", HelperUtils.LongDescStyleFileExt));
                foreach (string s in files)
                {
                    stylesDictionary.Add(s,
                        Path.GetFileNameWithoutExtension(s));
                }
                return stylesDictionary;
            }
        }
        #endregion LD settings things 

        #region Private Function
        private void InitializeDefaultPropertyComboBoxes()
        {
            // Order matters: InitUnit sets m_unit, which InitializeSizeRange uses to choose the
            // diameter list, and categories come last because selecting one loads sizes and end
            // types into combos that must already be filled.
            InitUnit();
            InitGraphicModeComboBox();
            InitializeSizeRange();
            InitEndTypeComboBox();
            InitCategoryComboBox();
        }

        private void InitUnit()
        {
            // Without template settings the defaults stay as they are: m_unit is Imperial and no
            // radio or unit combo entry is chosen here.
            if(CurrentCatalogTemplate.Template.Settings != null)
            {
                // Only the exact string "mm" counts as metric; any other unit value, including
                // empty, falls to Imperial.
                if (CurrentCatalogTemplate.Template.Settings.Unit == "mm")
                {
                    MetricRadio.IsChecked = true;
                    m_unit = Units.Metric;
                    // UnitComboBox index 1 is metric and 0 is imperial; UnitCombo_SelectionChanged
                    // relies on the same mapping.
                    UnitComboBox.SelectedIndex = 1;
                }
                else
                {
                    ImperialRadio.IsChecked = true;
                    m_unit = Units.Imperial;
                    UnitComboBox.SelectedIndex = 0;
                }

                // The shown unit now equals the template's unit, so there is nothing to convert
                // yet.
                ConvertBtn.IsEnabled = false;
            }
        }

        ///<summary>
        ///To add Category ComboBox Items
        ///</summary>
        private void InitCategoryComboBox()
        {
            // The first category is selected by default; selecting it lets the category selection
            // handler load that category's settings.
            int iRow = 0;
            foreach (object s in PropertiesLists.Categories)
            {
                bool bDefault = false;
                if (iRow == 0)
                {
                    bDefault = true;
                }
                ComboBoxItem item = new ComboBoxItem();
                item.Content = s.ToString();
                this.CategoryComboBox.Items.Add(item);
                if (bDefault)
                {
                    // Setting SelectedItem raises the combo's SelectionChanged event.
                    this.CategoryComboBox.SelectedItem = item;
                }
                iRow++;
            }
        }

        /// <summary>
        /// To add GraphicMode ComboBox Items
        /// </summary>
        private void InitGraphicModeComboBox()
        {
            // The three display strings are matched literally elsewhere:
            // UpadateGraphicModeSelectionList hides "Custom (AutoCAD Block)" by its text, and the
            // stored "Graphics" value is one of these strings.
            ComboBoxItem comboBoxItemP3d = new ComboBoxItem();
            comboBoxItemP3d.Content = "Plant 3D Shape";
            GraphicModeCB.Items.Add(comboBoxItemP3d);

            ComboBoxItem comboBoxItemCustomACP3d = new ComboBoxItem();
            comboBoxItemCustomACP3d.Content = "Custom (AutoCAD Block)";
            GraphicModeCB.Items.Add(comboBoxItemCustomACP3d);

            ComboBoxItem comboBoxItemCustomScript = new ComboBoxItem();
            comboBoxItemCustomScript.Content = "Custom (Script Shape)";
            GraphicModeCB.Items.Add(comboBoxItemCustomScript);

            GraphicModeCB.SelectedIndex = 0;
        }




        /// <summary>
        /// To Initialize the Size Range ComboBox
        /// </summary>
        private void InitializeSizeRange()
        {
            // Both size combos receive the same values in the same order, so an index in
            // SizeFromCB points at the same diameter in SizeToCB; UpdateToComboBoxSizeRange
            // depends on this.
            ArrayList diameterIndexs = HelperUtils.GetSortedValidNDList(m_unit);
            // Clearing the lists and setting SelectedIndex both raise selection changes; the flag
            // makes the size handlers return early so they don't store these values.
            bSizeRangeInitializing = true;
            //Fill From/To Size ComboBoxes
            SizeToCB.Items.Clear();
            SizeFromCB.Items.Clear();
            foreach (object s in diameterIndexs)
            {
                //From Size ComboBoxItem
                ComboBoxItem comboBoxItemFrom = new ComboBoxItem();
                comboBoxItemFrom.Content = s;
                this.SizeFromCB.Items.Add(comboBoxItemFrom);

                //To Size ComboBoxItem
                ComboBoxItem comboBoxItemto = new ComboBoxItem();
                comboBoxItemto.Content = s;
                this.SizeToCB.Items.Add(comboBoxItemto);
            }
            // With an empty diameter list no index is set, and both combos stay at -1.
            if (diameterIndexs.Count > 0)
            {
                SizeFromCB.SelectedIndex = 0;
                SizeToCB.SelectedIndex = 0;
            }
            // Selections made after this point are treated as user changes and are written back to
            // the category table.
            bSizeRangeInitializing = false;
        }

        /// <summary>
        /// To initialize end type combox with static list
        /// </summary>
        private void InitEndTypeComboBox()
        {
            // Same pattern as the category combo: the first end type becomes the default
            // selection.
            int iRow = 0;
            foreach (string s in PropertiesLists.EndTypes)
            {
                bool bDefault = false;
                if (iRow == 0)
                {
                    bDefault = true;
                }
                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = s;
                this.EndTypeCB.Items.Add(comboBoxItem);
                if (bDefault)
                {
                    this.EndTypeCB.SelectedItem = comboBoxItem;
                }
                iRow++;
            }
        }
        #endregion Private Function



      
        /// <summary>
        /// Loads the check boxes and long-description style names from the global settings, falling
        /// back to fixed defaults when no global settings exist.
        /// </summary>
        private void InitByGlobalSettings()
        {
            string longdescfamily = string.Empty;
            string longdescsize = string.Empty;

            if (StaticGlobalSetting.GlobalSettingInfo != null)
            {
                // A bool converts implicitly to the nullable IsChecked, so these boxes are always
                // set to checked or unchecked, never indeterminate.
                this.OverrideNewFamilyDefaultValueCheck.IsChecked = StaticGlobalSetting.GlobalSettingInfo.BOverrideDefaultValue;

                this.CreateFamilyLispCheck.IsChecked = StaticGlobalSetting.GlobalSettingInfo.BuildCatalogDefaults.BCreateLispFiles;

                this.AutoCreatLongDescCheck.IsChecked = StaticGlobalSetting.GlobalSettingInfo.BuildCatalogDefaults.BAutoCreateLongDesc;
                
                longdescfamily = StaticGlobalSetting.GlobalSettingInfo.BuildCatalogDefaults.FamilyLongDescStyle;
                longdescsize = StaticGlobalSetting.GlobalSettingInfo.BuildCatalogDefaults.SizeLongDescStyle;
            }
            else
            {
                this.OverrideNewFamilyDefaultValueCheck.IsChecked = false;
                this.CreateFamilyLispCheck.IsChecked = true;
                this.AutoCreatLongDescCheck.IsChecked = false;
                longdescfamily = "Default Part Family Style";
                longdescsize = "Default Part Size Style";
            }

            
            // The style names are matched against the Value (file name) shown in each list, not
            // against the file path held in the Key.
            LDFamilyComboBox.Text = longdescfamily;
            LDSizeComboBox.Text = longdescsize;
        }

        /// <summary>
        /// Persists the global settings. An exception from ToXml is caught and ignored, so
        /// OkBtn_Click goes on to close the dialog with DialogResult true.
        /// </summary>
        private void SaveGlobalSettings()
        {
            try
            {
                StaticGlobalSetting.GlobalSettingInfo.ToXml();
            }
            catch (Exception)
            {

            }
        }

        #region Event Handle
        /// <summary>
        /// A pop-up panel for some advanced sizes and part defaults setting.
        /// </summary>
        private void AdvancedBtn_Click(object sender, RoutedEventArgs e)
        {
            // The advanced dialog gets the dialog's current unit, so it works with the unit chosen
            // by the radio buttons, not necessarily the template's unit.
            AdvancedDefaultSettingsDlg dlg = new AdvancedDefaultSettingsDlg(m_unit);
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void LDStylesButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the long-description style editor; closing it returns here and the style lists
            // are rebuilt.
            LongDescriptionEditorDialog dlg = new LongDescriptionEditorDialog(String.Empty, StartupWindow.DisplayNamesReader);

            // Owned by this dialog's owner rather than by this dialog itself.
            dlg.Owner = this.Owner;
            dlg.ShowDialog();

            // Reloads the styles so files created, renamed or deleted in the editor show up,
            // keeping each current choice when its name still exists.
            InitializeLDComboBox();
        }
        /// <summary>
        /// Rebinds both style combos to a fresh StylesList: each shows the file name (Value) and
        /// yields the file path (Key) as SelectedValue.
        /// </summary>
        private void InitializeLDComboBox()
        {
            Dictionary<string, string> stylesDictionary = this.StylesList;
            // Read before ItemsSource is replaced, since replacing the source drops the current
            // selection.
            string famstylesel = this.LDFamilyComboBox.Text;
            this.LDFamilyComboBox.ItemsSource = stylesDictionary;
            this.LDFamilyComboBox.DisplayMemberPath = "Value";
            this.LDFamilyComboBox.SelectedValuePath = "Key";
            // The old choice is restored only when a file with that display name still exists;
            // e.g. if "Default Part Family Style" was deleted in the editor, the family combo is
            // left without that selection.
            if (!String.IsNullOrEmpty(famstylesel) && stylesDictionary.ContainsValue(famstylesel))
            {
                this.LDFamilyComboBox.Text = famstylesel;
            }

            string sizestylesel = this.LDSizeComboBox.Text;
            this.LDSizeComboBox.ItemsSource = stylesDictionary;
            this.LDSizeComboBox.DisplayMemberPath = "Value";
            this.LDSizeComboBox.SelectedValuePath = "Key";
            if (!String.IsNullOrEmpty(sizestylesel) && stylesDictionary.ContainsValue(sizestylesel))
            {
                this.LDSizeComboBox.Text = sizestylesel;
            }
        }



        /// <summary>
        /// Convert the catalog template to the selected unit
        /// </summary>
        private void ConvertBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only the literal "Imperial" maps to inches; anything else maps to millimetres.
            string change_unit = UnitComboBox.Text.Equals("Imperial") ? HelperUtils.Inch : HelperUtils.MM;
            // Choosing the unit the template already uses changes nothing, so the user is told the
            // units are identical and nothing is converted.
            if (change_unit.Equals(CurrentCatalogTemplate.Template.Settings.Unit))
            {
                MessageBox.Show("Identical Unit");
                return;
            }
            if (MessageBox.Show(CatalogBuilderUI.Properties.Resources.IDS_UNIT_CONVERT_MSG, CatalogBuilderUI.Properties.Resources.IDS_UNIT_CONVERT_DLG_TITLE, MessageBoxButton.OKCancel) != MessageBoxResult.OK) return;

            // The main window saves its pending edits first so that the copy made below includes
            // them.
            CurrentCatalogTemplate.mainWin.SaveBeforeCutover();

            // Conversion runs on a copy, so a failed ConvertUnit leaves the live template
            // unchanged.
            CatalogTemplate changedTemp = new CatalogTemplate();
            changedTemp.CopyInfo(CurrentCatalogTemplate.Template);
            if (changedTemp.ConvertUnit())
            {
                // The main window's size range is reloaded before the converted data is copied
                // into the live template below.
                CurrentCatalogTemplate.mainWin.InitializeSizeRange();   //update CCM's size range combox
                // The live template is cleared, then filled from the converted copy; the object
                // stays the same, so holders of CurrentCatalogTemplate.Template see the new data.
                CurrentCatalogTemplate.Template.Clear();
                CurrentCatalogTemplate.Template.CopyInfo(changedTemp);

                // The selected family is found again in the converted copy by its Guid; if no such
                // family exists, the current family is left as it was.
                FamilyTemplate changedFamily = changedTemp.FindFamily(CurrentCatalogTemplate.CurrentFamily.Guid);
                if (changedFamily != null)
                {
                    CurrentCatalogTemplate.CurrentFamily.DuplicateCopy(changedFamily);   //update current selected family
                }

                MessageBox.Show(CatalogBuilderUI.Properties.Resources.IDS_UNIT_CONVERT_DONE);
            }
            else
            {
                MessageBox.Show(CatalogBuilderUI.Properties.Resources.IDS_UNIT_CONVERT_FAILED);
            }
        }


        /// <summary>
        /// Save changes and exit
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // GetValueOrDefault turns an indeterminate (null) check box into false; the ternary
            // adds nothing beyond that.
            StaticGlobalSetting.GlobalSettingInfo.BOverrideDefaultValue = this.OverrideNewFamilyDefaultValueCheck.IsChecked.GetValueOrDefault() ? true : false;
            StaticGlobalSetting.GlobalSettingInfo.BuildCatalogDefaults.BCreateLispFiles = this.CreateFamilyLispCheck.IsChecked.GetValueOrDefault() ? true : false;
            StaticGlobalSetting.GlobalSettingInfo.BuildCatalogDefaults.BAutoCreateLongDesc = this.AutoCreatLongDescCheck.IsChecked.GetValueOrDefault() ? true : false;
            // The stored style is the display name (file name without extension) taken from the
            // combo text, not the file path.
            StaticGlobalSetting.GlobalSettingInfo.BuildCatalogDefaults.FamilyLongDescStyle = this.LDFamilyComboBox.Text;
            StaticGlobalSetting.GlobalSettingInfo.BuildCatalogDefaults.SizeLongDescStyle = this.LDSizeComboBox.Text;

            this.SaveGlobalSettings();
            // Setting DialogResult ends ShowDialog with true for the caller; Close follows.
            DialogResult = true;
            Close();
        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            HelpHookup.InvokeHelp("catalogbuildersettingsdialog");
        }
        #endregion Event Handle

        /// <summary>
        /// Switching category first adjusts which graphic modes are offered, then loads that
        /// category's stored defaults into the controls.
        /// </summary>
        private void CategoryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboxCategory = sender as ComboBox;
            if (comboxCategory.SelectedItem == null)
            {
                return;
            }
            ComboBoxItem item = comboxCategory.SelectedItem as ComboBoxItem;
            if (null == item)
            {
                return;
            }
            // Content holds the category string that InitCategoryComboBox put there.
            string strValue = (item.Content).ToString();
            UpadateGraphicModeSelectionList(strValue);
            InitCategorySetting(strValue);
        }

        /// <summary>
        /// For "Pipes" and "Fasteners" the AutoCAD block option is collapsed and the other modes
        /// are shown; for every other category all modes are shown. Only visibility changes, so an
        /// already selected mode stays selected.
        /// </summary>
        private void UpadateGraphicModeSelectionList(string category)
        {
            if ("Pipes" == category || "Fasteners" == category)
            {
                foreach (ComboBoxItem item in GraphicModeCB.Items)
                {
                    // Matched by display text, so this string must stay identical to the one added
                    // in InitGraphicModeComboBox.
                    if (item.Content.ToString() == "Custom (AutoCAD Block)")
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        item.Visibility = Visibility.Visible;
                    }
                }

            }
            else
            {
                foreach (ComboBoxItem item in GraphicModeCB.Items)
                {
                    item.Visibility = Visibility.Visible;
                }
            }

        }

        /// <summary>
        /// Populate the editor UI data fields with that from the stored dictionary.
        /// </summary> 
        private void InitCategorySetting(string category)
        {
            // An empty category name, as from a combo with no text, loads nothing.
            if (string.IsNullOrEmpty(category))
            {
                return;
            }
            // Holds off the size handlers while SizeFrom/SizeTo are set from the table, so loading
            // doesn't write values back.
            bSizeRangeInitializing = true;
            // The lookup depends on both category and unit, so changing either one swaps the table
            // that all the change handlers write to.
            m_CurrentDataTable = StaticGlobalSetting.FindCategorySettingTable(category,m_unit);
            //find the corresponding settings and update to the UI controls 
            if (null != m_CurrentDataTable)
            {
                // Rows are matched on the exact, case-sensitive "Property" name; rows with other
                // property names are ignored.
                foreach (System.Data.DataRow setting in m_CurrentDataTable.Rows)
                {
                    if (string.Compare(setting["Property"].ToString(), "Graphics",StringComparison.Ordinal) == 0)
                    {
                        GraphicModeCB.Text = setting["Value"].ToString();
                    }
                    else if (string.Compare(setting["Property"].ToString(), "SizeFrom", StringComparison.Ordinal) == 0)
                    {
                        string strVal = setting["Value"].ToString();
                        // The stored size is a display string; parsing and reformatting it with
                        // ToString gives the text form held by the size combo items, so the Text
                        // assignment can select the matching item.
                        NominalDiameter nd = NominalDiameter.FromDisplayString
                            (NominalDiameterMap.DefaultMap, strVal);
                        string strDiameter = nd.ToString();
                        SizeFromCB.Text = strDiameter;
                    }
                    else if (string.Compare(setting["Property"].ToString(), "SizeTo", StringComparison.Ordinal) == 0)
                    {
                        string strVal = setting["Value"].ToString();
                        NominalDiameter nd = NominalDiameter.FromDisplayString
                            (NominalDiameterMap.DefaultMap, strVal);
                        string strDiameter = nd.ToString();
                        SizeToCB.Text = strDiameter;
                    }
                    else if (string.Compare(setting["Property"].ToString(), "EndType", StringComparison.Ordinal) == 0)
                    {
                        EndTypeCB.Text = setting["Value"].ToString();
                    }
                    else if (string.Compare(setting["Property"].ToString(), "PressureClass", StringComparison.Ordinal) == 0)
                    {
                        PressureClassTB.Text = setting["Value"].ToString();
                    }
                    else if (string.Compare(setting["Property"].ToString(), "Schedule", StringComparison.Ordinal) == 0)
                    {
                        ScheduleTB.Text = setting["Value"].ToString();
                    }
                    else if (string.Compare(setting["Property"].ToString(), "Material", StringComparison.Ordinal) == 0)
                    {
                        MaterialTB.Text = setting["Value"].ToString();
                    }
                    else if (string.Compare(setting["Property"].ToString(), "MaterialCode", StringComparison.Ordinal) == 0)
                    {
                        MaterialCodeTB.Text = setting["Value"].ToString();
                    }
                }
                // Once both sizes are loaded, sizes below the From size are hidden in the To list
                // and the To selection is raised if it lies below From.
                UpdateToComboBoxSizeRange(SizeFromCB.SelectedIndex);
                bSizeRangeInitializing = false;
            }
        }

        private void UnitCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This handler can fire while InitializeComponent is still building the window, before
            // the ConvertBtn field is set; returning then avoids a null reference.
            if (ConvertBtn == null)
            {
                return;
            }

            // Index 0 is Imperial (inches) and index 1 is Metric (millimetres), as set in
            // InitUnit.
            string change_unit = UnitComboBox.SelectedIndex.Equals(0) ? HelperUtils.Inch : HelperUtils.MM;
            // Changing the unit combo only enables or disables Convert; the conversion happens in
            // ConvertBtn_Click.
            SetConvertButtonStatus(change_unit);
        }

        /// <summary>
        /// Convert is enabled only when the chosen unit differs from the template's stored unit,
        /// e.g. template "mm" and the combo on Imperial.
        /// </summary>
        private void SetConvertButtonStatus(string Unit)
        {
            if (Unit.Equals(CurrentCatalogTemplate.Template.Settings.Unit))
            {
                ConvertBtn.IsEnabled = false;
            }
            else
            {
                ConvertBtn.IsEnabled = true;
            }
            
        }

        private void GraphicModeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            ComboBox comboxGM = sender as ComboBox;
            // Changes made before the window is loaded, such as the default selection from
            // InitGraphicModeComboBox, are not written into the table.
            if (!comboxGM.IsLoaded)
            {
                return;
            }
            ComboBoxItem item = comboxGM.SelectedItem as ComboBoxItem;
            if (null == item)
            {
                return;
            }
            string strValue = (item.Content).ToString();
            //find the corresponding settings and update to the dictionary
            foreach (System.Data.DataRow setting in m_CurrentDataTable.Rows)
            {
                if (string.Compare(setting["Property"].ToString(), "Graphics", StringComparison.Ordinal) == 0)
                {
                    setting["Value"] = strValue;
                }
            }
        }


        /// <summary>
        /// When the current selection of SizeFrom is changed,configure the points of the list of SizeTo correspondingly.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SizeFromCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections made by InitializeSizeRange or InitCategorySetting are not user choices
            // and must not be saved.
            if (bSizeRangeInitializing)
            {
                return;
            }
            ComboBox comboSizeFrom = sender as ComboBox;
            if (!comboSizeFrom.IsLoaded)
            {
                return;
            }
            ComboBoxItem item = comboSizeFrom.SelectedItem as ComboBoxItem;
            if (null == item)
            {
                return;
            }
            // The To list is trimmed before the value is saved; if this moves the To selection up,
            // the SizeTo handler stores that new size as well.
            UpdateToComboBoxSizeRange(SizeFromCB.SelectedIndex);
            string strValue = (item.Content).ToString();
            NominalDiameter diameter = default(NominalDiameter);
            foreach (System.Data.DataRow setting in m_CurrentDataTable.Rows)
            {
                if (string.Compare(setting["Property"].ToString(), "SizeFrom", StringComparison.Ordinal) == 0)
                {
                    // The combo text is parsed back to a nominal diameter and stored in
                    // display-string form, the form InitCategorySetting reads back with
                    // FromDisplayString.
                    bool ok = NominalDiameter.TryParse(strValue,NominalDiameterMap.DefaultMap, ref diameter, true);
                    string OutPutDiameter = "";
                    // If parsing fails the stored value becomes an empty string rather than
                    // keeping the old size.
                    if (ok)
                    {
                        OutPutDiameter = diameter.ToDisplayString(NominalDiameterMap.DefaultMap);
                    }
                    setting["Value"] = OutPutDiameter;
                }
            }
        }

        /// <summary>
        /// Update the ListBox of SizeTo with the current Point of SizeFrom.
        /// </summary>
        /// <param name="fromComboBoxIndex"></param>
        private void UpdateToComboBoxSizeRange(int fromComboBoxIndex)
        {
            int iStart = fromComboBoxIndex > -1 ? fromComboBoxIndex : 0; 
            iStart = 0;
            // Items before the From index are collapsed and the rest made visible, so To can't be
            // set below From. Example: From index 3 with To at 1 collapses items 0–2 and moves To
            // to 3. A From index of -1 collapses nothing and leaves the To selection alone.
            for (; iStart < fromComboBoxIndex && iStart < SizeToCB.Items.Count; iStart++)
            {
                ComboBoxItem item = SizeToCB.Items[iStart] as ComboBoxItem;
                if (item != null)
                {
                    item.Visibility = Visibility.Collapsed;
                }
            }
            for (; iStart < SizeToCB.Items.Count; iStart++)
            {
                ComboBoxItem item = SizeToCB.Items[iStart] as ComboBoxItem;
                if (item != null)
                {
                    item.Visibility = Visibility.Visible;
                }
            }
            // The second check keeps the new index inside the To list.
            if (SizeToCB.SelectedIndex < fromComboBoxIndex && fromComboBoxIndex < SizeToCB.Items.Count)
            {
                SizeToCB.SelectedIndex = fromComboBoxIndex;
            }
        }

        private void SizeToCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same guards as the SizeFrom handler: skip programmatic loads, changes before the
            // window is loaded, and empty selections.
            if (bSizeRangeInitializing)
            {
                return;
            }
            ComboBox comboSizeTo = sender as ComboBox;
            if (!comboSizeTo.IsLoaded)
            {
                return;
            }
            ComboBoxItem item = comboSizeTo.SelectedItem as ComboBoxItem;
            if (null == item)
            {
                return;
            }
            string strValue = (item.Content).ToString();

            NominalDiameter diameter = default(NominalDiameter);
            foreach (System.Data.DataRow setting in m_CurrentDataTable.Rows)
            {
                if (string.Compare(setting["Property"].ToString(), "SizeTo", StringComparison.Ordinal) == 0)
                {
                    // Stored in the same display-string form as SizeFrom; a failed parse stores an
                    // empty string.
                    bool ok = NominalDiameter.TryParse(strValue, NominalDiameterMap.DefaultMap, ref diameter, true);
                    string OutPutDiameter = "";
                    if (ok)
                    {
                        OutPutDiameter = diameter.ToDisplayString(NominalDiameterMap.DefaultMap);
                    }
                    setting["Value"] = OutPutDiameter;
                }
            }
        }


        private void EndTypeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboEndType = sender as ComboBox;
            // Skips the default end-type selection made during construction, before the window is
            // loaded.
            if (!comboEndType.IsLoaded)
            {
                return;
            }
            ComboBoxItem item = comboEndType.SelectedItem as ComboBoxItem;
            if (null == item)
            {
                return;
            }
            string strValue = (item.Content).ToString();
            //find the corresponding settings and update to the dictionary
            foreach (System.Data.DataRow setting in m_CurrentDataTable.Rows)
            {
                if (string.Compare(setting["Property"].ToString(), "EndType", StringComparison.Ordinal) == 0)
                {
                    setting["Value"] = strValue;
                }
            }
        }

        private void PressureClassTB_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox pressureClass = sender as TextBox;
            // Text-box values are stored on LostFocus, so the table changes only when focus leaves
            // the box, not on each keystroke.
            if (!pressureClass.IsLoaded) return;
            String strValue = pressureClass.Text;
            //find the corresponding settings and update to the dictionary
            foreach (System.Data.DataRow setting in m_CurrentDataTable.Rows)
            {
                if (string.Compare(setting["Property"].ToString(), "PressureClass", StringComparison.Ordinal) == 0)
                {
                    setting["Value"] = strValue;
                }
            }
        }

        private void ScheduleTB_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same pattern as PressureClassTB_LostFocus, writing to "Schedule" rows.
            TextBox pressureClass = sender as TextBox;
            if (!pressureClass.IsLoaded) return;
            String strValue = pressureClass.Text;
            //find the corresponding settings and update to the dictionary
            foreach (System.Data.DataRow setting in m_CurrentDataTable.Rows)
            {
                if (string.Compare(setting["Property"].ToString(), "Schedule", StringComparison.Ordinal) == 0)
                {
                    setting["Value"] = strValue;
                }
            }
        }

        private void MaterialTB_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same pattern, writing the typed text to "Material" rows.
            TextBox pressureClass = sender as TextBox;
            if (!pressureClass.IsLoaded) return;
            String strValue = pressureClass.Text;
            //find the corresponding settings and update to the dictionary
            foreach (System.Data.DataRow setting in m_CurrentDataTable.Rows)
            {
                if (string.Compare(setting["Property"].ToString(), "Material", StringComparison.Ordinal) == 0)
                {
                    setting["Value"] = strValue;
                }
            }
        }

        private void MaterialCodeTB_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same pattern, writing the typed text to "MaterialCode" rows.
            TextBox pressureClass = sender as TextBox;
            if (!pressureClass.IsLoaded) return;
            String strValue = pressureClass.Text;
            //find the corresponding settings and update to the dictionary
            foreach (System.Data.DataRow setting in m_CurrentDataTable.Rows)
            {
                if (string.Compare(setting["Property"].ToString(), "MaterialCode", StringComparison.Ordinal) == 0)
                {
                    setting["Value"] = strValue;
                }
            }
        }




        /// <summary>
        /// The global override flag changes as soon as the box is clicked, before OK is pressed.
        /// </summary>
        private void OverrideNewFamilyDefaultValueCheck_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBoxobj = sender as CheckBox;
            if (!checkBoxobj.IsLoaded) return;
            //new family default value
            if (this.OverrideNewFamilyDefaultValueCheck.IsChecked
                != StaticGlobalSetting.GlobalSettingInfo.BOverrideDefaultValue)
            {
                // An indeterminate (null) state matches neither branch, so the global value is
                // left unchanged.
                if (this.OverrideNewFamilyDefaultValueCheck.IsChecked == true)
                {
                    StaticGlobalSetting.GlobalSettingInfo.BOverrideDefaultValue = true;
                }
                else if (this.OverrideNewFamilyDefaultValueCheck.IsChecked == false)
                {
                    StaticGlobalSetting.GlobalSettingInfo.BOverrideDefaultValue = false;
                }
            }
        }

        private void UnitRadio_Checked(object sender, RoutedEventArgs e)
        {
            // Any state other than Imperial checked, including null, means Metric.
            Units newunit = ImperialRadio.IsChecked.GetValueOrDefault() ? Units.Imperial : Units.Metric;
            // Reloading only on a real change avoids rebuilding the lists when a radio reports the
            // unit already in use.
            if (newunit != m_unit)
            {
                m_unit = newunit;
                //To Initialize the Size Range ComboBox
                this.InitializeSizeRange();
                //update unit related combobox
                string currentcategory = CategoryComboBox.Text;
                // Reloads the category's table for the new unit, so handlers now write into that
                // unit's table.
                InitCategorySetting(currentcategory);
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // F1 opens the same help topic as the Help button.
            if (e.Key == Key.F1)
            {
                HelpHookup.InvokeHelp("catalogbuildersettingsdialog");
            }
        }

      
    }

}
