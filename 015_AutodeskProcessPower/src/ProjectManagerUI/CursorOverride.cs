/*
 * Swaps a control's cursor for the given one on construction and puts the saved cursor back on
 * Dispose, so a using block scopes the change.
 */
using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class CursorOverride : IDisposable
    {
        Control m_ctrl;
        Cursor m_csr;
        public CursorOverride(Control ctrl, Cursor csr)
        {
            m_ctrl = ctrl;
            m_csr = ctrl.Cursor;
            m_ctrl.Cursor = csr;
        }
        public void Dispose()
        {
            m_ctrl.Cursor = m_csr;
        }
    }
}
