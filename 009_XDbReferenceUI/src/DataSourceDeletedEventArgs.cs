/*
 * Immutable event payload naming one data source; XDbDataSources raises it after removing that
 * source from the database and rebuilding its list.
 */
namespace XDbReferenceUI
{
	/// <summary>
	/// Summary description for DataSourceDeletedEventArgs.
	/// </summary>
	public partial class DataSourceDeletedEventArgs
	{
        private string          m_dsname;
        public DataSourceDeletedEventArgs( string dsname )
        {
            m_dsname = dsname;
        }
        public string DataSourceName
        {
            get { return m_dsname; }
        }
	}
}
