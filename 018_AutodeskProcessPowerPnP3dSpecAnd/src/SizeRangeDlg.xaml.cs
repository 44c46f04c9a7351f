using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dPartsRepository;
using Autodesk.ProcessPower.PnPHIGControls;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using PnPLogging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for SizeRangeDlg.xaml
    /// </summary>
    public partial class SizeRangeDlg : Window
    {
        private CatalogFileObject m_cfo = null;
        private string m_className = string.Empty;
        private ObservableCollection<string> m_Sizes = new ObservableCollection<string>();
        private ObservableCollection<CheckableItem> m_SizesToIgnore = new ObservableCollection<CheckableItem>();
        /// <summary>
        /// Set while one combo moves another, so that combo's SelectionChanged handler returns at
        /// once and does not start a second round of order checks.
        /// </summary>
        private bool b_comboLinkedAction;

        public SizeRangeDlg(CatalogFileObject cfo
                            , string className
                            , Dictionary<FilterType, string> filters)
        {
            InitializeComponent();

            m_cfo = cfo;
            m_className = className;

            IgnoreSizesListBox.NotifyParentOnItemChanged += IgnoreSizesListBox_NotifyParentOnItemChanged;

            ExternalInitialize(filters);
        }

        private void IgnoreSizesListBox_NotifyParentOnItemChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Performs external initalization of CTOR parameters as no external base class available for CTOR based initialization
        /// </summary>
        /// <param name="filters"></param>
        private void ExternalInitialize(Dictionary<FilterType, string> filters)
        {
            // This dialog should be called with only when m_SCFO !=null && ClassName is valid
            // If the class name is accidentally invalid we still have to continue because even with invalid class, user can select
            // Iniital sizes for filter
            // Build own size list

            this.Icon = HelperUtils.loadIcon(Resourses.SEAppIco);

            // With no catalog or class, the combos stay empty and every value read back from
            // SizeRangeFilters is null.
            if (m_cfo == null || String.IsNullOrEmpty(m_className))
            {
                //... Should not reach here
                return;
            }

            PnPDatabase dbBase = m_cfo.PartsRepository.Database;

            // Get initial sizes
            PnPTableQuerySpecification querySpec = new PnPTableQuerySpecification(m_className, null);
            ArrayList sizes = null;
            sizes = Helper.FetchFilterItems(querySpec, dbBase, HelperUtils.NominalDiameter);

            // With no sizes, the ignore list is never filled or bound, so IgnoreSizes reads back
            // as an empty string.
            if (sizes == null || sizes.Count == 0)
            {
                return;
            }

            List<string> sortedSizeList = sizes?.OfType<string>().ToList() ?? new List<string>();
            m_Sizes = new ObservableCollection<string>(sortedSizeList);

            // as the return values are strings, need to sort it
            // Instead of unnecessarily doing the DN sizes check - assume that numeric sizes converts to double
            // rest to go with string sorting

            if (m_Sizes.Count > 0)
            {
                // Parsed with the invariant culture, so "2.5" is read the same on every locale and
                // a comma is never taken as a decimal point.
                var sizeInfo = m_Sizes.Select(s => new { Original = s, IsNumeric = double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed), Parsed = parsed }).ToList();

                // Numeric order is used only when every size parses; one non-numeric size makes
                // the whole list sort as text, where "10" comes before "2".
                List<string> finalSorted = sizeInfo.All(x => x.IsNumeric)
                                               ? sizeInfo.OrderBy(x => x.Parsed).Select(x => x.Original).ToList()
                                               : sizeInfo.OrderBy(x => x.Original).Select(x => x.Original).ToList();

                m_Sizes = new ObservableCollection<string>(finalSorted);
            }

            FromComboBox.ItemsSource = m_Sizes;
            ToComboBox.ItemsSource = m_Sizes;
            ReducingFromComboBox.ItemsSource = m_Sizes;
            ReducingToComboBox.ItemsSource = m_Sizes;

            // With no saved filters the range opens at its widest, from the first to the last
            // sorted size.
            if (filters == null || filters.Count == 0)
            {
                FromComboBox.SelectedIndex = 0;
                ReducingFromComboBox.SelectedIndex = 0;
                ToComboBox.SelectedIndex = m_Sizes.Count - 1;
                ReducingToComboBox.SelectedIndex = m_Sizes.Count - 1;
            }
            else
            {
                // A saved size missing from the list leaves its combo with no selection, and its
                // value reads back as null.
                if (filters.TryGetValue(FilterType.NormalSizeFrom, out var normalFrom))
                    FromComboBox.SelectedItem = normalFrom;

                if (filters.TryGetValue(FilterType.NormalSizeTo, out string normalTo))
                    ToComboBox.SelectedItem = normalTo;

                ///Assuming reduced sizes can not be > normal FROM/TO sizes

                if (filters.TryGetValue(FilterType.ReducedSizeFrom, out string reducedFrom))
                    ReducingFromComboBox.SelectedItem = reducedFrom;

                if (filters.TryGetValue(FilterType.ReducedSizeTo, out string reducedTo))
                    ReducingToComboBox.SelectedItem = reducedTo;
            }
            
            // ... Populate Ignore List

            foreach (var size in m_Sizes)
            {
                // Ignore entries follow the sorted size order and all start unchecked.
                m_SizesToIgnore.Add(new CheckableItem(size, false));
            }

            // ... Set filter ignore list

            var ignoreSizes = filters != null && filters.TryGetValue(FilterType.IgnoreSizes, out var ignore)
                ? ignore.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim())
                : Enumerable.Empty<string>();

            foreach (CheckableItem item in m_SizesToIgnore)
            {
                if (ignoreSizes.Contains(item.Name, StringComparer.OrdinalIgnoreCase ))
                    item.IsChecked = true;
            }

            HandleIgnoreListAfterCBSelectionChanged();

            IgnoreSizesListBox.DataContext = m_SizesToIgnore;

        }

        /// <summary>
        /// A new dictionary is built on each read; unselected combos give null values and checked
        /// ignore sizes are joined with commas.
        /// </summary>
        public Dictionary<FilterType, string> SizeRangeFilters
        {

            get
            {
                Dictionary<FilterType, string> filters = new Dictionary<FilterType, string>
                {
                    { FilterType.NormalSizeFrom, FromComboBox.SelectedItem as string },
                    { FilterType.NormalSizeTo, ToComboBox.SelectedItem as string },
                    { FilterType.ReducedSizeFrom, ReducingFromComboBox.SelectedItem as string },
                    { FilterType.ReducedSizeTo, ReducingToComboBox.SelectedItem as string },
                    { FilterType.IgnoreSizes, string.Join(",", m_SizesToIgnore.Where(s => s.IsChecked).Select(s => s.Name)) }
                };

                return filters;

            }

        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // A failure while closing is logged, not thrown.
            using (UnifiedLogger ul = new UnifiedLogger())
            {
                try
                {
                    DialogResult = false;
                    Close();
                }
                catch (Exception ex)
                {
                    ul.Error = ex;
                }
                return;
            }
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }
        private void InvokeHelp()
        {
            // ... Call the HIG Recommended Docs on user Help
            HelpHookup.InvokeHelp("FilterSizeRangeDialog");
        }
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // ... Call the HIG Recommended Docs on user Help
            if (e.Key == Key.F1)
            {
                InvokeHelp();
            }
        }
        /// <summary>
        /// Tries to parse a size string into a <see cref="double"/> using culture-invariant, dot-based numeric format.
        /// </summary>
        /// <param name="size">
        /// The size string to be parsed (e.g., "225", "250.5", "1E3").
        /// </param>
        /// <param name="value">
        /// When this method returns, contains the <see cref="double"/> value equivalent to the specified <paramref name="size"/> string,
        /// if the conversion succeeded; otherwise, <c>0</c>.
        /// </param>
        /// <returns>
        /// <c>true</c> if <paramref name="size"/> was successfully parsed as a numeric value; otherwise, <c>false</c>.
        /// </returns>
        /// <remarks>
        /// Uses <see cref="CultureInfo.InvariantCulture"/> to avoid locale-specific parsing issues, such as commas being used as decimal separators.
        /// </remarks>
        private static bool TryParseSize(string size, out double value)
        {
           return double.TryParse(size, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
        /// <summary>
        /// Ensures that the selected item in the right-side ComboBox
        /// matches the left-side selection if the left size is greater
        /// than the right size (numerically aware).
        /// </summary>
        /// <param name="leftSize">Selected size from the left combo.</param>
        /// <param name="rightCombo">The right-side ComboBox to sync.</param>
        /// <returns>True if sync occurred, false otherwise.</returns>
        private bool EnsureOrderAndSync(string leftSize,string rightSize, ComboBox rightCombo)
        {
            // An empty side or a size that does not parse leaves both combos as they are.
            if (string.IsNullOrEmpty(leftSize) || string.IsNullOrEmpty(rightSize)) return false;

            // Try to parse the sizes as doubles
            if (TryParseSize(leftSize, out double leftVal) &&
                TryParseSize(rightSize, out double rightVal) &&
                leftVal > rightVal)
            {
                // Sync the right combo to match the left
                b_comboLinkedAction = true;
                rightCombo.SelectedItem = leftSize;
                b_comboLinkedAction = false;
                return true;
            }

            return false;
        }
        /// <summary>
        /// DRY - Run when the value in "right-side" ComboBox is less than the left-side ComboBox, Sync the "left-side" ComboBox to
        /// so that it is at least equal to the "right side" ComboBox used to set a *lower bound* and the other *upper bound*.
        /// 
        /// The " right side " calling this function is the "upper bound"
        /// This triggers when the "lower bound" value is greater than the "upper bound" value!
        /// </summary>
        /// <param name="leftSize"></param>
        /// <param name="rightSize"></param>
        /// <returns>
        /// </returns>
        private bool EnsureOrderAndSyncReverse(string leftSize, ComboBox leftCombo, string rightSize)
        {
            if (string.IsNullOrEmpty(leftSize) || string.IsNullOrEmpty(rightSize)) return false;

            // Try to parse the sizes as doubles
            if (TryParseSize(leftSize, out double leftVal) &&
                TryParseSize(rightSize, out double rightVal) &&
                leftVal > rightVal)
            {
                // Sync the lft combo to match the right
                b_comboLinkedAction = true;
                leftCombo.SelectedItem = rightSize;
                b_comboLinkedAction = false;
                return true;
            }

            return false;
        }
        private void FromComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        { 
            if (b_comboLinkedAction) return;

            string fromSize = FromComboBox.SelectedItem as string;
            string toSize = ToComboBox.SelectedItem as string;

            // A raised To would leave From as the lower bound, so only To needs changing.
            EnsureOrderAndSync(fromSize, toSize, ToComboBox);

            ///Ignore List: The left FROM to right TO  chosen sizes are not select-able in ignore size list
            ///
            HandleIgnoreListAfterCBSelectionChanged();
        }

        private void ReducingToComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (b_comboLinkedAction) return;

            string reducedTo = ReducingToComboBox.SelectedItem as string;
            string toSize = ToComboBox.SelectedItem as string;

            // Reducing To cannot pass To, so To is raised to meet it.
            EnsureOrderAndSync(reducedTo, toSize, ToComboBox);

            // Second rule: reducedFrom <= reducedTo if it is not < or equal

            string reducedFrom = ReducingFromComboBox.SelectedItem as string;

            // This runs after To is checked, so Reducing From is lowered against the Reducing To
            // the user picked.
            EnsureOrderAndSyncReverse(reducedFrom, ReducingFromComboBox, reducedTo);

            ///Ignore List: The left FROM to right TO  chosen sizes are not select-able in ignore size list
            ///
            HandleIgnoreListAfterCBSelectionChanged();

        }
        private void ReducingFromComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (b_comboLinkedAction) return;

            string reducedFrom = ReducingFromComboBox.SelectedItem as string;
            string reducedTo = ReducingToComboBox.SelectedItem as string;
            EnsureOrderAndSync(reducedFrom, reducedTo, ReducingToComboBox);

            // Second rule - upper bound for the normal range
            // Second rule: reducedTo <= toSize if it is not < or equal

            //... But the user might have changed the reducedTo to be not less than the reducedFrom
            // so recompute for third rule
            
            reducedTo = ReducingToComboBox.SelectedItem as string;

            string toSize = ToComboBox.SelectedItem as string;
            EnsureOrderAndSync(reducedTo, toSize, ToComboBox);

            ///Ignore List: The left FROM to right TO  chosen sizes are not select-able in ignore size list
            ///
            HandleIgnoreListAfterCBSelectionChanged();

        }

        private void ToComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (b_comboLinkedAction) return;

            string toSize = ToComboBox.SelectedItem as string;
            string fromSize = FromComboBox.SelectedItem as string;
            //Sync left from if the selection is less than the upper bound selected
            EnsureOrderAndSyncReverse(fromSize, FromComboBox, toSize);

            string reducedTo = ReducingToComboBox.SelectedItem as string;

            EnsureOrderAndSyncReverse(reducedTo, ReducingToComboBox, toSize);

            string reducedFrom = ReducingFromComboBox.SelectedItem as string;
            reducedTo = ReducingToComboBox.SelectedItem as string;

            EnsureOrderAndSyncReverse(reducedFrom, ReducingFromComboBox, reducedTo);

            ///Ignore List: The left FROM to right TO  chosen sizes are not select-able in ignore size list
            ///
            HandleIgnoreListAfterCBSelectionChanged();

        }

        /// <summary>
        /// Clears every ignore entry and enables it again, then disables and unchecks each size
        /// picked in any of the four combos, so a chosen bound can never be ignored too.
        /// </summary>
        private void HandleIgnoreListAfterCBSelectionChanged()
        { 
            //... Sizes chosen as FROM and TO should not be "ignorable". So isEnabled off
            if (m_SizesToIgnore == null ) return;

            m_SizesToIgnore.ToList().ForEach(s => s.IsEnabled = true);

            var fromSize = FromComboBox.SelectedItem as string;
            if (!string.IsNullOrEmpty(fromSize))
                SetIgnoreSizesEnabled(fromSize, false);

            fromSize = ToComboBox.SelectedItem as string;
            if (!string.IsNullOrEmpty(fromSize))
                SetIgnoreSizesEnabled(fromSize, false);

            fromSize = ReducingFromComboBox.SelectedItem as string;
            if (!string.IsNullOrEmpty(fromSize))
                SetIgnoreSizesEnabled(fromSize, false);

            fromSize = ReducingToComboBox.SelectedItem as string;
            if (!string.IsNullOrEmpty(fromSize))
                SetIgnoreSizesEnabled(fromSize, false);
        }
        
        private void SetIgnoreSizesEnabled(string size, bool status)
        {
            // Matching ignores case, like the saved ignore list, and also unchecks the entry so a
            // disabled size is never kept as ignored.
            var chks = m_SizesToIgnore.Where(s => string.Compare(s.Name, size, StringComparison.OrdinalIgnoreCase) == 0).ToList();
            //... If not null, the chk should be provided now
            if (chks.Any())
                chks.ForEach(s => { s.IsEnabled = status; s.IsChecked = false; });
        }
    }
}
