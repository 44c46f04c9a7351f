/*
 * A resizable, taskbar-hidden window, titled with the same string as the checker's progress
 * dialog, showing a read-only grid of the infos; the columns are added first, then the list and
 * grid go to DWGCheckerUIGrid, which callers reach through Grid.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnIDObjects;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>The drawing checker's review dialog: the annotations found out of date, each with what it shows and its value now.</summary>
    public class DwgCheckerReview : Form
    {
        /// <summary>
        /// Full-row selection, no blank new-row line, no row headers, and columns stretched to fill
        /// the width.
        /// </summary>
        private readonly DataGridView m_grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };

        public DwgCheckerReview(List<AnnotationCheckInfo> infos)
        {
            Text = Properties.Resources.IDS_DWG_CHECKER_PROGRESS_ANNOTATION;
            ShowInTaskbar = false;
            Width = 480;
            Height = 320;
            m_grid.Columns.Add("Shown", "Shown");
            m_grid.Columns.Add("Current", "Current");
            Controls.Add(m_grid);
            // Built only after both columns exist, and InitializeDataGridView is called right
            // away.
            Grid = new DWGCheckerUIGrid(m_grid, infos);
            Grid.InitializeDataGridView();
        }

        public DWGCheckerUIGrid Grid { get; }
    }
}
