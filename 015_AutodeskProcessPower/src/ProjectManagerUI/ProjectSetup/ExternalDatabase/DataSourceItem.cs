/*
 * Holds one external data source shown in the settings list: its name, its connection string, an
 * optional tag and whether a connection attempt succeeded. Setting IsConnectable drives
 * WarningVisibility. Only WarningVisibility and Name raise PropertyChanged, so those are the only
 * changes that bindings see. Provider and ToolTip parse ConnectionString when first read, using an
 * OleDbConnectionStringBuilder that is created once and then shared by both.
 */
using System;
using System.ComponentModel;
using System.Data.OleDb;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    public class DataSourceItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true, so the warning stays collapsed until a caller reports a failed connection.
        /// </summary>
        private bool m_bIsConnectable = true;

        private string m_name;

        private Visibility m_warningVisibility = Visibility.Collapsed;

        /// <summary>
        /// Built from the first non-empty ConnectionString that Provider or ToolTip sees and reused
        /// after that; neither property rebuilds it.
        /// </summary>
        private OleDbConnectionStringBuilder m_builder = null;

        public event PropertyChangedEventHandler PropertyChanged;
        protected internal void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Whether the data source could be connected.
        /// </summary>
        public bool IsConnectable
        {
            get { return m_bIsConnectable; }
            set 
            { 
                m_bIsConnectable = value;
                // Going through WarningVisibility is what raises the change notification: false
                // gives Visible and true gives Collapsed.
                WarningVisibility = m_bIsConnectable ? Visibility.Collapsed : Visibility.Visible;                
            }
        }

        public object Tag { get; set; } = null;

        /// <summary>
        /// The visibility of 'Warning' on UI, if it is not connectable, 
        /// the warning will be shown.
        /// </summary>
        public Visibility WarningVisibility
        {
            get { return m_warningVisibility; }
            set 
            { 
                m_warningVisibility = value;

                NotifyPropertyChanged("WarningVisibility");
            }
        }

        public string Name
        {
            get { return m_name; }
            set 
            { 
                m_name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// connection string used to connect database.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// It is the provider of datasource, like, SQLLocalDB, Microsoft.Jet.OleDb4.0
        /// </summary>
        public string Provider
        {
            get
            {
                // A null or empty connection string returns null without creating the builder.
                if (string.IsNullOrEmpty(ConnectionString))
                {
                    return null;
                }

                if (m_builder == null)
                {
                    m_builder = new OleDbConnectionStringBuilder(ConnectionString);
                }

                return m_builder?.Provider;
            }
        }

        /// <summary>
        /// Tool tip to give user information of the data sources
        /// </summary>
        public string ToolTip
        {
            get
            {
                if (string.IsNullOrEmpty(ConnectionString))
                {
                    return null;
                }

                if (m_builder == null)
                {
                    m_builder = new OleDbConnectionStringBuilder(ConnectionString);
                }

                string provider = m_builder.Provider;
                string dataSource = m_builder.DataSource;
                object initialCatelog = null;
                
                // When the source is connectable, tip starts as null, and C# concatenation treats
                // null as empty, so the text begins directly with the data source line.
                string tip = IsConnectable? null : (LocalResources.IDS_XDB_DS_UNAVAILABLE + Environment.NewLine);
                // Example: Provider=SQLOLEDB;Data Source=srv;Initial Catalog=db gives three lines
                // (data source, catalog, provider), while a string without Initial Catalog gives
                // only the data source and provider lines.
                if (m_builder.TryGetValue("Initial Catalog", out initialCatelog))
                {
                    tip += $"{LocalResources.IDS_XDB_DS_DATA_SOURCE}= {dataSource}{Environment.NewLine}" +
                                $"{LocalResources.IDS_XDB_DS_INITIAL_CATALOG}={initialCatelog.ToString()}{Environment.NewLine}" +
                                $"{LocalResources.IDS_XDB_DS_PROVIDER}= {provider}";
                }
                else
                {
                    tip += $"{LocalResources.IDS_XDB_DS_DATA_SOURCE}= {m_builder.DataSource}{Environment.NewLine}" +
                                $"{LocalResources.IDS_XDB_DS_PROVIDER}= {m_builder.Provider}";

                }
                

                return tip;
            }
        }

        /// <summary>
        /// Returns Name, which is null if it was never set.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
