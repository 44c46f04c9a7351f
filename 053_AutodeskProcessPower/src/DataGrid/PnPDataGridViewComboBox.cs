/*
 * A combo box editing control for grid cells that widens its drop-down list to fit the longest
 * item text. When the list's color message arrives, WndProc measures every item with
 * CalculateMaxTextWidth and picks a width. It then moves the list window through user32 calls,
 * shifting it left if it would pass the right edge of the virtual screen.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.DataGrid
{
    public class PnPDataGridViewComboBox : DataGridViewComboBoxEditingControl
    {
        /// <summary>
        /// Win32 message the combo box receives before its drop-down list is painted; its LParam is
        /// the list box window handle.
        /// </summary>
        private const int WM_CTLCOLORLISTBOX = 0x134;
        private const float SPACINGRATIO = 0.5f;
        private IntPtr m_hWndDropDown = IntPtr.Zero;

        public PnPDataGridViewComboBox()
        {
        }

        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("user32", EntryPoint = "MoveWindow")]
        private extern static
        int MoveWindow(IntPtr hwnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32", EntryPoint = "GetWindowRect")]
        private extern static
        bool GetWindowRect(IntPtr hwnd, ref RECT lpRect);

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_CTLCOLORLISTBOX)
            {
                int maxLen = CalculateMaxTextWidth();
                int dw;

                // More items than MaxDropDownItems means a scroll bar, so 1.5 scroll-bar widths of
                // room are added, otherwise half a width. The result is never below the control's
                // width and is capped at the virtual screen width. Widest text 200 and a 17-pixel
                // bar give 225 with a bar, 208 without.
                if (Items.Count > this.MaxDropDownItems)
                    dw = (int)(maxLen + SystemInformation.VerticalScrollBarWidth * 1.5f < this.Width ? this.Width : maxLen + SystemInformation.VerticalScrollBarWidth * 1.5f);
                else
                    dw = (int)(maxLen + SystemInformation.VerticalScrollBarWidth * SPACINGRATIO < this.Width ? this.Width : maxLen + SystemInformation.VerticalScrollBarWidth * SPACINGRATIO);
                if (dw > SystemInformation.VirtualScreen.Width)
                    dw = SystemInformation.VirtualScreen.Width;
                m_hWndDropDown = m.LParam;

                RECT r = new RECT();
                GetWindowRect(m_hWndDropDown, ref r);

                RECT r2 = new RECT();
                GetWindowRect(this.Handle, ref r2);

                // The list keeps its top and height. If the combo box's left edge plus the new
                // width reaches the virtual screen's right edge, the list is aligned against that
                // edge instead: left 1800, width 225 and right edge 1920 place it at 1695.
                if (r2.left + dw < SystemInformation.VirtualScreen.Right)
                    MoveWindow(m_hWndDropDown, r.left, r.top, dw, r.bottom - r.top, true);
                else
                    MoveWindow(m_hWndDropDown, SystemInformation.VirtualScreen.Right - dw, r.top, dw, r.bottom - r.top, true);
            }
        }

        /// <summary>
        /// Returns the widest TextRenderer width of any item's text in the control's font, or 0 for
        /// an empty list.
        /// </summary>
        private int CalculateMaxTextWidth()
        {
            Graphics graphics = CreateGraphics();
            if (graphics == null)
                return 0;

            int maximumWidth = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                Size size = TextRenderer.MeasureText(Items[i].ToString(), Font);
                if (size.Width > maximumWidth)
                {
                    maximumWidth = size.Width;
                }
            }

            graphics.Dispose();
            return maximumWidth;
        }

    }
}
