namespace XDbReferenceUI
{
    /// <summary>
    /// datasource deleted event args
    /// </summary>
    public partial class DataSourceDeletedEventArgs
    {
        public string DeletedDsName
        { get { return m_dsname; } }
    }
}
