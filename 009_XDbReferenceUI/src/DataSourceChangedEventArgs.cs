namespace XDbReferenceUI
{
    /// <summary>
    /// datasource selected event args
    /// </summary>
    public class DataSourceSelectedEventArgs
    {
        /// <summary>
        /// The datasource name is stored as passed, null included, and is read-only through Ds.
        /// </summary>
        public DataSourceSelectedEventArgs(string ds)
        {
            m_ds = ds;
        }

        /// <summary>
        /// name of datasource
        /// </summary>
        public string Ds
        { get { return m_ds; } }

        /// <summary>
        /// data member
        /// </summary>
        private string m_ds;
    }

    /// <summary>
    /// datasource changed event handler delegate
    /// </summary>
    public delegate void DataSourceSelectedHandler(object sender, DataSourceSelectedEventArgs e);
}
