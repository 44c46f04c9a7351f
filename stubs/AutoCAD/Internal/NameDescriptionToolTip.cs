// Stands in for the host's name/description tooltip window (Autodesk.AutoCAD.Internal.Windows.NameDescriptionToolTip):
// a title and detail text shown at the cursor; here shown as a WinForms tooltip on the active form.
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Internal.Windows
{
    public class NameDescriptionToolTip
    {
        private ToolTip m_tip;
        private Control m_owner;

        public string Title { get; set; }
        public string Details { get; set; }
        public bool TitleIsBold { get; set; }
        public bool ShowDetails { get; set; }
        /// <summary>Whether a line separates the title from the details.</summary>
        public bool ShowSeparator { get; set; } = true;

        public void Show()
        {
            m_owner = Form.ActiveForm;
            if (m_owner == null)
                return;
            if (m_tip == null)
                m_tip = new ToolTip();
            m_tip.ToolTipTitle = Title ?? string.Empty;
            m_tip.Show(ShowDetails ? Details ?? string.Empty : string.Empty, m_owner, m_owner.PointToClient(Cursor.Position));
        }

        public bool IsOpen()
        {
            return m_owner != null;
        }

        public void Close(bool immediately)
        {
            if (m_tip != null && m_owner != null)
                m_tip.Hide(m_owner);
            m_owner = null;
        }
    }
}
