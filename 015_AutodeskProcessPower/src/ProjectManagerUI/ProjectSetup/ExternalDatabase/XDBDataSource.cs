using Autodesk.ProcessPower.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    /// <summary>
    /// View model for the panel. It backs the ListBox items, the selected item and the Remove
    /// button state.
    /// </summary>
    public class XDBDataSource : INotifyPropertyChanged
    {
        private List<DataSourceItem> m_dataSources = new List<DataSourceItem>();

        private DataSourceItem m_currentDataSource;

        public event PropertyChangedEventHandler PropertyChanged;
        protected internal void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// List of all exist data source which will be shown in UI
        /// </summary>
        public List<DataSourceItem> DataSources
        {
            get { return m_dataSources; }
            set 
            {
                m_dataSources = value;
                NotifyPropertyChanged("DataSources");
            }
        }

        /// <summary>
        /// Current data source, used to be removed.
        /// </summary>
        public DataSourceItem CurrentDataSource
        {
            get { return m_currentDataSource; }
            set 
            {
                m_currentDataSource = value;
                // Only IsRemoveEnabled depends on the selection, so only that property is
                // announced. The ListBox sets this through its TwoWay SelectedItem binding.
                NotifyPropertyChanged("IsRemoveEnabled");
            }
        }

        /// <summary>
        /// It could not be removed when no current datasource.
        /// </summary>
        public bool IsRemoveEnabled
        {
            get
            {
                return m_currentDataSource != null;
            }
        }

        /// <summary>
        /// Parse a xdb manager to get list of 'DataSourceItem', update list 'DataSources'
        /// </summary>
        /// <param name="mgr">xdb manager</param>
        internal void InitializeDataSources(PnPXDbReferenceManager mgr)
        {
            var sources = XDBUtils.GetDataSources(mgr, true);
            if (sources == null || sources.Count == 0)
            {
                // A null or empty result leaves the current list untouched.
                return;
            }

            m_dataSources = sources;
            NotifyPropertyChanged("DataSources");
        }

        /// <summary>
        /// Create a data source item
        /// </summary>
        /// <param name="name">data source name</param>
        /// <param name="connstr">connection string</param>
        /// <returns></returns>
        internal DataSourceItem AddDataSource(string name, string connstr)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(connstr))
            {
                return null;
            }

            PnPXDbDatasource datasource = new PnPXDbDatasource()
            {
                Name = name,
                ConnectionString = connstr
            };

            bool isConnectable = false;
            try
            {
                // Connects with an empty user and password. Any exception marks the source
                // unconnectable, and the item is still added so that it can be flagged.
                datasource.Connect(string.Empty, string.Empty);
                isConnectable = true;
            }
            catch { }

            //consider the case of unavailable data source
            //maybe it is the server name does not correct.
            DataSourceItem dsItem = new DataSourceItem()
            {
                Name = name,
                ConnectionString = connstr,
                IsConnectable = isConnectable
            };

            m_dataSources.Add(dsItem);
            // ItemsSource is a plain List. Assigning a new instance makes the binding see a
            // changed value and refresh. Raising the notification with the same reference would
            // not redraw the items.
            m_dataSources = new List<DataSourceItem>(m_dataSources);
            NotifyPropertyChanged("DataSources");
            return dsItem;
        }

        /// <summary>
        /// remove a data source
        /// </summary>
        /// <param name="dsItem">the data source to be removed</param>
        internal void RemoveDataSource(DataSourceItem dsItem)
        {
            if (dsItem == null)
            {
                return;
            }

            m_dataSources.Remove(dsItem);
            m_dataSources = new List<DataSourceItem>(m_dataSources);
            NotifyPropertyChanged("DataSources");
        }

        /// <summary>
        /// Update datasource based on new name
        /// </summary>
        /// <param name="oldName"></param>
        /// <param name="newName"></param>
        internal void UpdateSources(string oldName, string newName)
        {
            // Matches ignoring case and renames only the first match.
            var ds = m_dataSources.Where(d => string.Compare(d.Name, oldName, StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();
            if (ds != null)
            {
                ds.Name = newName;
                // The item's Name setter already raises its own notification. This one is raised
                // on the same list reference.
                NotifyPropertyChanged("DataSources");
            }
        }
    }
}
