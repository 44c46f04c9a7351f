using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    /// <summary>
    /// A combo box whose drop-down list shows a tooltip per item (SubWindow hooks the list): an item's text from
    /// ItemToolTipTexts (else the item's own text), shown for ItemToolTipDurations ms (else 1000); a click on item 0
    /// calls CheckboxItemClicked when set.
    /// </summary>
    public class ToolTipComboBox : ComboBox
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int left, top, right, bottom; }

        [StructLayout(LayoutKind.Sequential)]
        private struct COMBOBOXINFO
        {
            public int cbSize;
            public RECT rcItem;
            public RECT rcButton;
            public int stateButton;
            public IntPtr hwndCombo;
            public IntPtr hwndItem;
            public IntPtr hwndList;
        }

        [DllImport("user32.dll")]
        private static extern bool GetComboBoxInfo(IntPtr hWnd, ref COMBOBOXINFO pcbi);

        private SubWindow m_listWindow;

        public Dictionary<int, string> ItemToolTipTexts { get; } = new Dictionary<int, string>();

        public Dictionary<int, int> ItemToolTipDurations { get; } = new Dictionary<int, int>();

        public Action CheckboxItemClicked { get; set; }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            COMBOBOXINFO info = new COMBOBOXINFO();
            info.cbSize = Marshal.SizeOf(info);
            if (GetComboBoxInfo(Handle, ref info) && info.hwndList != IntPtr.Zero)
            {
                m_listWindow = new SubWindow();
                m_listWindow.Owner = this;
                m_listWindow.AssignHandle(info.hwndList);
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (m_listWindow != null)
                m_listWindow.ReleaseHandle();
            base.OnHandleDestroyed(e);
        }
    }
}
