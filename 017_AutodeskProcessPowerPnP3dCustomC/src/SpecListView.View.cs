using System.Collections;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// The spec sheet rows in a list (the spec viewer's upper list): a selection change or a double click is sent
    /// through the view's SnC manager; the search text filters the rows shown by their text.
    /// </summary>
    public partial class SpecListView
    {
        private readonly ListView m_list = new ListView();
        private readonly SnCManager m_manager;
        private string m_searchText = string.Empty;

        public SpecListView(ref SnCManager manager, ParentType parentType, bool isReadOnly)
        {
            m_manager = manager;
            Parent_Type = parentType;
            IsReadOnly = isReadOnly;
            m_list.SelectionChanged += (s, e) => Raise(SnCEventType.OnDataGridSelectionChangedEvent);
            m_list.MouseDoubleClick += (s, e) => Raise(SnCEventType.OnDataGridDoubleClickEvent);
            Content = m_list;
        }

        public ParentType Parent_Type { get; private set; }

        public bool IsReadOnly { get; private set; }

        /// <summary>Set before SetDataContext when the rows come from another spec than the last ones.</summary>
        public bool LastOpenSpecChanged { get; set; }

        public string SearchText
        {
            get { return m_searchText; }
            set
            {
                m_searchText = value ?? string.Empty;
                m_list.Items.Filter = m_searchText.Length == 0 ? null
                    : new System.Predicate<object>(row => row != null && row.ToString().IndexOf(m_searchText, System.StringComparison.OrdinalIgnoreCase) >= 0);
            }
        }

        public void ClearSearchText()
        {
            SearchText = string.Empty;
        }

        /// <summary>Shows the rows; rows of another spec start with nothing selected.</summary>
        public void SetDataContext(ArrayList rows)
        {
            DataContext = rows;
            m_list.ItemsSource = rows;
            if (LastOpenSpecChanged)
                m_list.SelectedIndex = -1;
        }

        public ArrayList GetSelectedRows()
        {
            return new ArrayList(m_list.SelectedItems);
        }

        /// <summary>Keeps the column settings (the spec list's columns are in the settings of this library).</summary>
        public void SaveColumnSetting()
        {
            Properties.Settings.Default.Save();
        }

        private void Raise(SnCEventType type)
        {
            if (m_manager != null)
                m_manager.RaiseEvent(this, new SpecAndCatalog_EventArgs(type, new RootEventArgsData()));
        }
    }
}
