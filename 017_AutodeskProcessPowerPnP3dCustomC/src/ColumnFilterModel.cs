/*
 * Backs one column's filter dropdown in a CatalogListView. The column's distinct values are read
 * from the list view's FilterdropSource by Tag, sorted, and fed into Items 20 at a time, and the
 * entry at index 0 is kept whenever the list is reloaded. A full rebuild runs when the list view
 * raises ColumnFilterSourceChangedEvent for this tag or for all columns. A catalog row edit
 * reported through SnCManager patches Items in place. Toggling any value's check state raises a
 * CheckedString change, and CheckedString is rebuilt from every loaded value, not only the page on
 * screen. The two converters map a FilterButtonStatus to a visibility or a button style.
 */
using Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties;
using Autodesk.ProcessPower.PnPHIGControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class ColumnFilterModel:INotifyPropertyChanged
    {
        /// <summary>
        /// Entries shown in the dropdown. LoadMoreItems removes entries from index 1 onward, so the
        /// entry at index 0 survives reloads.
        /// </summary>
        public ObservableCollection<ColumnFilterItem> Items { get; set; } = new ObservableCollection<ColumnFilterItem>();
        public string CheckedString
        {
            get
            {
                // The getter always recomputes from m_alldata and ignores m_checkedString. The
                // setter is only useful for raising the change notification.
                return GetCheckedString();
            }
            set
            {
                m_checkedString = value;
                OnPropertyChanged(nameof(CheckedString));
            }
        }
        public int ComboboxIndex { get; set; } = -1;

        public string Tag
        {
            get
            {
                return m_tag;
            }
            set
            {
                m_tag = value;
                OnPropertyChanged(nameof(Tag));
            }
        }

        /// <summary>
        /// m_alldata is not loaded here. LoadMoreItems, ResetAllItems, GetCheckedString and the
        /// CheckedString getter all loop over m_alldata, so they need UpdateDropdownSource to have
        /// run first, otherwise looping over null throws.
        /// </summary>
        public ColumnFilterModel(string propname, CatalogListView listview, SnCManager snCManager,bool isSize)
        {
            m_listview = listview;
            m_listview.ColumnFilterSourceChangedEvent += (a) =>
            {
                // A null or empty argument refreshes every column's model. Any other argument
                // refreshes only the model whose Tag matches it exactly, case-sensitively.
                if (string.IsNullOrEmpty(a) || a == this.Tag) 
                { 
                   UpdateDropdownSource();
                }
             
            };
            Tag = propname;
            m_isSize = isSize;
            m_source = listview.FilterdropSource;
            m_sncManager = snCManager;
            m_sncManager.AddHandler(ColumnFilterModel_Handler);
            Items.CollectionChanged += Items_CollectionChanged;                                                         
        }

        void UpdateDropdownSource()
        {
            m_currentPage = 0;

            // The indexer throws if Tag is not a key of FilterdropSource. This line sits outside
            // the try block, so that exception reaches whoever raised the event.
            HashSet<ColumnFilterItem > source = m_listview.FilterdropSource[this.Tag];
            // A set of exactly two entries loses any entry named IDS_EMPTY and then holds one. The
            // set belongs to the list view's dictionary, so the removal changes it for every other
            // reader too.
            if (2 == source.Count)
            {
                source.RemoveWhere(item => item.Name == Resources.IDS_EMPTY);
            }
            // The sort uses the column-aware comparer, and ToList takes a snapshot. Later changes
            // to the set do not show up until the next rebuild.
            m_alldata = source.Order(new ComboBoxItemCustomCompareEx(this.Tag)).ToList();

            // Handlers go on every loaded value, not only the visible page. Because of this,
            // ResetAllItems on values that were never paged in still raises CheckedString changes.
            AttachItemHandlers(m_alldata);
            // An exception from loading the first page is caught here and does not reach the event
            // raiser. Items may then hold only part of the page.
            try
            {
                LoadMoreItems();
            }
            catch
            {

            }
        }

        public void LoadMoreItems()
        {
            // Page n covers positions n×20 to n×20+19. For example, page 1 takes values 20 through
            // 39.
            var pagedItems = m_alldata.Skip(m_currentPage * ColumnFilterModel.PageSize).Take(ColumnFilterModel.PageSize);
            // When the first page loads again, every entry except index 0 is removed. For example,
            // with 45 entries the loop runs 44 times, each time removing index 1, which leaves one
            // entry.
            if (m_currentPage == 0 && Items.Count > 1)
            {
                int i = this.Items.Count;
                for (int j = 1; j < i; j++)
                {
                    this.Items.RemoveAt(1);
                }
            }
            foreach (var item in pagedItems)
            {
                // Values are compared by name, ignoring case. This keeps the retained index 0
                // entry from appearing twice, and names that differ only in case appear once.
                if (this.Items.FirstOrDefault(x => string.Compare(x.Name, item.Name, System.StringComparison.OrdinalIgnoreCase) == 0)
                    == null)
                {
                    this.Items.Add(item);
                }
            }
            // The page index advances even when the slice was empty, so calls made past the end
            // add nothing.
            m_currentPage++;

        }

        public void ResetAllItems()
        {
            foreach (var item in m_alldata)
            {
                // Each change raises PropertyChanged, so every value that is unchecked triggers
                // its own CheckedString notification.
                item.Check_Status = false;
            }
        }

        /// <summary>
        /// Joins the names of checked values with commas, in sorted order. For example, checked "A"
        /// and "C" give "A,C", and nothing checked gives an empty string.
        /// </summary>
        public string GetCheckedString()
        {
            string checkedStr = string.Empty;
            foreach (ColumnFilterItem item in m_alldata)
            {
                if (item.Check_Status)
                {
                    if (string.IsNullOrEmpty(checkedStr))
                    { 
                        checkedStr = item.Name;
                    }
                    else
                    {
                        checkedStr += string.Format(",{0}", item.Name);
                    }
                }
            }
            return checkedStr;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void ColumnFilterModel_Handler(object sender, SpecAndCatalog_EventArgs e)
        {
            ColunmFilterSourceUpdateData data = e.Data as ColunmFilterSourceUpdateData;
            // Only catalog-editor column-source updates are handled. The event must carry a
            // NewRow, and its IsSize flag must match this model, so size and non-size columns stay
            // apart.
            if (e.EventType == SnCEventType.eUpdateColumnFilterSource_CatalogEditorV2)
            {
                if (null == data?.NewRow)
                    return;

                if (data.IsSize != this.m_isSize)
                    return;

                // A row that has an OldRow is an edit. If this column's value changed, ignoring
                // case, the matching entry in Items is renamed in place.
                if (null != data.OldRow)
                {
                    string oldv = data.OldRow.PropertyValue(this.Tag).ToString();
                    string newv = data.NewRow.PropertyValue(this.Tag).ToString();
                    if (0 != string.Compare(oldv, newv, StringComparison.OrdinalIgnoreCase))
                    {
                        // FirstOrDefault on an int gives 0 when nothing matches. So "not found"
                        // and "found at index 0" both fail the check below, and the entry at index
                        // 0 is never renamed.
                        var removeModel = Items.Where(x => string.Compare(x.Name, oldv, StringComparison.OrdinalIgnoreCase) == 0).Select(x => Items.IndexOf(x)).FirstOrDefault();
                        if (removeModel > 0)
                        {
                            // Finds this column's ComboBox in the list view's visual tree by Tag,
                            // ignoring case. Every ComboBox in that tree needs a non-null Tag, or
                            // ToString throws.
                            ComboBox ButtonOrNull = m_listview.FindVisualChilds<ComboBox>().Where(c => string.Compare(c.Tag.ToString(), Tag, StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();
                            if (null != ButtonOrNull)
                            {
                                Items[removeModel].Name = newv;
                                // The selection is moved onto the renamed entry only when an entry
                                // other than index 0 is currently selected.
                                if (ButtonOrNull.SelectedIndex > 0)
                                {
                                    ButtonOrNull.SelectedIndex = removeModel;
                                }

                            }
                        }
                    }
                }
                else
                {
                    // A row with no OldRow is new. Its value is added if it is missing, or
                    // selected if it is present.
                    string newv = data.NewRow.PropertyValue(this.Tag).ToString();
                    var ButtonOrNull = m_listview.FindVisualChilds<ComboBox>().Where(c => string.Compare(c.Tag.ToString(),Tag,StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();
                    if (null != ButtonOrNull)
                    {
                        // DefaultIfEmpty(-1) makes "not found" come out as -1, so a match at index
                        // 0 counts as found here, unlike in the rename branch.
                        var index = Items.Where(x => string.Compare(x.Name, newv, StringComparison.OrdinalIgnoreCase) == 0).Select(x => Items.IndexOf(x)).DefaultIfEmpty(-1).First();
                        if (index < 0)
                        {
                            // The new entry goes into Items only. m_alldata, which
                            // GetCheckedString reads, stays unchanged until the next
                            // UpdateDropdownSource.
                            var model = new ColumnFilterItem(newv, false);
                            AttachItemHandlers(new[] {model});
                            // Adding to Items also triggers Items_CollectionChanged. That handler
                            // unsubscribes before it subscribes, so the entry ends up with a
                            // single handler.
                            this.Items.Add(model);
                        }
                        else
                        {
                            if (ButtonOrNull.SelectedIndex > 0)
                            {
                                ButtonOrNull.SelectedIndex = index;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps item subscriptions in step with Items for adds and removals, so entries taken out
        /// of the dropdown no longer raise CheckedString changes.
        /// </summary>
        void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // 处理新项的 PropertyChanged
            if (e.NewItems != null)
            {
                foreach (ColumnFilterItem item in e.NewItems)
                {
                    // 防止重复订阅（某些场景下 NewItems 也会包含已存在的项）
                    item.PropertyChanged -= OnItemPropertyChanged;
                    item.PropertyChanged += OnItemPropertyChanged;
                }
            }

            // 处理移除的项的 PropertyChanged
            if (e.OldItems != null)
            {
                foreach (ColumnFilterItem item in e.OldItems)
                {
                    item.PropertyChanged -= OnItemPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Unsubscribing before subscribing makes this safe to call again on the same items, which
        /// happens on every UpdateDropdownSource.
        /// </summary>
        void AttachItemHandlers(IEnumerable<ColumnFilterItem> items)
        {
            if (items == null)
                return;
            foreach (var collectionItem in items)
            {
                collectionItem.PropertyChanged -= OnItemPropertyChanged;
                collectionItem.PropertyChanged += OnItemPropertyChanged;
            }
        }
        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Check_Status change is passed on, and it is re-raised as a CheckedString
            // change.
            if (e.PropertyName == nameof(ColumnFilterItem.Check_Status))
            {
                OnPropertyChanged(nameof(CheckedString));
            }
        }
        private const int PageSize = 20;
        /// <summary>
        /// The index of the next page to load. UpdateDropdownSource resets it to 0.
        /// </summary>
        private int m_currentPage;

        private bool m_isSize;
        private List<ColumnFilterItem> m_alldata;
        private SnCManager m_sncManager;
        Dictionary<string, HashSet<ColumnFilterItem>> m_source;

        private string m_checkedString = string.Empty;
        private string m_tag;
        private CatalogListView m_listview;
    }

    /// <summary>
    /// FilterButtonStatus.Default collapses the bound element and any other status shows it. The
    /// cast throws if the value is not a FilterButtonStatus, and ConvertBack throws, so the binding
    /// must be one-way.
    /// </summary>
    public class FilterButtonStatusToVisibility:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            switch ((FilterButtonStatus)value)
            {
                case FilterButtonStatus.Default:
                    return Visibility.Collapsed;
                default:
                    return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps each FilterButtonStatus to one of three styles assigned in XAML, and any unlisted
    /// status gets Default. A style that was never assigned comes back as null.
    /// </summary>
    public class FilterButtonStyleConvert : IValueConverter
    {
        public Style Default { get; set; }

        public Style Active { get; set; }

        public Style Actived { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            FilterButtonStatus status = (FilterButtonStatus)value;
            switch (status)
            {
                case FilterButtonStatus.Default:
                    return Default;
                case FilterButtonStatus.Active:
                    return Active;
                case FilterButtonStatus.Actived:
                    return Actived;
                default:
                    return Default;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    


}
