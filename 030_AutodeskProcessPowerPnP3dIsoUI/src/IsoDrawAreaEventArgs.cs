/*
 * Event data that tells listeners whether a draw area exists; the constructor sets the value and
 * the property can change it later.
 */
using System;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class IsoDrawAreaEventArgs : EventArgs
    {
        private bool m_DoesDrawAreaExist;
        public bool DoesDrawAreaExist
        {
            get
            {
                return m_DoesDrawAreaExist;
            }
            set
            {
                if (value == m_DoesDrawAreaExist)
                {
                    return;
                }
                m_DoesDrawAreaExist = value;
            }
        }

        public IsoDrawAreaEventArgs(bool exist)
        {
            m_DoesDrawAreaExist = exist;
        }
    }
}
