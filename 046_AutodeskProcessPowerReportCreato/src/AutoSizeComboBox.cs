/*
 * Widens the drop-down list so its widest item fits, measuring the text of every item each time
 * just before the list opens.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ReportCreator
{
    //
    // AutoSizeComboBox class definition
    //
    public class AutoSizeComboBox : ComboBox
    {
        protected override void OnDropDown(EventArgs e)
        {
            Graphics g = CreateGraphics();
            Font font = Font;
            // A scroll bar appears only when there are more items than MaxDropDownItems (12 items
            // with a limit of 8, for example), so its width is added only then. DropDownWidth only
            // ever grows and never shrinks back.
            int vertScrollBarWidth =
                (Items.Count > MaxDropDownItems)
                ? SystemInformation.VerticalScrollBarWidth
                : 0;

            foreach (object item in Items)
            {
                string itemStr = item.ToString();
                int newWidth = (int)g.MeasureString(itemStr, font).Width
                    + vertScrollBarWidth;
                if (DropDownWidth < newWidth)
                {
                    DropDownWidth = newWidth;
                }
            }

            base.OnDropDown(e);
        }
    } // #class
}
