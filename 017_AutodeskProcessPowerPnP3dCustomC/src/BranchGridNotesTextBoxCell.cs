/*
 * Widens a text cell's editing control so it covers the columns from eAddPart up to, but not
 * including, eLast, rather than only the cell's own width.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary;

public class BranchGridNotesTextBoxCell : DataGridViewTextBoxCell
{
    public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds,
         Rectangle cellClip, DataGridViewCellStyle cellStyle,
         bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded,
         bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
    {
        int iWidth = 0;

        // Sums the visible widths of columns eAddPart, eLegendSymol and eLegendName; for example,
        // widths 100, 60 and 140 give 300, and a column scrolled out of view adds only what is
        // visible.
        for (int iCol = (int)BranchGridColumnIndex.eAddPart; iCol < (int)BranchGridColumnIndex.eLast; iCol++)
        {
            iWidth += DataGridView.GetColumnDisplayRectangle(iCol, true).Width;
        }
        Rectangle rect = cellBounds;
        rect.Width = iWidth;

        // The widened rectangle is passed as both bounds and clip, so the panel is not cut back to
        // the original cell.
        Rectangle position = PositionEditingPanel(rect, rect, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded,
            isFirstDisplayedColumn, isFirstDisplayedRow);

        Control control = DataGridView.EditingControl;
        control.Location = new Point(position.X, position.Y);
        control.Size = new Size(iWidth, position.Height);
    }
}
