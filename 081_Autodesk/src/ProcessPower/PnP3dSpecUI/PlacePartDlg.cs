/*
 * Drives a WPF dialog for picking a part to place by spec, size, end type, part category and class
 * type. ExtraInitialization fills the spec, size and end-type combos from UISettings, then runs
 * UpdateSettings, UpdateClassTypes and UpdateListView in that order: each step reads what the
 * previous one stored in the m_ fields. Later, Close_Button_Click repeats the same three steps.
 * The category buttons and the class-type combo re-run only the later steps. The small PartSize,
 * PartSpec and PartEndType wrappers compare by value, so a fresh wrapper built from a stored
 * string can be assigned as SelectedItem and match the existing list entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dSpecExamples;
using Microsoft.Win32;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
	/// <summary>
	/// This class is designed to help user select component(s) 
	/// to be placed and return selected component's BitMap.
	/// </summary>
	public partial class PlacePartDialog : Window
	{
        /// <summary>
        /// Current size, spec and end type, copied from the combos by UpdateSettings and shown in
        /// the summary text blocks.
        /// </summary>
        private string m_size;
        private string m_specName;
        private string m_endType;
        /// <summary>
        /// Category key switched by the category buttons; it must match one of the strings handled
        /// in UpdateClassTypes.
        /// </summary>
        private string m_partCategory;
        /// <summary>
        /// Class type picked in ClassTypesCombo; when empty, UpdateListView shows no parts.
        /// </summary>
        private string m_classType;

	    private PartDescList m_partsDesc;

        private UISettings m_UISet;
        /// <summary>
        /// Parts matching the current spec, size and end type. Category and class-type filters are
        /// applied to this array without querying again.
        /// </summary>
        private Part[] m_parts;

		/// <summary>
		/// Constructor 
		/// </summary>
		public PlacePartDialog()
		{
			// The named controls used below only exist once InitializeComponent has run, so
			// ExtraInitialization must follow it.
			InitializeComponent();
            try
            {
                // Any exception here is swallowed. The dialog still opens with whichever combos
                // were filled before the failure.
                ExtraInitialization();
            }
            catch (Exception) { }
		}

        private void ExtraInitialization()
        {
            m_UISet = new UISettings();

            //Olet Part Creation
            //Olet require a base part, cannot insert standalone
            //if a pipe run is active, we disable the OLET button, else we enable it
            ToolTipService.SetShowOnDisabled(OletButton, true);
            // Olets need a base part, so the button is disabled while pipe routing is active.
            // SetShowOnDisabled above lets its tooltip explain why.
            OletButton.IsEnabled = !PnP3dInsertPartsWhileRouting.IsPipeRoutingActive();
            if (!OletButton.IsEnabled)
            {
                OletButton.ToolTip = LocalResources.IDS_PLACEPARTDLG_DISABLE_OLET;
            }
			
            //Init spec combo
            m_specName = m_UISet.CurrentSpec;
            // The spec list also includes the current spec from UISettings even when AllSpecs does
            // not return it (see SpecCollection).
            SpecCombo.ItemsSource = new SpecCollection(m_UISet);
            if (!string.IsNullOrEmpty(m_specName))
            {
                // Works because PartSpec.Equals compares values ignoring case, so this new object
                // selects the matching list entry.
                SpecCombo.SelectedItem = new PartSpec(m_specName);
            }

            m_size = m_UISet.CurrentSize;

            // Sizes are listed for the spec read from UISettings. If that spec is empty, the
            // collection stays empty.
            SizeCombo.ItemsSource = new SizeCollection(m_UISet, m_specName);
            if (!string.IsNullOrEmpty(m_size))
            {
                SizeCombo.SelectedItem = new PartSize(m_size);
            }

            //init end type combo
            EndTypeCombo.ItemsSource = new EndTypeCollection(m_specName);
            // Index 0 is always the "all end types" entry added first by EndTypeCollection.
            EndTypeCombo.SelectedIndex = 0;

            //init part category
            //we always start with valve selection
            m_partCategory = "Valves";
            // The three refresh steps must run in this order: class types need m_parts, and the
            // list view needs m_classType.
            UpdateSettings();
            UpdateClassTypes();
            UpdateListView();
        }

        private void UpdateSettings()
        {
            // A null selection keeps the previous m_size or m_specName instead of clearing it.
            if (SizeCombo.SelectedItem != null)
            {
                m_size = SizeCombo.SelectedItem.ToString();
            }

            if (SpecCombo.SelectedItem != null)
            {
                m_specName = SpecCombo.SelectedItem.ToString();
            }

            m_endType = EndTypeCombo.SelectedItem.ToString();

            SizeTextBlock.Text = m_size;
            SpecTextBlock.Text = m_specName;
            EndTypeTextBlock.Text = m_endType;

            // Requeries the parts for the new spec, size and end type. The result feeds both
            // UpdateClassTypes and UpdateListView.
            m_parts = PlacePartUtils.SelectSpecParts(m_specName, m_size, m_endType);
        }

        #region UI handling
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging anywhere a left press reaches this
            // handler.
            this.DragMove();
        }

        private void Change_TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Swaps the read-only summary for the editable setting panel. Close_Button_Click swaps
            // them back.
            ChangeSettingGrid.Visibility = Visibility.Hidden;
            SettingPanel.Visibility = Visibility.Visible;
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            SettingPanel.Visibility = Visibility.Collapsed;
            ChangeSettingGrid.Visibility = Visibility.Visible;
            //update the part info if spec, size or end type is changed
            try
            {
                // Spec, size and end-type changes take effect only here, when the setting panel
                // closes, not while the combos change.
                UpdateSettings();
                UpdateClassTypes();
                UpdateListView();
            }
            catch (Exception)
            {
                // If the refresh fails, the list is left with no data instead of showing parts
                // from the old settings.
                PartsListBox.DataContext = null;
            }
        }

        private void SpecCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string specName = null;
            if (SpecCombo.SelectedItem != null)
            {
                specName = SpecCombo.SelectedItem.ToString();
            }
            //if changing Spec Name, related size list should be updated
            if (SizeCombo.ItemsSource != null)
            {
                string curSize = null;
                if (SizeCombo.SelectedItem != null)
                {
                    curSize = SizeCombo.SelectedItem.ToString();
                }
                // ItemsSource is cleared before the new collection is assigned, so no selection
                // carries over from the old list.
                SizeCombo.ItemsSource = null;
                SizeCombo.ItemsSource = new SizeCollection(m_UISet, specName);
                if (!string.IsNullOrEmpty(curSize))
                {
                    // Keeps the previous size if the new spec offers it. For example, size "6"
                    // stays selected only if the new spec lists "6"; otherwise SelectedItem stays
                    // null and index 0 is chosen below.
                    SizeCombo.SelectedItem = new PartSize(curSize);
                }
                if (SizeCombo.SelectedItem == null)
                {
                    SizeCombo.SelectedIndex = 0;
                }
            }

            if (EndTypeCombo.ItemsSource != null)
            {
                EndTypeCombo.ItemsSource = null;
                EndTypeCombo.ItemsSource = new EndTypeCollection(specName);
                // End types are reset to the "all" entry at index 0 for the new spec.
                EndTypeCombo.SelectedIndex = 0;
            }
        }

        void UpdateClassTypes()
        {
            //if we are already seleced some valve, trying to pick it back after refresh
            string preSelClassType = string.Empty;
            if (ClassTypesCombo.SelectedItem != null)
            {
                // The old class type is saved before Items.Clear so it can be restored after the
                // rebuild.
                preSelClassType = ClassTypesCombo.SelectedItem.ToString();
            }

            m_classType = string.Empty;
            ClassTypesCombo.Items.Clear();
            StringCollection classTypes = PlacePartUtils.GetAllClassTypes(m_parts, m_partCategory);

            string clsTypeStr = string.Empty;
            // Each known category gets a localized "all" header. That header must land at index 0,
            // because UpdateListView treats index 0 as "no class-type filter".
            switch (m_partCategory)
            {
                case "Valves":
                    clsTypeStr = LocalResources.IDS_ALL_VALVES;
                    break;
                case "Fittings":
                    clsTypeStr = LocalResources.IDS_ALL_FITTINGS;
                    break;
                case "Flanges":
                    clsTypeStr = LocalResources.IDS_ALL_FLANGES;
                    break;
                case "Olet":
                    clsTypeStr = LocalResources.IDS_ALL_OLETS;
                    break;
                case "Miscellaneous":
                    clsTypeStr = LocalResources.IDS_ALL_MISCELLANEOUS;
                    break;
                case "Instruments":
                    clsTypeStr = LocalResources.IDS_ALL_INSTRUMENTS;
                    break;
            }
            if (!string.IsNullOrEmpty(clsTypeStr))
            {
                ClassTypesCombo.Items.Add(clsTypeStr);
                //add a line seperator
                Separator sep = new Separator();
                sep.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                sep.Height = 1.0;
                // The separator sits at index 1, between the header and the real class types.
                ClassTypesCombo.Items.Add(sep);
            }

            if (classTypes != null && classTypes.Count > 0)
            {
                // Class types are listed in ordinal string order after the header and separator.
                foreach (string classType in classTypes.Cast<string>().OrderBy(t => t))
                {
                    ClassTypesCombo.Items.Add(classType);
                }
            }

            if (ClassTypesCombo.HasItems)
            {
                ClassTypesCombo.IsEnabled = true;
                // The old class type is restored only if the new category and parts still contain
                // it; otherwise the "all" header at index 0 is selected.
                if (!string.IsNullOrEmpty(preSelClassType) && ClassTypesCombo.Items.Contains(preSelClassType))
                {
                    ClassTypesCombo.SelectedIndex = ClassTypesCombo.Items.IndexOf(preSelClassType);
                }
                else
                {
                    ClassTypesCombo.SelectedIndex = 0;
                }
                // Setting SelectedIndex raises SelectionChanged when the selection changes, and
                // that handler also refreshes the list. Storing m_classType here covers the case
                // where no event fires.
                m_classType = ClassTypesCombo.SelectedItem.ToString();
            }
            else
            {
                // With no items, m_classType stays empty, so UpdateListView clears the list and
                // returns.
                ClassTypesCombo.IsEnabled = false;
            }
        }

        void UpdateListView()
        {
            // The list is cleared first so that an early return, or a failure in a later step,
            // never leaves stale parts bound.
            PartsListBox.DataContext = null;
            if (string.IsNullOrEmpty(m_classType))
            {
                return;
            }

            Part[] parts;
            // Index 0 is the "all" header, so only the category filter is applied. Any other index
            // filters by the selected class type as well.
            if (ClassTypesCombo.SelectedIndex == 0)
            {//select all parts of current category, spec, size and end type
                parts = PlacePartUtils.FilterAllPartsByPartCategory(m_parts, m_partCategory);
            }
            else
            {
                parts = PlacePartUtils.FilterPartsByClassTypeAndPartCategory(m_parts, m_classType, m_partCategory);
            }
            
            m_partsDesc = new PartDescList(parts);
            PartsListBox.DataContext = m_partsDesc;
        }

        private void Change_TextBlock_MouseMove(object sender, MouseEventArgs e)
        {
            // The hand cursor appears only while the setting panel is collapsed, when a click on
            // the text block will open it.
            if (SettingPanel.Visibility == Visibility.Collapsed)
            {
                this.Cursor = Cursors.Hand;
            }
        }

        private void Change_TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void Close_Button_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void Close_Button_MouseMove(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void Valves_Button_Click(object sender, RoutedEventArgs e)
        {
            m_partCategory = "Valves";
            // Only the class-type list is rebuilt here; the part list refreshes through the
            // class-type combo's selection change.
            UpdateClassTypes();
        }

        private void Fittings_Button_Click(object sender, RoutedEventArgs e)
        {
            m_partCategory = "Fittings";
            UpdateClassTypes();
        }

        private void Flanges_Button_Click(object sender, RoutedEventArgs e)
        {
            m_partCategory = "Flanges";
            UpdateClassTypes();
        }

        private void Olets_Button_Click(object sender, RoutedEventArgs e)
        {
            m_partCategory = "Olet";
            UpdateClassTypes();
        }

        private void Misc_Button_Click(object sender, RoutedEventArgs e)
        {
            m_partCategory = "Miscellaneous";
            UpdateClassTypes();
        }
	    
        private void Instruments_Button_Click(object sender, RoutedEventArgs e)
        {
            m_partCategory = "Instruments";
            UpdateClassTypes();
        }

        /// <summary>
        /// Fired by user picks and by the changes UpdateClassTypes makes, including the null
        /// selection after Items.Clear. That is why a null selection resets m_classType to empty.
        /// </summary>
        private void ClassTypesCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ClassTypesCombo.SelectedItem != null)
            {
                m_classType = ClassTypesCombo.SelectedItem.ToString();
            }
            else
            {
                m_classType = string.Empty;
            }
            UpdateListView();
        }

        private void Place_Button_Click(object sender, RoutedEventArgs e)
        {
            if (PartsListBox.SelectedItem != null)
            {
                // Setting DialogResult closes the dialog with success. The caller reads the chosen
                // part from PartsListBox.
                this.DialogResult = true;
            }
            else
            {
                // Without a selection the dialog stays open and only shows a warning.
                MessageBox.Show(LocalResources.IDS_SELECT_PART_FROM_LIST, LocalResources.IDS_NO_SELECTED_PART_CAPTION, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion

        #region Help Hook up
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Escape == e.Key)
            {
                // Escape closes the dialog as cancelled, the same as the Cancel button.
                this.DialogResult = false;
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            //if F1 is pressed, show the help topic of this dialog
            if (Key.F1 == e.Key)
            {
                // F1 is handled on key up and opens this dialog's help topic.
                this.InvokeHelp();
            }
        }

        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("PartPlacementDialog");
        }
        #endregion
	}

    /// <summary>
    /// Value wrapper for a size string, used as a size-combo item. Equals uses an exact,
    /// case-sensitive string match.
    /// </summary>
    public class PartSize
    {
        string m_value;
        public PartSize()
        {
            m_value = string.Empty;
        }
        public PartSize(string value)
        {
            m_value = value;
        }
        public string Value
        {
            get { return m_value; }
        }

        public override string ToString()
        {
            return m_value;
        }
        /// <summary>
        /// Value equality is what lets a new PartSize("6") select the list entry built from the
        /// same string.
        /// </summary>
        public override bool Equals(object obj)
        {
            PartSize sizeObj = obj as PartSize;
            if (sizeObj == null)
            {
                return false;
            }
            return m_value == sizeObj.Value;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Lists the sizes of one spec as PartSize items. A null settings object is replaced with a new
    /// UISettings; an empty spec name gives an empty list.
    /// </summary>
    public class SizeCollection : ObservableCollection<PartSize>
    {
        UISettings m_UISet;
        public SizeCollection(UISettings UISet, string specName)
        {
            m_UISet = UISet;
            if (null == m_UISet)
            {
                m_UISet = new UISettings();
            }

            //fill the items
            if (!string.IsNullOrEmpty(specName))
            {
                StringCollection sizes = m_UISet.GetAllSizesFromSpecName(specName);
                if (sizes != null && sizes.Count > 0)
                {
                    foreach (string size in sizes)
                    {
                        this.Add(new PartSize(size));
                    }
                }
            }
        }
    }

    public class PartSpec
    {
        string m_value;
        public PartSpec()
        {
            m_value = string.Empty;
        }
        public PartSpec(string value)
        {
            m_value = value;
        }
        public string Value
        {
            get { return m_value; }
        }

        public override string ToString()
        {
            return m_value;
        }
        public override bool Equals(object obj)
        {
            PartSpec specObj = obj as PartSpec;
            if (specObj == null)
            {
                return false;
            }
            // Spec names compare ordinally ignoring case, so "CS300" and "cs300" are equal.
            return String.Compare(m_value, specObj.Value, StringComparison.OrdinalIgnoreCase) == 0;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Lists all specs plus the current spec from UISettings, so the current spec is always
    /// available to select.
    /// </summary>
    public class SpecCollection : ObservableCollection<PartSpec>
    {
        UISettings m_UISet;
        public SpecCollection(UISettings UISet)
        {
            m_UISet = UISet;
            if (null == m_UISet)
            {
                m_UISet = new UISettings();
            }

            //fill the current spec
            bool hasCurSpec = false;
            string curSpec = m_UISet.CurrentSpec;
            // An empty current spec counts as already present, so no blank entry is appended
            // below.
            if (string.IsNullOrEmpty(curSpec))
            {
                hasCurSpec = true;
            }//fill the items
            StringCollection specs = m_UISet.AllSpecs();
            if (specs != null && specs.Count > 0)
            {
                foreach (string spec in specs)
                {
                    this.Add(new PartSpec(spec));
                    // Compares ignoring case, matching PartSpec.Equals, so a current spec that
                    // differs only in case is not added twice.
                    if (!hasCurSpec && 0 == String.Compare(spec, curSpec, StringComparison.OrdinalIgnoreCase))
                    {
                        hasCurSpec = true;
                    }
                }
            }
            if (!hasCurSpec)
            {
                // Appended last when AllSpecs did not return the current spec.
                this.Add(new PartSpec(curSpec));
            }
        }
    }

    public class PartEndType
    {
        string m_value;
        public PartEndType()
        {
            m_value = string.Empty;
        }
        public PartEndType(string value)
        {
            m_value = value;
        }
        public string Value
        {
            get { return m_value; }
        }

        public override string ToString()
        {
            return m_value;
        }
        public override bool Equals(object obj)
        {
            PartEndType objEndType = obj as PartEndType;
            if (objEndType == null)
            {
                return false;
            }
            return m_value == objEndType.Value;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// End types offered for one spec, read from its PipeRunComponent table, always preceded by an
    /// "all" entry.
    /// </summary>
    public class EndTypeCollection : ObservableCollection<PartEndType>
    {
        string m_specName;
        public EndTypeCollection(string specName)
        {
            m_specName = specName;
            FillAllEndTypes();
        }

        void FillAllEndTypes()
        {
            ClearItems();
            // The "all" entry is added before any lookup, so the list is never empty, even with no
            // spec or a failed query.
            this.Add(new PartEndType(LocalResources.IDS_ENDTYPE_ALL));//item 0 should be ALL
            if (string.IsNullOrEmpty(m_specName))
            {
                return;
            }

            try
            {
                PnPTable table = PlacePartUtils.GetSpecification(m_specName).Database.Tables["PipeRunComponent"];
                StringCollection columns = new StringCollection();
                columns.Add("EndType");

                // Reads the distinct EndType values from the spec's PipeRunComponent table.
                System.Data.DataTable endTypeDataTable = table.SelectDistinct(columns, null, null);
                if (endTypeDataTable != null)
                {
                    foreach (System.Data.DataRow row in endTypeDataTable.Rows)
                    {
                        object value = row["EndType"];
                        // Rows with a database null end type are skipped.
                        if (value != System.DBNull.Value)
                        {
                            this.Add(new PartEndType((string)value));
                        }
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
