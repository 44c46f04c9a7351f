namespace XDbReferenceUI
{
    /// <summary>
    /// class selected event args
    /// </summary>
    public class ClassSelectedEventArgs
    {
        /// <summary>
        /// The descriptor is stored as given, without checks, and cannot be changed after
        /// construction.
        /// </summary>
        public ClassSelectedEventArgs(string classDesc)
        {
            m_cls = classDesc;
        }

        /// <summary>
        /// readonly property class descriptor
        /// </summary>
        public string Class
        { get { return m_cls; } }

        /// <summary>
        /// data member
        /// </summary>
        private string m_cls;
    }

    /// <summary>
    /// class selected event handler delegate
    /// </summary>
    public delegate void ClassSelectedHandler(object sender, ClassSelectedEventArgs e);
}
