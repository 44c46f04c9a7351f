/*
 * Immutable event payload naming one data source; XDbDataSources raises it when a name is picked
 * in its list, and with null when SelectedItem is cleared.
 */
namespace XDbReferenceUI
{
	/// <summary>
	/// Summary description for DataSourceSelectedEventArgs.
	/// </summary>
	public partial class DataSourceSelectedEventArgs
	{
        private string          m_dsname;
        public DataSourceSelectedEventArgs( string dsname )
        {
            m_dsname = dsname;
        }
        public string DataSourceName
        {
            get { return m_dsname; }
        }
	}
}
