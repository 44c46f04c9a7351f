/*
 * Provides a single annotation field that combines a caption label, a text box and a
 * DescriptionComboBox laid over the same spot, and reports edits through the FieldChanged event.
 * The text box is the single holder of the value: combo box text changes and selections are copied
 * into it, and its TextChanged handler raises FieldChanged once the FieldChangedAdded flag has
 * been set. Clicking the text box brings the combo box to the front and opens its list, and
 * leaving the combo box puts the text box back on top. The mode methods choose which of the three
 * controls are visible, and FormattedValue runs the text through FormatToolsUtil according to
 * FormatStyle.
 */
using Autodesk.ProcessPower.PnPCommonDbx;
using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// Customized user control which conbines text box, combo box and label control together
    public class AnnotationUserControl : UserControl
    {
        #region Events 

        // Define the field changed event handler.
        public delegate void FieldChangedEventHandler(object sender, EventArgs args);

        // 
        // Declare the event.
        public event FieldChangedEventHandler FieldChanged;

        #endregion
        #region Members

        /// <summary>
        /// Created in code by AddDescriptionComboBoxCtrl rather than by the designer, and placed in
        /// the same area as m_textBox so the two can be swapped by z-order.
        /// </summary>
        DescriptionComboBox m_descriptionComboBox;
        int m_RowIndex;
        string m_TagFormt;
        string m_FormatStyle;
        string m_PropertyFullName;

        /// <summary>
        /// Gates m_textBox_TextChanged: FieldChanged is raised only after FieldChangedAdded has set
        /// this to true.
        /// </summary>
        bool m_bFieldChangedEventAdded;
        /// <summary>
        /// Together with m_bIsBelongToTag, this decides whether the control is turned into a fixed,
        /// disabled separator.
        /// </summary>
        bool m_bIsDelimiter;
        bool m_bIsBelongToTag;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label m_label;
        private System.Windows.Forms.ToolTip m_toolTip;
        private System.Windows.Forms.TextBox m_textBox;
        #endregion
        #region Constructor

        // 
        // Constructor
        //
        public AnnotationUserControl()
        {
            m_RowIndex = 0;
            m_TagFormt = null;
            m_FormatStyle = null;
            m_bFieldChangedEventAdded = false;
            m_PropertyFullName = null;
            m_bIsDelimiter = false;
            m_bIsBelongToTag = false;

            // InitializeComponent must run first because AddDescriptionComboBoxCtrl copies
            // m_textBox.Size for the combo box.
            InitializeComponent();

            AddDescriptionComboBoxCtrl();
        }

        /// <summary>
        /// Multiplies a designer height by the Y scale factor that HiPPiUtils.GetMonitorDpiYScale
        /// returns, rounding with Convert.ToInt32. For example, height 13 at scale 1.5 gives 19.5,
        /// which rounds to 20.
        /// </summary>
        public int HippiScaleControlHeight(int height)
        {
            double scaleY = HiPPI.HiPPiUtils.GetMonitorDpiYScale(System.IntPtr.Zero);
            return Convert.ToInt32(height * scaleY);
        }
        #endregion

        #region public properties

        // 
        // Tag format
        //
        public string TagFormt
        {
            get { return m_TagFormt; }
            set { m_TagFormt = value; }
        }

        // 
        // Full name of the property
        //
        public string PropertyFullName
        {
            get { return m_PropertyFullName; }
            set { m_PropertyFullName = value; }
        }

        // 
        // Display format style
        //
        public string FormatStyle
        {
            get { return m_FormatStyle; }
            set { m_FormatStyle = value; }
        }

        //
        // Format string
        //
        public string FormattedValue
        {
            // Computed on every read by GetFormattedContentValue, so it follows the current text
            // and FormatStyle.
            get { return GetFormattedContentValue(); }
        }

        public int RowIndex
        {
            get { return m_RowIndex; }
            set { m_RowIndex = value; }
        }

        // 
        // Text in text box
        //
        public String ContentValue
        {
            // Setting this raises the text box TextChanged handler, so FieldChanged fires here as
            // well when it is enabled.
            get { return this.m_textBox.Text; }
            set { m_textBox.Text = value; }
        }

        // 
        // Text in label
        //
        public String LabelText
        {
            // Update label
            get { return this.m_label.Text; }
            set { m_label.Text = value; }
        }

        // 
        // Reference to containing combo box
        //
        public DescriptionComboBox TypeControl
        {
            get { return m_descriptionComboBox; }
            set { m_descriptionComboBox = value; }
        }

        // 
        // Check if FieldChanged has been added to this controller and make sure it will be executed only once.
        //
        public bool FieldChangedAdded
        {
            // Write-only switch for m_bFieldChangedEventAdded; until it is set to true, text edits
            // raise no FieldChanged.
            set { m_bFieldChangedEventAdded = value; }
        }

        public bool IsDelimiter
        {
            get { return m_bIsDelimiter;}
            set
            {
                // The separator look is applied only when both IsDelimiter and IsBelongToTag are
                // true. Because each setter checks the other flag, the order in which they are set
                // does not matter. Setting either flag back to false leaves the look unchanged.
                m_bIsDelimiter = value;

                if (value && this.IsBelongToTag)
                {
                    m_textBox.BorderStyle = BorderStyle.None;
                    m_textBox.BackColor = System.Drawing.SystemColors.Control;
                    m_textBox.TextAlign = HorizontalAlignment.Center;
                    m_textBox.Enabled = false;
                    m_descriptionComboBox.Enabled = false;
                    this.Enabled = false;
                    this.ResizeWidth(10);
                }
            }
        }

        public bool IsBelongToTag
        {
            get { return m_bIsBelongToTag; }
            set
            {
                // Mirrors the IsDelimiter setter so that whichever of the two flags is set last
                // applies the separator look.
                m_bIsBelongToTag = value;

                if (value && this.IsDelimiter)
                {
                    m_textBox.BorderStyle = BorderStyle.None;
                    m_textBox.BackColor = System.Drawing.SystemColors.Control;
                    m_textBox.TextAlign = HorizontalAlignment.Center;
                    m_textBox.Enabled = false;
                    m_descriptionComboBox.Enabled = false;
                    this.Enabled = false;
                    this.ResizeWidth(10);
                }
            }
        }
#endregion
        #region public methods
        //
        // ResizeWidth according to the new width.
        //
        public void ResizeWidth(int newWidth)
        {
            // Keeps the container, the text box and the combo box at the same width so the overlay
            // stays aligned. The label width is not changed.
            this.Width = newWidth;
            this.m_textBox.Width = newWidth;
            this.m_descriptionComboBox.Width = newWidth;
        }


        // 
        // Switch from combo -> textbox
        //
        public void NotUseComboBox()
        {
            // Leaves the label visibility unchanged, unlike the Only* methods below.
            this.m_textBox.Visible = true;
            this.m_descriptionComboBox.Visible = false;
            this.m_textBox.TabStop = true;
        }

        public void OnlyEditableTextBox()
        {
            this.m_label.Visible = false;
            this.m_descriptionComboBox.Visible = false;
            this.m_textBox.Visible = true;
            this.m_textBox.TabStop = true;
            
        }

        /// <summary>
        /// Read-only and out of the tab order, so the value can only be changed through
        /// ContentValue or SetComboxValue.
        /// </summary>
        public void OnlyUneditableTextBox()
        {
            this.m_label.Visible = false;
            this.m_descriptionComboBox.Visible = false;
            this.m_textBox.Visible = true;
            this.m_textBox.ReadOnly = true;
            this.m_textBox.TabStop = false;
        }

        public void OnlyUneditableTextBoxWithLabel()
        {
            this.m_label.Visible = true;
            this.m_descriptionComboBox.Visible = false;
            this.m_textBox.Visible = true;
            this.m_textBox.ReadOnly = true;
            this.m_textBox.TabStop = false;
        }

        public void InVisibleLabel()
        {
            this.m_label.Visible = false;
        }

        public void VisibleLabel()
        {
            this.m_label.Visible = true;
        }


        // 
        // Show the combo box behind the text box and clear the text
        //
        public void InitializeComboBoxComponent()
        {
            // Clearing the combo text already copies "" into the text box through
            // m_descriptionComboBox_TextChanged; the next line makes the two match even if that
            // handler did not run.
            this.m_descriptionComboBox.Visible = true;
            this.m_textBox.Visible = true;
            this.m_textBox.BringToFront();

            this.m_descriptionComboBox.Text = "";
            this.m_textBox.Text = this.m_descriptionComboBox.Text;
        }


        private void m_textBox_MouseClick(object sender, MouseEventArgs e)
        {
            // While the combo box is in use, a click on the text box is redirected: the combo box
            // is raised above the text box, its list is opened and it gets focus.
            if (m_descriptionComboBox.Visible == true)
            {
                m_descriptionComboBox.BringToFront();
                this.m_descriptionComboBox.DroppedDown = true;
                this.m_descriptionComboBox.Focus();
            }

        }
#endregion
        #region Private methods
        // To stop the control from handling Space key event
        void m_descriptionComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // SuppressKeyPress keeps the combo box from acting on the Space key.
            if (e.KeyCode == Keys.Space)
                e.SuppressKeyPress = true;
        }

        private void m_descriptionComboBox_TextChanged(object sender, EventArgs e)
        {
            // Each combo box text change is pushed to the text box, which in turn can raise
            // FieldChanged.
            this.m_textBox.Text = this.m_descriptionComboBox.Text;
        }
        
        private void ComboBoxModified()
        {

        }


        // 
        // OnFocusLeaveComboBox
        //
        private void OnFocusLeaveComboBox(object sender, EventArgs e)
        {
            // Puts the text box back on top once the combo box loses focus or a selection has been
            // made.
            this.m_textBox.BringToFront();
            this.m_descriptionComboBox.SendToBack();
        }


        // 
        // Set the combo box value
        //
        public void SetComboxValue(string item)
        {
            // IndexOfValue belongs to DescriptionComboBox. When no item matches, the raw string is
            // written to the text box and the combo box selection is left as it was. Otherwise,
            // setting SelectedIndex raises SelectedIndexChanged when the index changes, and that
            // handler fills the text box.
            int nIndex = m_descriptionComboBox.IndexOfValue(item);
            if (nIndex < 0)
            {
                //not find this value, set the value directly.
                m_textBox.Text = item;
                return;
            }
                
            m_descriptionComboBox.SelectedIndex = nIndex;
        }


        // 
        // OnValueChanged
        //
        private void m_descriptionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the selected item's GetText into the text box, then reuses the focus-leave
            // handler to bring the text box back to the front.
            m_textBox.Text = m_descriptionComboBox.GetText;
            OnFocusLeaveComboBox(sender, e);
        }

        private void m_textBox_TextChanged(object sender, EventArgs e)
        {
            // Listeners are notified with this control as sender, so a handler can read RowIndex
            // or PropertyFullName from it.
            if (m_bFieldChangedEventAdded)
            {
                // Call the event which is to notify the event listener .
                FieldChanged(this, new EventArgs());
            }
        }

        //
        // Get formatted Content value
        //
        private string GetFormattedContentValue()
        {
            // With no style set, the raw text is returned unchanged.
            if (string.IsNullOrEmpty(m_FormatStyle))
            {
                return ContentValue;
            }

            // Return the format string
            string formatedString = string.Empty;
            try
            {
                FormatToolsUtil formatTool = new FormatToolsUtil();

                // A style containing "A" or "a" uses string formatting and takes precedence over
                // "N". A style with neither leaves formatedString empty, so the raw text is
                // returned.
                if (m_FormatStyle.Contains("A") || m_FormatStyle.Contains("a"))
                {
                    formatedString = formatTool.FormatString(m_FormatStyle, ContentValue);
                }
                else if (m_FormatStyle.Contains("N"))
                {
                    // "N" represents Decimal format
                    formatedString = formatTool.FormatNumerals(m_FormatStyle, ContentValue);
                }
            }
            catch
            {
                // Any formatting failure falls back to the raw text instead of passing the
                // exception to the caller.
                return ContentValue;
            }
            // An empty formatting result also falls back to the raw text.
            if (string.IsNullOrEmpty(formatedString))
            {
                return ContentValue;
            }
            return formatedString;
        }
        #endregion

        private void m_textBox_MouseEnter(object sender, EventArgs e)
        {
            // A tooltip with the full text is shown for 3000 ms, but only when neither control has
            // focus and the measured text is wider than the text box client area. RemoveAll first
            // clears any tooltip already showing.
            Size textSize = TextRenderer.MeasureText(m_textBox.Text, m_textBox.Font);
            if (!m_textBox.Focused && !m_descriptionComboBox.Focused)
            {
                if (textSize.Width > m_textBox.ClientRectangle.Width)
                {
                    this.m_toolTip.RemoveAll();
                    this.m_toolTip.Show(this.m_textBox.Text, this.m_textBox, 3000);
                }
            }
        }

        private void m_descriptionComboBox_Enter(object sender, EventArgs e)
        {
            // Covers entry by keyboard or by code, so the combo box is raised above the text box
            // while it has focus.
            if (m_descriptionComboBox.Visible)
            {
                m_descriptionComboBox.BringToFront();
            }
        }
        #region AddDescriptionComboBoxCtrl
        //
        // Add DescriptionComboBox Control
        //
        public void AddDescriptionComboBoxCtrl()
        {
            // These designer-scale pixel values are converted with HippiScaleControlHeight, so the
            // list rows and the vertical offset grow with the display scale.
            int nListRowHeightNumber = 13;
            int nLocationYNumber = 19;
            m_descriptionComboBox = new DescriptionComboBox();
            this.Controls.Add(m_descriptionComboBox);
            m_descriptionComboBox.FormattingEnabled = true;
            m_descriptionComboBox.ItemHeight = HippiScaleControlHeight(nListRowHeightNumber);
            this.m_descriptionComboBox.Location = new System.Drawing.Point(0, HippiScaleControlHeight(nLocationYNumber));
            this.m_descriptionComboBox.Margin = new System.Windows.Forms.Padding(0);
            // Copies the text box size so the combo box covers the same area.
            this.m_descriptionComboBox.Size = this.m_textBox.Size;
            this.m_descriptionComboBox.TabIndex = 8;
            // Wires the overlay behaviour: focus leave restores the text box, Enter raises the
            // combo box, and selection and text changes feed the text box. KeyDown suppresses the
            // Space key.
            this.m_descriptionComboBox.Leave += new System.EventHandler(this.OnFocusLeaveComboBox);
            this.m_descriptionComboBox.Enter += new System.EventHandler(this.m_descriptionComboBox_Enter);
            this.m_descriptionComboBox.SelectedIndexChanged += m_descriptionComboBox_SelectedIndexChanged;
            this.m_descriptionComboBox.TextChanged += new System.EventHandler(this.m_descriptionComboBox_TextChanged);
            this.m_descriptionComboBox.KeyDown += new KeyEventHandler(m_descriptionComboBox_KeyDown);
        }
        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            // Standard designer disposal of the container that owns m_toolTip.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and text come from the resource file through ApplyResources. Only the text box
        /// events are wired here, because the combo box is added afterwards in code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnnotationUserControl));
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_textBox = new System.Windows.Forms.TextBox();
            this.m_label = new System.Windows.Forms.Label();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_textBox);
            this.panel1.Controls.Add(this.m_label);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // m_textBox
            // 
            resources.ApplyResources(this.m_textBox, "m_textBox");
            this.m_textBox.Name = "m_textBox";
            this.m_textBox.TabStop = false;
            this.m_textBox.TextChanged += new System.EventHandler(this.m_textBox_TextChanged);
            this.m_textBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_textBox_MouseClick);
            this.m_textBox.MouseEnter += new System.EventHandler(this.m_textBox_MouseEnter);
            // 
            // m_label
            // 
            resources.ApplyResources(this.m_label, "m_label");
            this.m_label.Name = "m_label";
            // 
            // AnnotationUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "AnnotationUserControl";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

    }
}
