/*
 * Shows a filterable, checkable list of line names and keeps the user's checked names across
 * refilters. The caller gives the full name list through setFullLines. FilterListBoxLines rebuilds
 * the shown items as unchecked entries from that list. RefreshListButKeepCheckedItems then
 * re-checks every shown name held in lines_checked_list. Three toggle buttons pick current-drawing
 * or whole-project lines, or show only the checked lines. Every change raises
 * NotifyParentOnItemChanged so the hosting dialog can re-read the checked items.
 * filterLineStyleConvert maps a bool to one of two styles.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using Autodesk.ProcessPower.PnPHIGControls;
using Autodesk.ProcessPower.PnP3dIsoUI.Properties;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{

    public partial class LineNumberControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to false while AllProjectLines defaults to true, so the list starts in
        /// whole-project mode. The two click handlers keep these two flags opposite.
        /// </summary>
        public static readonly DependencyProperty OnlyCurrentDwgLinesProperty = DependencyProperty.Register(
        "OnlyCurrentDwgLines", typeof(bool), typeof(SelectQuickIso), new PropertyMetadata(false));

        public bool OnlyCurrentDwgLines
        {
            get { return (bool)GetValue(OnlyCurrentDwgLinesProperty); }
            set { SetValue(OnlyCurrentDwgLinesProperty, value); }
        }
        public static readonly DependencyProperty AllProjectLinesProperty = DependencyProperty.Register(
        "AllProjectLines", typeof(bool), typeof(SelectQuickIso), new PropertyMetadata(true));

        public bool AllProjectLines
        {
            get { return (bool)GetValue(AllProjectLinesProperty); }
            set { SetValue(AllProjectLinesProperty, value); }
        }

        public static readonly DependencyProperty OnlySelectedLinesProperty = DependencyProperty.Register(
        "OnlySelectedLines", typeof(bool), typeof(SelectQuickIso), new PropertyMetadata(false));

        public bool OnlySelectedLines
        {
            get { return (bool)GetValue(OnlySelectedLinesProperty); }
            set { SetValue(OnlySelectedLinesProperty, value); }
        }

        /// <summary>
        /// Items currently shown and bound as the list box's DataContext. Each rebuild refills this
        /// collection or replaces it, so it holds only the filtered or checked-only subset, never
        /// all names.
        /// </summary>
        private ObservableCollection<CheckableItem> lines_context = new ObservableCollection<CheckableItem>();
        /// <summary>
        /// Full name list copied in by setFullLines. While it is null, a refresh asks ISOUIHelper
        /// to reload instead of filtering locally.
        /// </summary>
        List<string> m_FullLineNames = null;
        /// <summary>
        /// Names the user has checked, kept apart from the shown items so they survive a refilter
        /// that recreates every item as unchecked.
        /// </summary>
        List<string> lines_checked_list = new List<string>();

        public event EventHandler NotifyParentOnItemChanged;
        public LineNumberControl()
        {
            InitializeComponent();

            Lines_ListBox.NotifyParentOnItemChanged += new System.EventHandler(this.Lines_ListBox_OnItemChanged);
            Lines_ListBox.NotifyParentOnContextMenuClick += new System.EventHandler(this.Lines_ListBox_OnContextMenuClick);

            Lines_ListBox.DataContext = lines_context;
        }

        private void textBox_Filter_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(textBox_Filter.Text))
            {
                PromptMessage.Visibility = Visibility.Visible;
            }
            else
            {
                PromptMessage.Visibility = Visibility.Hidden;
            }

            // Typing rebuilds the list from m_FullLineNames and re-checks the saved names, so a
            // change of filter text does not lose earlier checks.
            RefreshListButKeepCheckedItems();
        }

        /// <summary>
        /// Copies the caller's names into the control's own list, so the caller's list is left as
        /// it is.
        /// </summary>
        public void setFullLines(List<String> list)
        {
            if (m_FullLineNames == null)
            {
                m_FullLineNames = new List<string>();
            }
            // Clears the names of the previous call before the new ones are copied in.
            m_FullLineNames?.Clear();
            m_FullLineNames.AddRange(list);
            RefreshListButKeepCheckedItems();
        }

        /// <summary>
        /// Checks shown items whose name equals the text before the first ';' of each entry, using
        /// case-sensitive ordinal comparison. For example, "L-100;x" checks item "L-100", and an
        /// entry without ';' is matched whole. Only the first matching item is checked, names not
        /// shown are ignored, and lines_checked_list is not updated here.
        /// </summary>
        public void setCheckedListBox_Lines(List<string> list)
        {
            foreach (string strLine in list)
            {
                string[] sArr = strLine.Split(';');
                if (sArr != null && sArr.Length >= 1)
                {
                    foreach (CheckableItem itm in lines_context)
                    {
                        if (itm.Name.Equals(sArr[0]))
                        {
                            itm.IsChecked = true;
                            break;
                        }
                    }
                }
            }
            NotifyParent();
        }

        /// <summary>
        /// Unchecks each shown item whose name equals an entry exactly; unlike the checking method,
        /// the entries are not split at ';'.
        /// </summary>
        public void setUnCheckedListBox_Lines(List<string> list)
        {
            foreach (string lineName in list)
            {
                CheckableItem matchingItem = lines_context.FirstOrDefault(item => item.Name == lineName);
                if (matchingItem is not null)
                {
                    matchingItem.IsChecked = false;
                }
            }
            NotifyParent();

        }

        /// <summary>
        /// Returns only checked items among those shown, so a checked name hidden by the filter is
        /// not included.
        /// </summary>
        public List<CheckableItem> getAllCheckedItems()
        {
            return lines_context.Where(item => item.IsChecked).ToList();
        }

        public void setFilterOnlyChecked(bool bChecked)
        {
            OnlySelectedLines = bChecked;
            NotifyPropertyChanged("OnlySelectedLines");
        }
        /// <summary>
        /// Toggles drawing-only mode and sets AllProjectLines to its opposite. From the default
        /// state, one click gives true/false and a second click gives false/true. It also leaves
        /// checked-only mode and forces a reload through ISOUIHelper.
        /// </summary>
        private void OnlyCurrentDwgLinesBtn_Clicked(object sender, RoutedEventArgs e)
        {
            OnlyCurrentDwgLines = !OnlyCurrentDwgLines;
            AllProjectLines = !OnlyCurrentDwgLines;
            OnlySelectedLines = false;

            this.NotifyPropertyChanged("OnlyCurrentDwgLines");
            this.NotifyPropertyChanged("AllProjectLines");
            this.NotifyPropertyChanged("OnlySelectedLines");

            DrawingOrProjectBtnStatusChanged(true);
        }

        private void AllProjectLinesBtn_Clicked(object sender, RoutedEventArgs e)
        {
            AllProjectLines = !AllProjectLines;
            OnlyCurrentDwgLines = !AllProjectLines;
            OnlySelectedLines = false;

            this.NotifyPropertyChanged("OnlyCurrentDwgLines");
            this.NotifyPropertyChanged("AllProjectLines");
            this.NotifyPropertyChanged("OnlySelectedLines");

            DrawingOrProjectBtnStatusChanged(true);
        }

        /// <summary>
        /// Turning checked-only mode on replaces the bound collection with fresh checked copies of
        /// the checked items. Turning it off rebuilds the full filtered list and re-checks saved
        /// names.
        /// </summary>
        private void OnlySelectedLinesBtn_Clicked(object sender, RoutedEventArgs e)
        {
            OnlySelectedLines = !OnlySelectedLines;

            this.NotifyPropertyChanged("OnlySelectedLines");
            if (!OnlySelectedLines)
            {
                RefreshListButKeepCheckedItems();
            }
            else
            {
                ObservableCollection<CheckableItem> checked_lines_context = new ObservableCollection<CheckableItem>();
                foreach (CheckableItem itm in lines_context)
                {
                    if (itm.IsChecked)
                    {
                        checked_lines_context.Add(new CheckableItem(itm.Name, true));
                    }
                }
                
                // The copies are built first because clearing the old collection here empties the
                // source of the loop above.
                lines_context?.Clear();
                lines_context = checked_lines_context;
                // The list box is rebound because it was bound to the collection that was just
                // replaced.
                Lines_ListBox.DataContext = lines_context;
            }
            NotifyParent();
        }

        private void OnlySelectedLinesBtn_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            string buttonTooltip;
            // The tooltip describes what a click would do: in checked-only mode it offers all
            // lines, otherwise only the selected ones.
            if (OnlySelectedLines)
            {
                buttonTooltip = Properties.Resources.IDS_ISO_TOOLTIP_LINENUMBER_ALL; 
            }
            else
            {
                buttonTooltip = Properties.Resources.IDS_ISO_TOOLTIP_LINENUMBER_SELECTED; 
            }

            OnlySelectedLinesBtn.ToolTip = buttonTooltip;
        }
        private void textBox_Filter_Enter(object sender, RoutedEventArgs e)
        {
            PromptMessage.Visibility = Visibility.Hidden;
        }

        private void textBox_Filter_Leave(object sender, RoutedEventArgs e)
        { 
            if (String.IsNullOrEmpty(textBox_Filter.Text))
            {
                this.PromptMessage.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// A reload, or a missing name list, goes to ISOUIHelper with the drawing-only flag.
        /// Otherwise the list is filtered locally from m_FullLineNames.
        /// </summary>
        private void DrawingOrProjectBtnStatusChanged(bool bReloadList)
        {
            if (bReloadList || m_FullLineNames == null)
                ISOUIHelper.DrawingOrProjectSelectionChanged(OnlyCurrentDwgLines);
            else
                FilterListBoxLines();
            NotifyParent();
        }
        /// <summary>
        /// Re-checking runs after the rebuild because FilterListBoxLines creates every item
        /// unchecked.
        /// </summary>
        void RefreshListButKeepCheckedItems()
        {
            DrawingOrProjectBtnStatusChanged(false);
            foreach (CheckableItem itm in lines_context)
            {
                if (lines_checked_list.Contains(itm.Name))
                {
                    itm.IsChecked = true;
                }
            }
        }
        /// <summary>
        /// Clears the shown items, then adds either all names or those that pass
        /// ISOUIHelper.checkFilter. Filter text equal to the default prompt text, ignoring case,
        /// counts as no filter. If the name list is empty, the list stays empty and the parent is
        /// not notified.
        /// </summary>
        public void FilterListBoxLines()
        {
            lines_context?.Clear();

            if (m_FullLineNames.Count == 0)
            {
                return;
            }

            List<string> newLines = null;
            string strFilterText = textBox_Filter.Text;
            if (string.IsNullOrEmpty(strFilterText) || string.Compare(strFilterText, Properties.Resources.ISO_SQI_DEFAULTFILTERTEXT, StringComparison.OrdinalIgnoreCase) == 0)
            {
                newLines = m_FullLineNames;
            }
            else
            {
                newLines = new List<string>();
                foreach (string line in m_FullLineNames)
                {
                    if (ISOUIHelper.checkFilter(strFilterText, line))
                        newLines.Add(line);
                }
            }
            foreach (string nl in newLines)
            {
                lines_context.Add(new CheckableItem(nl, false));
            }
            NotifyParent();
        }
        private void NotifyParent()
        {
            NotifyParentOnItemChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// A check change in the list box is first merged into lines_checked_list, so later
        /// refilters restore it.
        /// </summary>
        private void Lines_ListBox_OnItemChanged(object sender, EventArgs e)
        {
            UpdateSavedLines();
            NotifyParent();
        }
        /// <summary>
        /// Replaces the saved names wholesale with the currently shown checked items. A saved name
        /// that is hidden by the filter is dropped from the list.
        /// </summary>
        private void Lines_ListBox_OnContextMenuClick(object sender, EventArgs e)
        {
            lines_checked_list?.Clear();
            var checkedItems = lines_context.Where(item => item.IsChecked).ToList();
            foreach (CheckableItem itm in checkedItems)
            {
                lines_checked_list.Add(itm.Name);
            }

            NotifyParent();
        }
        /// <summary>
        /// Only shown items are compared, so saved names that are currently filtered out stay in
        /// the list. Each name is added at most once.
        /// </summary>
        private void UpdateSavedLines()
        {
            if (lines_checked_list == null)
            {
                return;
            }
            foreach (CheckableItem itm in lines_context)
            {
                if (itm.IsChecked && !lines_checked_list.Contains(itm.Name))
                {
                    lines_checked_list.Add(itm.Name);
                }
                if (!itm.IsChecked && lines_checked_list.Contains(itm.Name))
                {
                    lines_checked_list.Remove(itm.Name);
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }

    /// <summary>
    /// Chooses the Active style for true and the Default style for false. A value that is not a
    /// bool makes the cast throw, and conversion back is not supported.
    /// </summary>
    public class filterLineStyleConvert : IValueConverter
    {
        public Style Default { get; set; }
        public Style Active { get; set; }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean promptMessageStyle = (Boolean)value;
            if (promptMessageStyle == true)
            {
                return Active;
            }
            else
            {
                return Default;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
