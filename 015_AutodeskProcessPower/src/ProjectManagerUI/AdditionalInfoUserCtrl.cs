using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The project manager's "additional information" panel: the work history of this session, one row per drawing
    /// opened from the project (its guid, the work history entry kept for it, and when its file was last written).
    /// </summary>
    public class AdditionalInfoUserCtrl : UserControl
    {
        private readonly DataGridView m_gridWorkHistory;

        public AdditionalInfoUserCtrl()
        {
            m_gridWorkHistory = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            m_gridWorkHistory.Columns.Add("DrawingGuid", "Drawing");
            m_gridWorkHistory.Columns.Add("WorkHistory", "Work history");
            m_gridWorkHistory.Columns.Add("LastModified", "Last modified");
            Controls.Add(m_gridWorkHistory);
        }

        /// <summary>The project manager whose session the panel shows.</summary>
        public PrjMgrBaseUsrCtrl ProjectManager { get; set; }

        /// <summary>Fills the grid from the project manager's drawings of this session (bClear: empty it first).</summary>
        public void PopulateWorkHistoryGrid(bool bClear)
        {
            if (bClear)
                m_gridWorkHistory.Rows.Clear();
            if (ProjectManager == null || ProjectManager.m_docDataMap == null)
                return;
            foreach (DrawingHistoryHelper entry in ProjectManager.m_docDataMap.Values)
                m_gridWorkHistory.Rows.Add(entry.DrawingGuid, entry.DrawingWorkHistory ?? string.Empty,
                    entry.LastModifiedTime == DateTime.MinValue ? string.Empty : entry.LastModifiedTime.ToLocalTime().ToString());
        }

        /// <summary>Takes the project manager's colours (set from the palette theme).</summary>
        public void UpdateCurrentTheme()
        {
            if (ProjectManager == null)
                return;
            BackColor = ProjectManager.BackColor;
            ForeColor = ProjectManager.ForeColor;
            m_gridWorkHistory.BackgroundColor = BackColor;
            m_gridWorkHistory.DefaultCellStyle.BackColor = BackColor;
            m_gridWorkHistory.DefaultCellStyle.ForeColor = ForeColor;
        }
    }
}
