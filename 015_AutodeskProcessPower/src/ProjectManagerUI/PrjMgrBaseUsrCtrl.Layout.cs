using System.Drawing;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public abstract partial class PrjMgrBaseUsrCtrl
    {
        /// <summary>
        /// Fits the search box to the width of the tree above it (Commands keeps the tree 20 pixels narrower than its
        /// panel) and keeps the search button flush with the box's right edge.
        /// </summary>
        public void AdjustTextBoxSearchSize()
        {
            int width = m_treeView.Width - (m_TextBoxSearch.Location.X - m_treeView.Location.X);
            if (width > m_btnSearch.Width)
                m_TextBoxSearch.Width = width;
            m_btnSearch.Location = new Point(m_TextBoxSearch.Location.X + m_TextBoxSearch.Width - m_btnSearch.Width, m_TextBoxSearch.Location.Y);
        }

        /// <summary>The additional-information panel collapsed: the tree's panel takes the room.</summary>
        private void collapsiblePanelAdditionalInfo_Collapsed(object sender, System.EventArgs e)
        {
            m_AdditionalInfoUserCtrl.Visible = false;
        }

        /// <summary>Its header button clicked: the panel shows the session's work history when it opens.</summary>
        private void collapsiblePanelAdditionalInfo_HdBtnClicked(object sender, FireEventArgs e)
        {
            m_AdditionalInfoUserCtrl.Visible = true;
            m_AdditionalInfoUserCtrl.PopulateWorkHistoryGrid(true);
        }

        private void collapsiblePanelAdditionalInfo_Resize(object sender, System.EventArgs e)
        {
            m_AdditionalInfoUserCtrl.Width = m_collapsiblePanelAdditionalInfo.ClientSize.Width;
        }
    }
}
