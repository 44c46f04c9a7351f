/*
 * Immutable event payload holding one class name, set only in the constructor; XDbClassView sends
 * null when no class ends up selected.
 */
namespace XDbReferenceUI
{
	/// <summary>
	/// Summary description for ClassSelectedEventArgs.
	/// </summary>
	public partial class ClassSelectedEventArgs
	{
        private string          m_classname;
        public ClassSelectedEventArgs( string classname )
        {
            m_classname = classname;
        }
        public string ClassName
        {
            get { return m_classname; }
        }
	}
}
