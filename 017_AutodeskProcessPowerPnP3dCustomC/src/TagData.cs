/*
 * Pairs a property's internal name with its display name. ToString returns the internal name, so a
 * control that shows this object as text without a template shows PropertyName, not
 * PropertyDisplayName.
 */
namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class TagData
    {
        private string m_PropertyName = string.Empty;
        private string m_PropertyDisplayName = string.Empty;

        public string PropertyName
        {
            get
            {
                return m_PropertyName;
            }
            set
            {
                m_PropertyName = value;
            }
        }

        public string PropertyDisplayName
        {
            get
            {
                return m_PropertyDisplayName;
            }
            set
            {
                m_PropertyDisplayName = value;
            }
        }

        public TagData(string PN, string PDN)
        {
            m_PropertyName = PN;
            m_PropertyDisplayName = PDN;
        }

        public override string ToString()
        {
            return PropertyName;
        }
    }

}
