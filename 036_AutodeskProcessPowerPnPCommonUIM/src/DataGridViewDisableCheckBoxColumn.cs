/*
 * A check box column whose cells each carry an Enabled flag. When a cell's Enabled is false, it
 * paints a greyed glyph instead of the normal check box. The column installs the cell as its
 * template, and the grid clones that template for new rows, which is why Clone copies Enabled.
 * Enabled is read only by Paint and Clone, so it changes how a cell looks but not the base
 * handling of clicks or values.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    /// <summary>
    /// A check box column whose cells can be disabled one by one (074's iso table and class property grids).
    /// </summary>
    public class DataGridViewDisableCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        public DataGridViewDisableCheckBoxColumn()
        {
            CellTemplate = new DataGridViewDisableCheckBoxCell();
        }
    }

    /// <summary>
    /// A check box cell drawn greyed while Enabled is false.
    /// </summary>
    public class DataGridViewDisableCheckBoxCell : DataGridViewCheckBoxCell
    {
        /// <summary>
        /// Defaults to true, so a cell looks normal until a caller turns it off on that cell.
        /// </summary>
        public bool Enabled { get; set; } = true;

        public override object Clone()
        {
            // base.Clone does not know about Enabled, so it is copied by hand. Without this step,
            // every cloned cell would come out enabled.
            DataGridViewDisableCheckBoxCell cell = (DataGridViewDisableCheckBoxCell)base.Clone();
            cell.Enabled = Enabled;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (Enabled)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText,
                    cellStyle, advancedBorderStyle, paintParts);
                return;
            }
            // Background and border are drawn only when paintParts asks for them.
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                using (SolidBrush brush = new SolidBrush(cellStyle.BackColor))
                    graphics.FillRectangle(brush, cellBounds);
            }
            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);

            // The value may be a CheckState from a three-state cell or a bool. Indeterminate, null
            // or any other value draws unchecked.
            bool isChecked = formattedValue is CheckState state ? state == CheckState.Checked : formattedValue is bool b && b;
            Size size = CheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.UncheckedDisabled);
            // Centres the glyph using integer halves: a 100×22 cell and a 13×13 glyph put it 43
            // across and 4 down from the cell's corner.
            Point location = new Point(cellBounds.X + (cellBounds.Width - size.Width) / 2, cellBounds.Y + (cellBounds.Height - size.Height) / 2);
            // A disabled cell paints no focus rectangle, selection colour or error icon, only the
            // background, the border and this glyph.
            CheckBoxRenderer.DrawCheckBox(graphics, location, isChecked ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled);
        }
    }
}
