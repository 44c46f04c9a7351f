using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ReportCreatorUtils.Database;
using System.Xml;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Project
{
    /// <summary>
    /// Project item.
    /// </summary>
    public class ProjectItem
    {
        private string m_itemName;

        /// <summary>
        /// The item name is the XML element name, not any name attribute.
        /// </summary>
        internal ProjectItem(XmlNode node)
        {
            m_itemName = node.Name;
        }

        /// <summary>
        /// Project item name (XML element name).
        /// </summary>
        public string ItemName
        {
            get { return m_itemName; }
        }

        /// <summary>
        /// Is the project item valid?
        /// </summary>
        public virtual bool IsValid
        {
            // Subclasses may make validity stricter; at this level, only an empty element name is
            // invalid.
            get { return !string.IsNullOrEmpty(m_itemName); }
        }

        internal ProjectItem(string itemName)
        {
            m_itemName = itemName;
        }
    }
}
