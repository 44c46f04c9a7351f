/*
 * Serializable collection item that names an extension by assembly file and class name, passing
 * its name to the base constructor; both values are read-only after construction.
 */
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.PnPDataManager
{
    /// <summary>
    /// Information related to what extensions need to be loaded in a PnPDataManager instance
    /// </summary>
    [System.Serializable]
    public class DMExtension : PnPCollectionItem
    {
        private string m_assembly;
        private string m_classname;

        /// <summary>
        /// Leaves both fields empty rather than null.
        /// </summary>
        public DMExtension()
        {
            m_assembly = string.Empty;
            m_classname = string.Empty;
        }

        public DMExtension(string n, string ass, string clsname) : base(n)
        {
            m_assembly = ass;
            m_classname = clsname;
        }

        public string AssemblyFile
        {
            get { return m_assembly; }
        }

        public string ClassName
        {
            get { return m_classname; }
        }
    }
}
