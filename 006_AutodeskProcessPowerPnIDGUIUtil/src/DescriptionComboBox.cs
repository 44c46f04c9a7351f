/*
 * An editable combo box whose items may pair a value with a description. The drop-down list shows
 * "value - description", while the edit area and GetText give only the value. OnDrawItem draws
 * items by hand. IndexOfValue finds an item by its value. Each time the drop-down list is about to
 * be painted, WndProc widens it using the widest item text from CalculateMaxTextWidth, keeping it
 * within the virtual screen.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;


namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// Summary description for DescriptionComboBox.
    /// </summary>
    public class DescriptionComboBox : ComboBox
    {
        #region Constructor and Destructor

        public DescriptionComboBox()
        {
            this.DropDownStyle = ComboBoxStyle.DropDown;
            // Owner drawing makes the control call OnDrawItem, which is what hides the description
            // in the edit area.
            this.DrawMode = DrawMode.OwnerDrawVariable;
        }
        #endregion

        #region Gets
        public string GetText
        {
            get
            {
                // With nothing selected, this returns the typed text. A plain item returns its
                // ToString. A description item returns only its Value, so item ("A1", "Pump")
                // gives "A1" even though the list shows "A1 - Pump".
                if (SelectedIndex == -1)
                    return this.Text;
                DescriptionComboBoxItem comboItem = this.Items[SelectedIndex] as DescriptionComboBoxItem;
                if (comboItem == null)
                {
                    return this.Items[SelectedIndex].ToString();
                }
                return comboItem.Value;
            }
        }
        #endregion
        #region Private Variables

        /// <summary>
        /// The combo box receives this message before its list box is painted, and the message's
        /// LParam is the handle of that list window.
        /// </summary>
        const int WM_CTLCOLORLISTBOX = 0x0134;
        const float SPACINGRATIO = 0.5f;

        // Handle to the drop-down window of the combo box
        IntPtr m_hWndDropDown = IntPtr.Zero;

        [DllImport("user32")]
        static extern int MoveWindow(IntPtr hwnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32", EntryPoint = "GetWindowRect", CharSet = CharSet.Auto)]
        static extern bool GetWindowRect(IntPtr hwnd, ref RECT lpRect);

        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
        #endregion

        #region Override OnDrawItem

        protected override void OnDrawItem(DrawItemEventArgs e)
        {

            if (e.Index > -1)
            {
                DescriptionComboBoxItem comboItem = this.Items[e.Index] as DescriptionComboBoxItem;
                if (comboItem != null)
                {
                    // The ComboBoxEdit state marks drawing of the edit portion, where only the
                    // value is drawn and no background or focus rectangle.
                    if (0 != (e.State & DrawItemState.ComboBoxEdit))
                    {
                        e.Graphics.DrawString(comboItem.Value, this.Font, new SolidBrush(SystemColors.MenuText),
                           e.Bounds.X, e.Bounds.Y);
                    }
                    else
                    {
                        e.DrawBackground();
                        e.Graphics.DrawString(comboItem.ToString(), this.Font, new SolidBrush(SystemColors.MenuText),
                          e.Bounds.X, e.Bounds.Y);
                        e.DrawFocusRectangle();
                    }
                }
                else
                {
                    // Items that are not DescriptionComboBoxItem are drawn from their ToString.
                    e.DrawBackground();
                    e.Graphics.DrawString(this.Items[e.Index].ToString(), this.Font, new SolidBrush(SystemColors.MenuText),
                       e.Bounds.X, e.Bounds.Y);
                    base.OnDrawItem(e);
                    return;
                }
            }

            base.OnDrawItem(e);
        }
        #endregion
        #region Index Methods. Seems MFC has these.
        /// <summary>
        /// Returns the first index whose DescriptionComboBoxItem Value equals the argument by
        /// ordinal, case-sensitive string equality. Plain items are skipped, and -1 means no match
        /// or an empty list.
        /// </summary>
        public int IndexOfValue(string Value)
        {
            if (this.Items.Count == 0)
            {
                return -1;
            }
            int idx = -1;
            for (int i = 0; i < this.Items.Count; i++)
            {
                DescriptionComboBoxItem comboItem = this.Items[i] as DescriptionComboBoxItem;
                if (comboItem != null)
                {
                    if (comboItem.Value == Value)
                    {
                        idx = i;
                        break;
                    }
                }

            }
            return idx;
        }
        #endregion

        #region Override windows function
        // Restricts its bounds when the window is actually opened
        protected override void WndProc(ref Message m)
        {
            // Default processing runs first, so the resize below applies to the list as Windows
            // has already placed it.
            base.WndProc(ref m);

            // WM_CTLCOLORLISTBOX
            if (m.Msg == WM_CTLCOLORLISTBOX)
            {
                int maxWidth = CalculateMaxTextWidth();
                int dwWidth = 0;

                // More items than MaxDropDownItems means a scrollbar, so 1.5 scrollbar widths are
                // added instead of 0.5. For example, with text width 200, scrollbar 17 and 12
                // items against 8, 200+25.5 gives 225; a combo 250 wide keeps 250, because the
                // list is never narrower than the combo.
                if (Items.Count > this.MaxDropDownItems)
                    dwWidth = (int)(maxWidth + (SystemInformation.VerticalScrollBarWidth) * 1.5 < Width ? Width : maxWidth + (SystemInformation.VerticalScrollBarWidth) * 1.5);
                else
                    dwWidth = (int)((maxWidth + (SystemInformation.VerticalScrollBarWidth*0.5) < Width ? Width : maxWidth + (SystemInformation.VerticalScrollBarWidth)*0.5));

                // Let's make sure the drop down isn't too wide for the current screen
                if (dwWidth > SystemInformation.VirtualScreen.Width)
                {
                    dwWidth = SystemInformation.VirtualScreen.Width;
                }

                m_hWndDropDown = m.LParam;
                RECT rcList = new RECT();
                GetWindowRect(m_hWndDropDown, ref rcList);

                RECT rcComboBox = new RECT();
                GetWindowRect(this.Handle, ref rcComboBox);

                // If the widened list would pass the virtual screen's right edge, it is shifted
                // left so that its right edge meets that edge. Its top and height are kept.
                if(rcComboBox.left + dwWidth < SystemInformation.VirtualScreen.Right)
                MoveWindow(m_hWndDropDown, rcList.left, rcList.top, dwWidth, rcList.bottom - rcList.top, true);
                else
                    MoveWindow(m_hWndDropDown, SystemInformation.VirtualScreen.Right-dwWidth, rcList.top, dwWidth, rcList.bottom - rcList.top, true);
            }
        }
        #endregion

        #region Private Methods
        // Update the maximum text extent
        private int CalculateMaxTextWidth()
        {
            Graphics graphics = CreateGraphics();
            
            if (graphics == null)
                return 0;

            int maxWidth = 0;

            for (int i = 0; i < Items.Count; i++)
            {
                // Each item's ToString is measured, so description items count their " -
                // description" text as well.
                Size size = TextRenderer.MeasureText(Items[i].ToString(), this.Font);
                if (size.Width > maxWidth)
                    maxWidth = size.Width;
            }
           
            // Don't forget to dispose it
            graphics.Dispose();

            return maxWidth;
        }
        #endregion
    }
    public class DescriptionComboBoxItem
    {
        private string m_value;
        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
        private string m_description;
        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description = value;
            }
        }

        public DescriptionComboBoxItem()
        {
            m_value = string.Empty;
            m_description = string.Empty;
        }
        public DescriptionComboBoxItem(string strValue, string strDescription)
        {
            m_value = strValue;
            m_description = strDescription;
        }
        /// <summary>
        /// Returns "Value - Description" when the description is non-empty; otherwise returns Value
        /// alone, so ("A1", "") gives "A1".
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.Description))
            {
                return this.Value + " - " + this.Description;
            }
            return this.Value;
        }
    }
    
}
