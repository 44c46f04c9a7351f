/*
 * A NativeWindow that subclasses a listbox for its Owner, normally a ToolTipComboBox. On each
 * mouse move it hit-tests the cursor with LB_ITEMFROMPOINT and shows a tooltip for the item
 * underneath. The text comes from the owner's per-item tooltip table when one is set, otherwise
 * from the listbox item itself, and the duration from the owner's per-item durations, defaulting
 * to one second. A left click on item 0 instead calls the owner's CheckboxItemClicked, repaints
 * that item and swallows the next button-up. Every other message, and any mouse message not
 * consumed here, goes to the original window procedure.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    public class SubWindow : NativeWindow
    {

        /// <summary>
        /// A class with sequential layout, so MapWindowPoints can write the converted coordinates
        /// back into the same object.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class POINT
        {
            public int x;
            public int y;

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Win32 rectangle filled by LB_GETITEMRECT and passed to InvalidateRect.
        /// </summary>
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int LB_GETTEXT = 0x0189;
        private const int LB_GETTEXTLEN = 0x018A;
        private const int LB_GETITEMRECT = 0x0198;
        private const int LB_ITEMFROMPOINT = 0x01A9;

        /// <summary>
        /// Set after a handled checkbox click so that the matching WM_LBUTTONUP is dropped once and
        /// then cleared.
        /// </summary>
        bool m_suppressNextLButtonUp;

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern int MapWindowPoints(IntPtr hWndFrom, IntPtr hWndTo, [In, Out] POINT pt, int cPoints);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, StringBuilder lParam);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, Int32 msg, int wParam, ref RECT lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern bool InvalidateRect(IntPtr hWnd, ref RECT lpRect, bool bErase);

        /// <summary>
        /// Index of the item the tooltip was last shown for; it starts at -1 so the first hover
        /// over any item shows a tooltip.
        /// </summary>
        int m_Index;
        ToolTip m_toolTip;
        /// <summary>
        /// Must be set before mouse moves arrive, because the tooltip code calls
        /// Owner.PointToClient without a null check.
        /// </summary>
        Control m_Owner;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SubWindow()
        {
            m_Index = -1;
            m_toolTip = new ToolTip();
        }

        /// <summary>
        /// Control owner
        /// </summary>
        public Control Owner
        {
            get { return m_Owner; }
            set { m_Owner = value; }
        }

        /// <summary>
        /// The window procedure of a child listbox which owns tooltip info.
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // fix for TR 403490 - the combo box eats the next left button up message after
            // a checkbox list item is checked/unchecked.
            if (m.Msg == WM_LBUTTONUP && m_suppressNextLButtonUp)
            {
                m_suppressNextLButtonUp = false;
                return;
            }

                if (m.Msg == WM_MOUSEMOVE || m.Msg == WM_LBUTTONDOWN)
                {
                    Point p = Cursor.Position;
                    POINT pt = new POINT(p.X, p.Y);
                    // Converts the screen cursor position into this listbox's client coordinates;
                    // IntPtr.Zero stands for screen coordinates.
                    MapWindowPoints(IntPtr.Zero, this.Handle, pt, 1);

                    // Packs the point as LB_ITEMFROMPOINT expects: y in the high word and x in the
                    // low 16 bits, so x = 30, y = 45 becomes 0x002D001E. The reply carries the
                    // nearest item index in its low word and a nonzero high word when the point
                    // lies outside the client area.
                    int n = SendMessage(m.HWnd, LB_ITEMFROMPOINT, 0, ((pt.y << 16) | (pt.x & 0xFFFF)));
                    Int16 isBelow = (Int16)(n >> 16);
                    // Only points inside the listbox's client area are handled; points outside
                    // skip straight to the default procedure.
                    if (isBelow == 0)
                    {
                        int idx = n & 0xFFFF;
                        // detect checkbox checked/unchecked
                        if (m.Msg == WM_LBUTTONDOWN && idx == 0)
                        {
                            ToolTipComboBox tooltipComboBox = m_Owner as ToolTipComboBox;
                            if (tooltipComboBox != null && tooltipComboBox.CheckboxItemClicked != null)
                            {
                                tooltipComboBox.CheckboxItemClicked();
                                RECT rc = new RECT();
                                // Only the clicked item's rectangle is invalidated, so just that
                                // row is redrawn with its new check state.
                                SendMessage(Handle, LB_GETITEMRECT, idx, ref rc);
                                InvalidateRect(Handle, ref rc, false);

                                m_suppressNextLButtonUp = true;
                                // Returning here keeps the button-down from the default listbox
                                // handling.
                                return;
                            }
                        }

                        // Hovering over the same item again does nothing, so the tooltip is not
                        // restarted on every pixel of movement.
                        if (m.Msg == WM_MOUSEMOVE && m_Index != idx
                           ) // don't update the tooltip if it's the same item index
                        {
                            string strTooltip;
                            ToolTipComboBox tooltipComboBox = m_Owner as ToolTipComboBox;

                            if (tooltipComboBox == null ||
                                !tooltipComboBox.ItemToolTipTexts.TryGetValue(idx, out strTooltip))
                            {
                                // Capacity is the item text length plus one for the terminating
                                // null that LB_GETTEXT writes.
                                StringBuilder sb = 
                                    new StringBuilder(SendMessage(Handle, LB_GETTEXTLEN, idx, 0) + 1);
                                SendMessage(Handle, LB_GETTEXT, idx, sb);
                                strTooltip = sb.ToString();
                            }

                            Point loc = Owner.PointToClient(p);
                            // Clears any earlier tooltip before the new one is shown.
                            m_toolTip.RemoveAll();

                            // show at mouse position, offset diagonally so it does not get in the way

                            int timeout = 1000;
                            int customTimeout;
                            if (tooltipComboBox != null &&
                                tooltipComboBox.ItemToolTipDurations.TryGetValue(idx, out customTimeout))
                                timeout = customTimeout;
                            // Positioned 10 pixels right of and below the cursor, in the owner's
                            // client coordinates.
                            m_toolTip.Show(strTooltip, Owner, loc.X + 10, loc.Y + 10, timeout);

                            m_Index = idx;
                        }
                    }
                }
                // Non-mouse messages, and mouse messages not consumed above, still reach the
                // listbox's own procedure.
                base.WndProc(ref m);
            }
        }
    }
