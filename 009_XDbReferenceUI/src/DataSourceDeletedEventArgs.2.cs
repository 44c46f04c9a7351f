namespace XDbReferenceUI
{
    /// <summary>
    /// datasource deleted event args
    /// </summary>
    public class DataSourceDeletedEventArgs
    {
        /// <summary>
        /// Holds the name of the deleted datasource. It is set only here and is read-only
        /// afterwards.
        /// </summary>
        public DataSourceDeletedEventArgs(string strDeletedDs)
        {
            m_strDeletedDs = strDeletedDs;
        }

        public string DeletedDsName
        { get { return m_strDeletedDs; } }

        private string m_strDeletedDs;
    }

    /// <summary>
    /// datasource deleted event handler delegate
    /// </summary>
    public delegate void DataSourceDeletedHandler(object sender, DataSourceDeletedEventArgs e);
}
