using System;

namespace Autodesk.ProcessPower.PnP3dStructureObjects
{
    /// <summary>
    /// ShapeType performs a shape from a specific standard as:
    /// name, reference name in the standard (part family id) and number in the standard
    /// </summary>
    public class ShapeType
    {
        protected String m_Name;
        protected String m_PartFamilyId;
        protected int    m_Number;

        /// <summary>
        /// Name, PartFamilyId and Number are stored without checks, so Number may be zero or
        /// negative.
        /// </summary>
        internal ShapeType(String name, String partFamilyId, int number)
        {
            m_Name         = name;
            m_PartFamilyId = partFamilyId;
            m_Number       = number;
        }

        public String Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// This presumably relates a type to ShapeSize entries carrying the same PartFamilyId.
        /// </summary>
        public String PartFamilyId
        {
            get { return m_PartFamilyId; }
        }

        public int Number
        {
            get { return m_Number; }
        }
    }
}
