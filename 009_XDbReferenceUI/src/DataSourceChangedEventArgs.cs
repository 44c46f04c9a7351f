namespace XDbReferenceUI
{
    /// <summary>
    /// datasource selected event args
    /// </summary>
    public partial class DataSourceSelectedEventArgs
    {
        /// <summary>
        /// name of datasource
        /// </summary>
        public string Ds
        { get { return m_dsname; } }
    }
}
