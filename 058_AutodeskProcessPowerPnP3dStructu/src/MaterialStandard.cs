/*
 * Holds a material standard's name, local name and description as three read-only strings. The
 * internal constructor stores them as passed, null included, and each getter returns its field, so
 * only a subclass can change them afterwards.
 */
using System;

namespace Autodesk.ProcessPower.PnP3dStructureObjects
{
    /// <summary>
    /// MaterialStandard is a combination of a Name, a LocalName and a Description
    /// </summary>
    public class MaterialStandard
    {
        protected String m_Name;
        protected String m_LocalName; 
        protected String m_Description;

        internal MaterialStandard(String name, String localName, String description)
        {
            m_Name        = name;
            m_LocalName   = localName;
            m_Description = description;
        }

        public String Name
        {
            get { return m_Name; }
        }

        public String LocalName
        {
            get { return m_LocalName; }
        }

        public String Description
        {
            get { return m_Description; }
        }
    }
}
