/*
 * A combo box used to pick an error action inside a grid, keeping a reference to the grid cell it
 * edits. While its list is open, Up and Down move the selection by one and consume the key, and
 * Enter first notifies an ErrorDetailsGrid two parents up. When the list is closed, every key goes
 * straight to the base class.
 */
using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public class ErrorAction : ComboBox
    {
        /// <summary>
        /// Becomes true only inside ProcessCmdKey while the list is open, and is reset before each
        /// return on that path, so the grid's Enter handler runs while it is still true.
        /// </summary>
        public bool bInDropList = false;

        //WM Constants from Windows
        private const int WM_KEYUP = 0x101;
        private const int WM_MOUSEMOVE = 0x0200;

        //This is the datagridviewcell that contains the actual ErrorAction combobox, so we can writeback value
        DataGridViewCell m_associatedCell = null;
        public DataGridViewCell AssociatedCell
        {
            get { return m_associatedCell; }
            set { m_associatedCell = value; }
        }

        protected override void WndProc(ref Message theMessage)
        {
            base.WndProc(ref theMessage);
        }

        public void SelectText(string itemText)
        {
            for (int c = 0; c < Items.Count; c++)
            {
                // Matching is by display text, case-sensitive, and stops at the first hit, so with
                // duplicate texts the lowest index wins.
                if (GetItemText(Items[c]).Equals(itemText))
                {
                    // Selects the matching item; without a match nothing changes.
                    SelectedIndex = c;
                    break;
                }
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (DroppedDown == false) return base.ProcessCmdKey(ref msg, keyData);
            bInDropList = true;
            if ((msg.Msg == (int)Msg.WM_KEYDOWN) || (msg.Msg == (int)Msg.WM_SYSKEYDOWN))
            {
                // With no items this is -1, so Down never moves, and Up needs an index above zero,
                // so it never moves either.
                int maxIndex = Items.Count - 1;
                switch (keyData)
                {
                    case Keys.Up:
                        if (this.SelectedIndex > 0)
                            this.SelectedIndex--;
                        bInDropList = false;
                        return true;
                    case Keys.Enter:
                        // The grandparent check means Enter is forwarded only when the combo sits
                        // exactly two levels below the grid; otherwise Enter just falls through.
                        if (this.Parent.Parent is ErrorDetailsGrid)
                        {
                            (this.Parent.Parent as ErrorDetailsGrid).m_actionItemComboBox_EnterInDropDownList();
                        }                            
                        // Break rather than return, so Enter still reaches the base handling after
                        // the grid is notified.
                        break;
                    case Keys.Down:
                        // Example: with three items at index 2, Down leaves the index at 2 and
                        // still consumes the key.
                        if (this.SelectedIndex < maxIndex)
                            this.SelectedIndex++;
                        bInDropList = false;
                        return true;
                }
            }
            bInDropList = false;

            // Keys other than Up or Down still get their usual base handling.
            return base.ProcessCmdKey(ref msg, keyData);
        }

    }
}
