using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// The acquisition column's cell of the class property grids: shows where the property takes its value from; while
    /// it is edited, a "..." button beside the read-only text raises AcquisitionButtonClick (the page's add/edit/remove
    /// acquisition menu).
    /// </summary>
    public class DataGridViewAcquisitionCell : DataGridViewTextBoxCell
    {
        private const string ButtonName = "AcquisitionButton";

        /// <summary>Handles every acquisition cell's button; the page showing the cells sets it.</summary>
        public static EventHandler AcquisitionButtonClick;

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            if (DataGridView.EditingControl is TextBox text)
                text.ReadOnly = true;
            Panel panel = DataGridView.EditingPanel;
            if (panel.Controls.Find(ButtonName, false).Length == 0)
            {
                Button button = new Button { Name = ButtonName, Text = "...", Dock = DockStyle.Right, Width = 22 };
                button.Click += (s, e) => AcquisitionButtonClick?.Invoke(s, e);
                panel.Controls.Add(button);
            }
        }

        public override void DetachEditingControl()
        {
            DataGridView grid = DataGridView;
            if (grid?.EditingControl is TextBox text)
                text.ReadOnly = false;
            foreach (Control button in grid?.EditingPanel.Controls.Find(ButtonName, false) ?? new Control[0])
            {
                grid.EditingPanel.Controls.Remove(button);
                button.Dispose();
            }
            base.DetachEditingControl();
        }
    }
}
