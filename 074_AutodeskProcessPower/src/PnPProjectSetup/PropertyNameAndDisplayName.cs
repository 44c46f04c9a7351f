/*
 * Adds a ValidationOnly flag to the name/display-name pair, plus a Self property that returns the
 * same instance.
 */
using Autodesk.ProcessPower.InteropUtils;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class PropertyNameAndDisplayName:NameAndDisplayName
    {
        private bool  m_bValidationOnly = false;
        /// <summary>
        /// Returns this object rather than a copy, so a binding can refer to the whole item.
        /// </summary>
        public PropertyNameAndDisplayName Self
        {
            get            
            {
                return this;
            }
        }
        public bool ValidationOnly
        {
            get
            {
                return m_bValidationOnly;
            }
            set
            {
                m_bValidationOnly = value;            
            }
        }
    }
}
