/*
 * Lets the user move through a 1-based record position within RecordCount, either with first,
 * previous, next and last buttons or by typing a number that is committed on Enter or when the
 * text box loses focus. Every change goes through the RecordIndex setter, which clamps to
 * 0..RecordCount, shows the value, refreshes which buttons are enabled and re-aligns the controls.
 * Button clicks and accepted typed values then raise RecordIndexChangedEvent with the clamped
 * index. Set RecordCount before RecordIndex, because the setter clamps against the count held at
 * that moment. Layout is scaled once from monitor DPI in the constructor, and theme colours and
 * icons are applied by UpdateCurrentTheme and UpdateImages.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.Windows;
using Autodesk.Windows.Themes;

namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// This control allows user to navigate to first, last, next or previous row within the rows of datagridview.
    /// It also allow user to navigate to any row within the datagrid by entering the row index.
    /// </summary>
    public partial class DataGridViewRowSpinner : UserControl
    {
        #region Constructors
        public DataGridViewRowSpinner()
        {
            // InitializeComponent creates the child controls, so it must run before anything below
            // touches label1, the buttons or the text box.
            InitializeComponent();
            label1.Text = PnPDataGrid.Properties.Resources.IDS_LABLEL_TEXT;
            UpdateImages();
            // Turning AutoSize off lets AlignControls set the text box height explicitly to its
            // font height.
            m_recordIndexTextBox.AutoSize = false;
            HiPPiScaleControls();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Scales the control from the monitor DPI, damping the factors so the control grows far
        /// less than the DPI does. Example: X and Y factors of 1.5 give intervalX 1.05 and
        /// intervalY 1.025, so the width grows by 5% and the height becomes label1's height times
        /// 1.025.
        /// </summary>
        private void HiPPiScaleControls()
        {            
            m_factorX = HiPPiUtils.GetMonitorDpiXScale(System.IntPtr.Zero);
             m_factorY = HiPPiUtils.GetMonitorDpiYScale(System.IntPtr.Zero);
            double intervalX = (m_factorX - 1.0) / 10.0 + 1.0;
            double intervalY = (m_factorY - 1.0) / 20.0 + 1.0;
            this.Size = new System.Drawing.Size(Convert.ToInt32(this.Width * intervalX), Convert.ToInt32(label1.Height * intervalY));
            // Above 100% vertical DPI the text box is nudged up by 1 px instead of down by 1 px,
            // and the buttons shrink to 80% of the label height.
            if (m_factorY > 1.0)
            {
                m_locationFactorY = 1;
                m_buttonSizeFactor = 0.8;
            }
            AlignControls();
        }
        /// <summary>
        /// Centres the count label on label1 and the text box on the count label, then makes all
        /// four buttons square. Example: a 20 px label with factor 0.8 gives 16 x 16 buttons, or 20
        /// x 20 at the default factor of 1.
        /// </summary>
        private void AlignControls()
        {
            m_recordIndexTextBox.Height = m_recordIndexTextBox.Font.Height;
            //Align m_rowCountLabel to vertically middle for label1 control.
            m_rowCountLabel.Top = label1.Top + (label1.Height - m_rowCountLabel.Height) / 2;
            //Align m_recordIndexTextBox to vertically middle for m_rowCountLabel control.
            m_recordIndexTextBox.Top = m_rowCountLabel.Top + (m_rowCountLabel.Height - m_recordIndexTextBox.Height) / 2 - m_locationFactorY;
            //Customize the size for all buttons.
            int buttonWidthHeight = Convert.ToInt32(label1.Height * m_buttonSizeFactor);
            m_firstRowBtn.Width = m_firstRowBtn.Height = buttonWidthHeight;
            m_previousRowBtn.Width = m_previousRowBtn.Height = buttonWidthHeight;
            m_nextRowBtn.Width = m_nextRowBtn.Height = buttonWidthHeight;
            m_lastRowBtn.Width = m_lastRowBtn.Height = buttonWidthHeight;
        }
        /// <summary>
        /// Enables the buttons that can still move. With count 5, index 5 enables only first and
        /// previous, index 0 or 1 enables only next and last, and index 3 enables all four. With a
        /// count of 0 or 1 every button is disabled, and m_recordIndex is forced to 1 if one record
        /// exists or to 0 if none do.
        /// </summary>
        private void SetButtonState()
        {
            if (m_recordCount <= 1)
            {
                m_nextRowBtn.Enabled = false;
                m_lastRowBtn.Enabled = false;
                m_previousRowBtn.Enabled = false;
                m_firstRowBtn.Enabled = false;
                if (m_recordCount == 1)
                {
                    m_recordIndex = 1;
                }
                else
                {
                    m_recordIndex = 0;
                }
            }
            else
            {
                if (m_recordIndex >= m_recordCount)
                {
                    m_nextRowBtn.Enabled = false;
                    m_lastRowBtn.Enabled = false;
                    m_previousRowBtn.Enabled = true;
                    m_firstRowBtn.Enabled = true;
                }
                else if ((m_recordIndex == 0) || (m_recordIndex == 1))
                {
                    m_nextRowBtn.Enabled = true;
                    m_lastRowBtn.Enabled = true;
                    m_previousRowBtn.Enabled = false;
                    m_firstRowBtn.Enabled = false;
                }
                else
                {
                    m_nextRowBtn.Enabled = true;
                    m_lastRowBtn.Enabled = true;
                    m_previousRowBtn.Enabled = true;
                    m_firstRowBtn.Enabled = true;
                }
            }
        }
        private void m_firstRowBtn_Click(object sender, EventArgs e)
        {
            // Goes to 1 when at least one record exists, otherwise to 0.
            RecordIndex = (m_recordCount >= 1) ? 1 : 0;
            if (RecordIndexChangedEvent != null)
            {
                RecordIndexChangedEvent(this, new RecordIndexChangedArgs(this, RecordIndex));
            }
        }

        private void m_lastRowBtn_Click(object sender, EventArgs e)
        {
            // The last index equals the count because positions are 1-based.
            RecordIndex = m_recordCount;
            if (RecordIndexChangedEvent != null)
            {
                RecordIndexChangedEvent(this, new RecordIndexChangedArgs(this, RecordIndex));
            }
        }

        private void m_nextRowBtn_Click(object sender, EventArgs e)
        {
            // The setter clamps, so stepping past the count stays at the count. The event is still
            // raised even when the index did not change.
            RecordIndex = m_recordIndex + 1;
            if (RecordIndexChangedEvent != null)
            {
                RecordIndexChangedEvent(this, new RecordIndexChangedArgs(this, RecordIndex));
            }
        }

        private void m_previousRowBtn_Click(object sender, EventArgs e)
        {
            // Stepping below zero is clamped to 0 by the setter.
            RecordIndex = m_recordIndex - 1;
            if (RecordIndexChangedEvent != null)
            {
                RecordIndexChangedEvent(this, new RecordIndexChangedArgs(this, RecordIndex));
            }
        }
        private void m_recordIndexTextBox_Leave(object sender, EventArgs e)
        {
            // Re-arms select-all so the next click into the box selects the whole number again.
            m_firstClick = true;
            OnIndexEntered();
        }
        private void m_recordIndexTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                OnIndexEntered();
            }
        }
        /// <summary>
        /// Parses the typed text and commits it. Non-numeric text, including empty text, throws,
        /// and the catch writes the last committed value back without raising the event. Entering
        /// the committed value again also returns early, so pressing Enter and then leaving the box
        /// raises the event only once. Out-of-range entries are clamped before the event is raised:
        /// typing 9 with a count of 5 commits 5, and typing -2 commits 0.
        /// </summary>
        private void OnIndexEntered()
        {
            try
            {
                // This assigns the field directly rather than the property, so the comparison
                // below still sees the previous value in m_oldRecordIndex.
                m_recordIndex = Convert.ToInt32(m_recordIndexTextBox.Text);
            }
            catch (Exception)
            {
                RecordIndex = m_oldRecordIndex;
                
                return;
            }

            if (m_recordIndex == m_oldRecordIndex)
            {
                return;
            }

            if (m_recordIndex <= 0)
            {
                m_recordIndex = 0;
                RecordIndex = m_recordIndex;
                if (RecordIndexChangedEvent != null)
                {
                    RecordIndexChangedEvent(this, new RecordIndexChangedArgs(this, RecordIndex));
                }
            }
            else if (m_recordIndex >= m_recordCount)
            {
                m_recordIndex = m_recordCount;
                RecordIndex = m_recordIndex;
                if (RecordIndexChangedEvent != null)
                {
                    RecordIndexChangedEvent(this, new RecordIndexChangedArgs(this, RecordIndex));
                }
            }
            else
            {
                RecordIndex = m_recordIndex;
                if (RecordIndexChangedEvent != null)
                {
                    RecordIndexChangedEvent(this, new RecordIndexChangedArgs(this, RecordIndex));
                }
            }
            // Selecting the committed number lets the next keystroke replace it.
            m_recordIndexTextBox.SelectAll();
        }
        /// <summary>
        /// Only the first click after the box loses focus selects all of the text. Later clicks
        /// place the caret normally until Leave resets the flag.
        /// </summary>
        private void m_recordIndexTextBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (m_firstClick)
            {
                this.m_recordIndexTextBox.SelectAll();
                m_firstClick = false;
            }
        }
        #endregion

        #region Update Theme
        /// <summary>
        /// Update the theme
        /// </summary>
        public void UpdateCurrentTheme()
        {
            // UpdateImages below also overwrites this.BackColor with the square-button colour. The
            // control therefore ends with that colour, while the text box keeps the tab background
            // colour copied here first.
            var theme = ThemeManager.PaletteSettings.CurrentTheme;
            this.BackColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
            this.ForeColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.PaletteTextActiveColor);
            m_recordIndexTextBox.BackColor = this.BackColor;
            m_recordIndexTextBox.ForeColor = this.ForeColor;
            UpdateImages();
        }
        /// <summary>
        /// Recolours the buttons, then swaps in the dark or light icon set according to the current
        /// theme.
        /// </summary>
        public void UpdateImages()
        {
            var theme = ThemeManager.PaletteSettings.CurrentTheme;
            Updatebuttonbackgroundcolor();
            if (theme.IsDark)
            {
                m_firstRowBtn.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_FIRST_16");
                m_previousRowBtn.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_PREVIOUS_16");
                m_nextRowBtn.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_NEXT_16");
                m_lastRowBtn.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_LAST_16");
            }
            else
            {
                m_firstRowBtn.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_FIRST_16");
                m_previousRowBtn.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_PREVIOUS_16");
                m_nextRowBtn.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_NEXT_16");
                m_lastRowBtn.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_LAST_16");
            }
        }
        /// <summary>
        /// update bottom background color of spinner button
        /// </summary>
        public void Updatebuttonbackgroundcolor()
        {
            // All four buttons share the control's new background and one border colour taken from
            // the theme.
            var theme = ThemeManager.PaletteSettings.CurrentTheme;
            this.BackColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.SquareButtonBackgroundColor);
            System.Drawing.Color spinrefreshbuttonbordercolor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.SquareButtonBorderColor);
            m_firstRowBtn.BackColor = this.BackColor;
            m_firstRowBtn.FlatAppearance.BorderColor = spinrefreshbuttonbordercolor;
            m_previousRowBtn.BackColor = this.BackColor;
            m_previousRowBtn.FlatAppearance.BorderColor = spinrefreshbuttonbordercolor;
            m_nextRowBtn.BackColor = this.BackColor;
            m_nextRowBtn.FlatAppearance.BorderColor = spinrefreshbuttonbordercolor;
            m_lastRowBtn.BackColor = this.BackColor;
            m_lastRowBtn.FlatAppearance.BorderColor = spinrefreshbuttonbordercolor;
        }

        #endregion

        #region Properties
        /// <summary>
        /// The setter rebuilds the count label from a resource prefix plus the count, then
        /// re-centres the controls because the label text changed. It does not re-clamp the current
        /// index or refresh the buttons; that happens on the next RecordIndex assignment.
        /// </summary>
        public int RecordCount
        {
            get
            {
                return m_recordCount;
            }
            set
            {
                m_recordCount = value;
                string ofString = PnPDataGrid.Properties.Resources.IDS_RowSpinner_OF + m_recordCount;
                m_rowCountLabel.Text = ofString;
                AlignControls();
            }
        }
        public int RecordIndex
        {
            get
            {
                return m_recordIndex;
            }
            // Clamps the value to 0..RecordCount, so a count of 0 always yields 0.
            // m_oldRecordIndex ends up equal to the new value, which is what OnIndexEntered
            // compares typed entries against.
            set
            {
                m_oldRecordIndex = m_recordIndex;
                if (value >= m_recordCount)
                {
                    value = m_recordCount;
                }
                if (value <= 0)
                {
                    value = 0;
                }
                m_recordIndex = value;
                m_oldRecordIndex = value; 
                m_recordIndexTextBox.Text = value.ToString();
                SetButtonState();
                AlignControls();
            }
        }

        /// <summary>
        /// Write-only, and replaces the resource text that the constructor placed in label1.
        /// </summary>
        public string LablelText
        {
            set
            {
                label1.Text = value;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// used for notification of record index change
        /// </summary>
        public event RecordIndexChangedHandler RecordIndexChangedEvent;
        #endregion

        /// <summary>
        /// Handler for RecordIndexChangedEvent. The control passes itself as sender.
        /// </summary>
        public delegate void RecordIndexChangedHandler(Object sender, RecordIndexChangedArgs args);

        /// <summary>
        /// Carries the sending control and the index after clamping.
        /// </summary>
        public class RecordIndexChangedArgs : EventArgs
        {
            public RecordIndexChangedArgs(Object sender, int newIndex)
            {
                this.sender = sender;
                this.newIndex = newIndex;
            }

            public readonly Object sender;
            public readonly int newIndex;
        }
    }
}
