namespace XDbReferenceUI
{
    /// <summary>
    /// class selected event args
    /// </summary>
    public partial class ClassSelectedEventArgs
    {
        /// <summary>
        /// readonly property class descriptor
        /// </summary>
        public string Class
        { get { return m_classname; } }
    }
}
