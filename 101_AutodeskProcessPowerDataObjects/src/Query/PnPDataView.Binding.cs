/*
 * Makes the data view usable as a bindable list for a grid. Change notices come from the
 * underlying DataView: the view subscribes to it only while it has listeners, and passes notices
 * on unless Disconnected is set. Each result column becomes a RowViewProperty that reads and
 * writes through PnPRowView's indexer. ApplySort with a list of descriptions always sets the
 * DataView's Sort string; the single-column overload goes through SortBy so a
 * PrepareSortColumnEvent handler can supply its own order. Rows cannot be added or removed through
 * this list, only edited.
 */
using System.Collections;
using System.ComponentModel;
using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A data view as a list a grid binds to: its items are the row views (PnPRowView) in view order, its
    /// properties the result columns; sorting, filtering and change notices are the underlying view's.
    /// </summary>
    public partial class PnPDataView : IBindingListView, ITypedList
    {
        /// <summary>
        /// The view's own listeners; it is subscribed to the underlying view exactly while this is
        /// non-null.
        /// </summary>
        private ListChangedEventHandler m_listChanged;

        public event ListChangedEventHandler ListChanged
        {
            add
            {
                // Subscribe on the first listener only, so the underlying view holds no reference
                // to this view while nobody listens.
                if (m_listChanged == null)
                    ((IBindingList)m_view).ListChanged += OnViewListChanged;
                m_listChanged += value;
            }
            remove
            {
                m_listChanged -= value;
                // Unsubscribe once the last listener is gone.
                if (m_listChanged == null)
                    ((IBindingList)m_view).ListChanged -= OnViewListChanged;
            }
        }

        private void OnViewListChanged(object sender, ListChangedEventArgs e)
        {
            // The sender becomes this view; the event arguments are passed on unchanged.
            if (!Disconnected)
                m_listChanged?.Invoke(this, e);
        }

        /// <summary>The result columns as properties of the row views (the view's own tuple column left out).</summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Each column except the internal tuple column becomes one property, named after the
            // column.
            return new PropertyDescriptorCollection(m_view.Table.Columns.Cast<DataColumn>()
                .Where(c => c.ColumnName != PnPQueryResultTable.TupleColumn)
                .Select(c => (PropertyDescriptor)new RowViewProperty(c)).ToArray());
        }

        public void ApplySort(ListSortDescriptionCollection sorts)
        {
            // Drop any handler order so that indexing follows the DataView's Sort again; e.g. Name
            // ascending and Size descending give "[Name], [Size] DESC".
            m_sortOrder = null;
            m_view.Sort = string.Join(", ", sorts.Cast<ListSortDescription>()
                .Select(s => "[" + s.PropertyDescriptor.Name + "]" + (s.SortDirection == ListSortDirection.Descending ? " DESC" : string.Empty)));
        }

        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            // Routed through SortBy so a PrepareSortColumnEvent handler gets a chance to compare
            // the column its own way.
            SortBy(property, direction);
        }

        public void RemoveSort()
        {
            m_sortOrder = null;
            m_view.Sort = string.Empty;
        }

        /// <summary>
        /// A handler's order leaves the DataView's Sort empty, so m_sortOrder is checked as well.
        /// </summary>
        public bool IsSorted => m_sortOrder != null || !string.IsNullOrEmpty(m_view.Sort);
        public ListSortDescriptionCollection SortDescriptions => ((IBindingListView)m_view).SortDescriptions;
        public PropertyDescriptor SortProperty => ((IBindingList)m_view).SortProperty;
        public ListSortDirection SortDirection => ((IBindingList)m_view).SortDirection;
        public bool SupportsAdvancedSorting => true;
        public bool SupportsFiltering => true;
        public bool SupportsChangeNotification => true;
        public bool SupportsSearching => false;
        public bool SupportsSorting => true;
        public bool AllowEdit => true;
        /// <summary>
        /// Adding and removing are refused, matching the members below that throw; values can still
        /// be edited through the properties.
        /// </summary>
        public bool AllowNew => false;
        public bool AllowRemove => false;
        public bool IsFixedSize => true;
        public bool IsReadOnly => false;
        public bool IsSynchronized => false;
        public object SyncRoot => this;

        object IList.this[int index]
        {
            // Each read builds a fresh PnPRowView, so two reads of one index give different
            // objects.
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>The index of the row view of the same row, or -1.</summary>
        public int IndexOf(object value)
        {
            PnPRowView view = value as PnPRowView;
            if (view == null)
                return -1;
            for (int i = 0; i < m_view.Count; i++)
            {
                // Compared by RowId because row views are rebuilt on every read; a linear scan
                // that returns the first match.
                if (((PnPRowView)this[i]).RowId == view.RowId)
                    return i;
            }
            return -1;
        }

        public bool Contains(object value) => IndexOf(value) >= 0;

        public void CopyTo(Array array, int index)
        {
            // Copies in view order, so the array needs Count free slots from index onward.
            for (int i = 0; i < m_view.Count; i++)
                array.SetValue(this[i], index + i);
        }

        // The view shows query results: rows are added and removed through their tables, not through the view.
        public object AddNew() { throw new NotSupportedException(); }
        public int Add(object value) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }
        public void Insert(int index, object value) { throw new NotSupportedException(); }
        public void Remove(object value) { throw new NotSupportedException(); }
        public void RemoveAt(int index) { throw new NotSupportedException(); }
        /// <summary>
        /// Indexes are not kept; these calls do nothing.
        /// </summary>
        public void AddIndex(PropertyDescriptor property) { }
        public void RemoveIndex(PropertyDescriptor property) { }
        public int Find(PropertyDescriptor property, object key) { throw new NotSupportedException(); }

        /// <summary>A result column read and written through the row view.</summary>
        private sealed class RowViewProperty : PropertyDescriptor
        {
            private readonly DataColumn m_column;

            public RowViewProperty(DataColumn column)
                : base(column.ColumnName, null)
            {
                m_column = column;
            }

            public override Type ComponentType => typeof(PnPRowView);
            public override bool IsReadOnly => m_column.ReadOnly;
            public override Type PropertyType => m_column.DataType;
            public override bool CanResetValue(object component) => false;
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) => false;
            /// <summary>
            /// A missing value is given to the grid as DBNull.Value rather than null.
            /// </summary>
            public override object GetValue(object component) => ((PnPRowView)component)[m_column.ColumnName] ?? DBNull.Value;
            public override void SetValue(object component, object value) { ((PnPRowView)component)[m_column.ColumnName] = value; }
        }
    }
}
