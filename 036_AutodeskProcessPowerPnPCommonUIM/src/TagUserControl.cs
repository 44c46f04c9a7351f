using System;
using System.Collections.Specialized;
using System.Linq;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Acquisition;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public partial class TagUserControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Only the three-argument constructor sets this; it is used only as a null check, and
        /// while it is null text changes are not forwarded to the dialog.
        /// </summary>
        private System.Collections.Specialized.StringCollection m_ValueColl;
        TaggingDlg m_mainFrame;
        private ClickType m_ClickOperation;
        private PnPAcquisitionDefinition m_AcquisitionDefinition;
        /// <summary>
        /// Flags value that starts as Overridden, so IsOverridden is true until the dialog supplies
        /// a status. Flag tests below use lifted operators, so a null status behaves as if no flag
        /// is set.
        /// </summary>
        private AcquisitionStatus? m_AcquisitionStatus = AcquisitionStatus.Overridden;
        /// <summary>
        /// Number of auto-generate clicks; CreateAutogenNum multiplies the project step by it, and
        /// it is also passed to the dialog with every value update.
        /// </summary>
        private int m_iClickNumber;
        /// <summary>
        /// Position of this field in the dialog's per-field collections; every call back into the
        /// dialog passes it.
        /// </summary>
        private int m_index;
        public string AutogenKey = string.Empty;
        public bool IsAutogenProject;
        private string m_sSourceClassProperty = string.Empty;
        private bool m_bIsNumber;
        private bool m_bValid = true;
        private bool m_bIsReadOnly;

        #region public properties
        public PnPAcquisitionDefinition AcquisitionDefinition
        {
            get { return m_AcquisitionDefinition; }
            set { m_AcquisitionDefinition = value; }
        }

        public ClickType ClickOperation
        {
            get { return m_ClickOperation; }
            set { m_ClickOperation = value; }
        }

        public AcquisitionStatus? CurrentAquistionStatus
        {
            get { return m_AcquisitionStatus; }
            set { m_AcquisitionStatus = value; }
        }

        public string SourceClassProperty
        {
            get { return m_sSourceClassProperty; }
            set { m_sSourceClassProperty = value; }
        }

        public bool Validation
        {
            get { return m_bValid; }
            set { m_bValid = value; }
        }

        public int ClickNumber
        {
            get { return m_iClickNumber; }
            set { m_iClickNumber = value; }
        }

        public bool IsNumber
        {
            get { return m_bIsNumber; }
            set { m_bIsNumber = value; }
        }

		public bool IsReadOnly
        {
            get { return m_bIsReadOnly; }
            set { m_bIsReadOnly = value; }
        }
        #endregion

        /// <summary>
        /// Only this constructor paints all three boxes with the Control color, and it leaves the
        /// main frame unset.
        /// </summary>
        public TagUserControl()
        {
            InitializeComponent();
            setBackColor();
        }

        public TagUserControl(TaggingDlg mainFrame)
        {
            InitializeComponent();
            m_mainFrame = mainFrame;
        }
        public TagUserControl(TaggingDlg mainFrame, StringCollection ValueColl, int index)
        {
            InitializeComponent();
            m_mainFrame = mainFrame;
            m_ValueColl = ValueColl;
            m_index = index;
        }

        public void InitializeTextBoxComponent()
        {
            // We need to initialize this box before loading the value on it prevent invalid default text.
            this.m_tbTagValueMirror.Visible = true;
            // The mirror goes to the front so it covers the value box until the field gets focus.
            this.m_tbTagValueMirror.BringToFront();
            this.m_tbTagValueMirror.Text = "";

            this.m_tbTagValue.Visible = true;
            this.m_tbTagValue.Text = "";
        }

        /// <summary>
        /// Hides the button, picks its image from ClickOperation, sets up the acquisition menu when
        /// needed, makes room for the button, and greys out a read-only field.
        /// </summary>
        public void updateButtonStatus()
        {
            this.m_btnControl.Visible = false;    // In the initialization state, always hide the control

            if ( ClickOperation == ClickType.AutoGenertate )
            {
                this.m_btnControl.BackgroundImage = Properties.Resources.AutoGenerateValue;
            }
            else if (ClickOperation == ClickType.GenerateNextNumber)
            {
                this.m_btnControl.BackgroundImage = Properties.Resources.AutoGenerateNumber;
            }
            else if ( ClickOperation == ClickType.AcquisitionProperty )
            {
                // Set selected property menu item
                m_tsmiAcquiring.Checked = m_tsmiLocal.Checked = false;
                if (!String.IsNullOrEmpty(SourceClassProperty))
                    m_tsmiAcquiring.Text += (Properties.Resources.IDS_FROM_LABEL + SourceClassProperty);

                // Starts in acquiring mode unless the status carries the Overridden flag;
                // setAcquisitionControls can still force acquiring when the Acquired flag is set.
                setAcquisition(!IsOverridden());

            }
            // The value box is narrowed by the button width so the button fits beside it, e.g. a
            // 200-pixel box with a 20-pixel button becomes 180 pixels.
            if (hasButton())
            {
                System.Drawing.Size size = this.m_tbTagValue.Size;
                size.Width = this.m_tbTagValue.Width - this.m_btnControl.Size.Width;
                this.m_tbTagValue.Size = size;
            }

            // hasButton returns false for read-only fields, so together with the disabled boxes
            // the field cannot be edited or acted on.
            if (IsReadOnly)
            {
                // Set the ReadOnly property that makes the text backcolor different
                m_tbTagValue.BackColor       = System.Drawing.SystemColors.Control;
                m_tbTagValueMirror.BackColor = System.Drawing.SystemColors.Control;
                
                m_tbTagValue.Enabled         = false;
                m_tbTagValueMirror.Enabled   = false;
            }
        }

        private void setBackColor()
        {
            m_tbTagName.BackColor = System.Drawing.SystemColors.Control;
            m_tbTagValue.BackColor = System.Drawing.SystemColors.Control;
            m_tbTagValueMirror.BackColor = System.Drawing.SystemColors.Control;
        }

         /// <summary>
         /// The button is offered only for an editable field that has an action assigned.
         /// </summary>
         public bool hasButton()
        {
			if (IsReadOnly) return false;
			
            if (ClickOperation == ClickType.None) return false;
            
            return true;
        }

        public System.Windows.Forms.TextBox TagValue
        {
            get
            {
                return m_tbTagValue;
            }
            set
            {
                m_tbTagValue = value;
            }
        }

        public TaggingDlg MainFrame
        {
            get
            {
                return m_mainFrame;
            }
            set
            {
                m_mainFrame = value;
            }
        }

        public string TagName
        {
            get
            {
                return m_tbTagName.Text;
            }
            set
            {
                m_tbTagName.Text = value;
            }
        }

        public System.Windows.Forms.Button ControlButton
        {
            get
            {
                return m_btnControl;
            }
            set
            {
                m_btnControl = value;
            }
        }

        /// <summary>
        /// Also fires when code assigns Text, so generated and acquired values go through the same
        /// validation, colouring and modified-field bookkeeping as typed ones.
        /// </summary>
        private void m_tbTagValue_TextChanged(object sender, EventArgs e)
        {
            // main dialog m_listViewTagging initialization will not update m_PropertyNewValueColl
            // this will lead to NullReferenceException
            if (m_ValueColl == null)
                return;

            // The dialog stores the trimmed text and writes its validity into m_bValid through the
            // out argument.
            m_mainFrame.ReplaceItemInPropertyNewValueColl(m_index, m_tbTagValue.Text.Trim(), m_iClickNumber, out m_bValid);

            // When value is invalid, set tag text to red, otherwise set tag text to the system's default window text.
            if (!m_bValid)
                m_tbTagValue.ForeColor = System.Drawing.Color.Red;
            else
                m_tbTagValue.ForeColor = System.Drawing.SystemColors.WindowText;

            updateModifiedFields(m_tbTagValue.Text.Trim());
            // The mirror is only updated here when m_ValueColl is set; RefreshMirror covers the
            // other case.
            this.m_tbTagValueMirror.Text = this.m_tbTagValue.Text;
        }

        private void m_btnControl_Click(object sender, EventArgs e)
        {
            // A point of (0, 0) relative to the button opens the acquisition menu at the button's
            // top-left corner.
            OnButtonClicked(new System.Drawing.Point(0, 0));
        }

        private void OnButtonClicked(System.Drawing.Point ptClick)
        {
            switch (ClickOperation)
            {
                case ClickType.GenerateNextNumber:
                    {
                        CreateNextUniqueTag();
                    }
                    break;
                case ClickType.AutoGenertate:
                    {
                        CreateAutogenNum();
                    }
                    break;
                case ClickType.AcquisitionProperty:
                    {
                        ChangeAcquiredPropStatus(ptClick);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tries 1, 2, 3 and so on until the dialog reports the value unique, bounded by the digit
        /// count of the field's format characters.
        /// </summary>
        public void CreateNextUniqueTag()
        {
            string strFormatCharacters = string.Empty;
            m_mainFrame.getFormatCharacters(m_index, out strFormatCharacters);
            int ilimitLength = strFormatCharacters.Length;
            // A '*' in the format or an empty format lifts the digit limit to a number no int can
            // reach in length.
            if (strFormatCharacters.Contains("*") || strFormatCharacters.Length == 0)
                ilimitLength = 100000000;

            int iGeneratedTag = 1;
            bool bIsUnique = false;

            // Generate unique number tag
            do
            {
                // The uniqueness checks take no candidate argument, so each candidate is first
                // written into the dialog's value collection.
                m_mainFrame.ReplaceItemInPropertyNewValueColl(m_index, iGeneratedTag.ToString(), m_iClickNumber, out m_bValid);
                bIsUnique = m_mainFrame.isLineGroupTagUnique(true);
                if (!bIsUnique)
                {
                    iGeneratedTag++;
                    continue;
                }
                bIsUnique = m_mainFrame.isUniqueTag();
                if (!bIsUnique)
                {
                    iGeneratedTag++;
                    continue;
                }
            }
            while (!bIsUnique && iGeneratedTag.ToString().Length <= ilimitLength);

            if (bIsUnique)
            {
                // Assigning the formatted text fires TextChanged, which stores the formatted value
                // over the raw candidate.
                TagValue.Text = MainFrame.FormatString(m_index, iGeneratedTag.ToString());
            }
            else
            {
                // Marks the value as undetermined with "?" in the dialog's collection; the text
                // box itself keeps its old text.
                m_mainFrame.ReplaceItemInPropertyNewValueColl(m_index, "?", m_iClickNumber, out m_bValid);
                System.Windows.Forms.MessageBox.Show(this, Properties.Resources.IDS_TAGFIELD_EXHAUSTED_NUMBERS
                    , Properties.Resources.IDS_CHECKDWG_ERROR
                    , System.Windows.Forms.MessageBoxButtons.OK
                    , System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Computes start value plus click count times step, e.g. start 100 and step 10 give 110 on
        /// the first click and 120 on the second.
        /// </summary>
        public void CreateAutogenNum()
        {
            m_iClickNumber++;

            // Auto-generation settings are read from the "PnId" project part, which must exist and
            // be loaded.
            Autodesk.ProcessPower.ProjectManager.Project plantProject = PlantApplication.ProjectPart("PnId");

            if (plantProject == null || !plantProject.Isloaded())
            {
                String strProjectXmlFile = String.Empty;
                if (plantProject != null)
                    strProjectXmlFile = plantProject.ProjectXmlFile;
                System.Windows.Forms.MessageBox.Show(this,
                    String.Format(Properties.Resources.IDS_TAGGING_FAILED_TO_LOAD_PROJECT, strProjectXmlFile),
                    Properties.Resources.IDS_CHECKDWG_ERROR,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            int iGeneratedTag = 0;
            int iValue = 0, iStep = 0;

            if (true == IsAutogenProject)
            {
                plantProject.GetProjectAutogenPropertyValue(AutogenKey, ref iValue, ref iStep);
                iGeneratedTag = iValue + (m_iClickNumber * iStep);
            }
            else
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (null == doc || null == doc.Database)
                {
                    return;
                }
                // Per-drawing settings are keyed by the active database's FingerprintGuid.
                String strDrawingGuid = doc.Database.FingerprintGuid;

                plantProject.GetDrawingAutogenPropertyValue(strDrawingGuid, AutogenKey, ref iValue, ref iStep);
                iGeneratedTag = iValue + (m_iClickNumber * iStep);
            }

            TagValue.Text = MainFrame.FormatString(m_index, iGeneratedTag.ToString());
        }

        private void ChangeAcquiredPropStatus(System.Drawing.Point ptClick)
        {
            // Lets the user choose between the acquired value and a local override.
            m_cmAcquiredMenu.Show(this.m_btnControl, ptClick);
        }

        private void m_tbTagValue_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Text that is empty or contains "?" is reported to the dialog as an empty field.
        /// </summary>
        private void updateModifiedFields(String strFieldText)
        {
            bool isEmpty = false;
            if (String.IsNullOrEmpty(strFieldText))
                isEmpty = true;
            if (strFieldText.Contains("?"))
                isEmpty = true;
            m_mainFrame.updateModifiedFieldsList(m_index, isEmpty);
        }

        /// <summary>
        /// The result is assigned to the button's Enabled property: it is false only for
        /// next-number generation when this field is not the dialog's only modified field.
        /// </summary>
        private bool isButtonGrayed()
        {
            if (ClickOperation == ClickType.GenerateNextNumber && !m_mainFrame.isOnlyModifiedField(m_index)) return false;
            
            return true;
        }

        private void m_tsmiAcquiring_Click(object sender, EventArgs e)
        {
            setAcquisition(true);
        }

        private void m_tsmiLocal_Click(object sender, EventArgs e)
        {
            setAcquisition(false);
        }

        /// <summary>
        /// The order matters: the menu check state must be set before setAcquisitionStatus reads
        /// it, and the tooltip reads the status that call returns.
        /// </summary>
        private void setAcquisition(bool bAcquiring)
        {
            setAcquisitionControls(bAcquiring);
            setAcquisitionStatus();
            SetToolTip();
        }

        private void setAcquisitionStatus()
        {
            string strValue = string.Empty;
            // The dialog returns the new status and fills strValue with the acquired value.
            m_AcquisitionStatus = m_mainFrame.setAcquisitionStatus(m_index, m_tsmiAcquiring.Checked, m_AcquisitionDefinition, ref strValue);
                       
            // Acquired values replace the text only when not overridden; a missing or changed
            // source value then shows "?" instead.
            if (!IsOverridden())
            {
                m_tbTagValue.Text = strValue;
            }
            if (IsMisAcquiring())
            {
                m_tbTagValue.Text = "?";
            }
        }

        private void setAcquisitionControls(bool bAcquiring)
        {
            // An Acquired status forces acquiring mode and disables the Local item, so the user
            // cannot switch to local.
            if ((m_AcquisitionStatus & AcquisitionStatus.Acquired) > 0)
            {
                bAcquiring = true;
                m_tsmiAcquiring.Enabled = true;
                m_tsmiLocal.Enabled = false;
            }
            m_tsmiAcquiring.Checked = bAcquiring;
            m_tsmiLocal.Checked = !bAcquiring;
            // Acquiring mode makes the box read-only with the Control color; local mode makes it
            // editable with the Window color.
            this.m_tbTagValue.ReadOnly = bAcquiring;
            if (this.m_tbTagValue.ReadOnly)
            {
                this.m_tbTagValue.BackColor = System.Drawing.SystemColors.Control;                
            }
            else
            {
                this.m_tbTagValue.BackColor = System.Drawing.SystemColors.Window;                
            }
        }


        private bool IsOverridden()
        {
            if ((m_AcquisitionStatus & AcquisitionStatus.Overridden) > 0)
            {
                return true;
            }
            return false;            
        }

        /// <summary>
        /// True only in acquiring mode when the source value is missing or has changed.
        /// </summary>
        private bool IsMisAcquiring()
        {
            if (!IsOverridden())
            {
                if ((m_AcquisitionStatus & AcquisitionStatus.ValueMissing) > 0 ||
                (m_AcquisitionStatus & AcquisitionStatus.ValueChanged) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Swaps the real value box and the button in front of the mirror while the field is being
        /// edited.
        /// </summary>
        private void m_tbTagValue_Enter(object sender, EventArgs e)
        {
            m_tbTagValue.SelectAll();
            if (m_tbTagValue.Enabled)
            {
                this.m_tbTagValue.BringToFront();
                this.m_btnControl.BringToFront();
                this.m_btnControl.Visible = hasButton();
                this.m_btnControl.Enabled = isButtonGrayed();
            }
        }

        /// <summary>
        /// Moving focus from the box to the button must not collapse the field, so the leave work
        /// waits until neither has focus.
        /// </summary>
        private void m_tbTagValue_Leave(object sender, EventArgs e)
        {
            if (!m_btnControl.Focused)
            {
                OnFocusLeave();
            }
        }

        /// <summary>
        /// Counterpart of the value box check: leaving the button for the value box keeps the field
        /// open.
        /// </summary>
        private void m_btnControl_Leave(object sender, EventArgs e)
        {
            if (!m_tbTagValue.Focused)
            {
                OnFocusLeave();
            }
	}

        /// <summary>
        /// Restores the resting state: the mirror shows the latest text, the button is hidden and
        /// re-enabled, and the value box drops behind the mirror.
        /// </summary>
        private void OnFocusLeave()
        {
            this.m_tbTagValueMirror.Text = this.m_tbTagValue.Text;
            this.m_btnControl.Visible = false;
            this.m_btnControl.Enabled = true;
            this.m_tbTagValue.SendToBack();
        }

        private void SetToolTip()
        {
            m_mainFrame.SetAcquringStatusToolTipForControl(this.m_tbTagValue, m_AcquisitionStatus, m_AcquisitionDefinition);
            m_mainFrame.SetAcquringStatusToolTipForControl(this.m_btnControl, m_AcquisitionStatus, m_AcquisitionDefinition);
        }

        private void m_tbTagValueMirror_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        /// <summary>
        /// The mirror is not a tab stop, so this mostly runs on a mouse click; it forwards focus to
        /// the value box, or to the button when the box is disabled.
        /// </summary>
        private void m_tbTagValueMirror_Enter(object sender, EventArgs e)
        {
            if (!m_tbTagValueMirror.Enabled) return;

            this.m_tbTagValue.BringToFront();
            this.m_btnControl.BringToFront();
            this.m_btnControl.Visible = hasButton();
            this.m_btnControl.Enabled = isButtonGrayed();
            
            if (m_tbTagValue.Enabled)
                m_tbTagValue.Focus();
            else
                m_btnControl.Focus();
        }

        /// <summary>
        /// Needed when the value box text was set while m_ValueColl is null, since TextChanged then
        /// returns before copying to the mirror.
        /// </summary>
        public void RefreshMirror()
        {
            m_tbTagValueMirror.Text = m_tbTagValue.Text;
        }
    }
}
