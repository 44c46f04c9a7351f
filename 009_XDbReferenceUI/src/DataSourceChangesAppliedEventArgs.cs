/*
 * Immutable event payload pairing a data source name with a flag, both fixed at construction;
 * XDbDataSource raises it from its Apply handler after the database has been updated.
 */
namespace XDbReferenceUI
{
	/// <summary>
	/// Summary description for DataSourceChangesAppliedEventArgs.
	/// </summary>
	public partial class DataSourceChangesAppliedEventArgs
	{
        private string      m_dsname;
        private bool        m_bNew;
        public DataSourceChangesAppliedEventArgs( string dsname, bool bNew )
        {
            m_dsname = dsname;
            m_bNew = bNew;
        }
        public string DataSourceName
        {
            get { return m_dsname; }
        }
        public bool IsNew
        {
            get { return m_bNew; }
        }
	}
}
