/*
 * A WinForms control that shows one tag property as a row. The row has a read-only name box and a
 * read-only value box laid over a combo box and a browse button. Clicking the value box brings the
 * combo (and, if hasButton allows it, the button) to the front for editing. Leaving them puts the
 * overlay back. Combo edits go through m_comboBoxTable, are written into the shared
 * StringCollection slot m_index, and are reported to the owning TaggingDlg. The button's context
 * menu switches between acquiring and local modes, and the dialog supplies the status, the value
 * and the tooltip for each. Set ClickOperation, IsReadOnly and SourceClassProperty before calling
 * updateButtonStatus, because it reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Specialized;
using Autodesk.ProcessPower.ProjectManager.Acquisition;
using Autodesk.ProcessPower.ProjectManager.Database;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public class TagComboUserControl : UserControl
    {
        #region Public Constructor
        /// <summary>
        /// ValueColl is shared with the dialog, and index is the slot this row writes. If ValueColl
        /// is null, ComboBoxModified stops before writing anything.
        /// </summary>
        public TagComboUserControl(TaggingDlg mainFrame, System.Collections.Specialized.StringCollection ValueColl, int index)
        {
            InitializeComponent();
            m_mainFrame = mainFrame;
            m_ValueColl = ValueColl;
            m_index = index;
        }

        #endregion
        #region Public Methods
        /// <summary>
        /// Clearing the combo text can raise TextChanged, which runs ComboBoxModified. The value
        /// box then copies the now-empty combo text.
        /// </summary>
        public void InitializeComboBoxComponent()
        {
            m_btnControl.Visible = false;
            m_cbType.Visible = true;
            m_tbTagValue.Visible = true;
            m_tbTagValue.BringToFront();
            
            m_cbType.Text = "";
            m_tbTagValue.Text = m_cbType.Text;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// None means the row gets no button. AcquisitionProperty gives it the acquiring/local
        /// menu.
        /// </summary>
        public enum ClickType
        {
            None,
            AcquisitionProperty,
        }
        public ClickType ClickOperation
        {
            get
            {
                return m_ClickOperation;
            }
            set
            {
                m_ClickOperation = value;
            }
        }
        /// <summary>
        /// Because the status is nullable, a null status fails both flag tests: the lifted &amp;
        /// gives null, and null == ValueOverridden is false. So null counts as neither overridden
        /// nor missed.
        /// </summary>
        public AcquisitionStatus? CurrentAquistionStatus
        {
            get
            {
                return this.m_AcquisitionStatus;
            }
            set
            {
                this.m_AcquisitionStatus = value;
            }
        }
        public string SourceClassProperty
        {
            get
            {
                return m_sSourceClassProperty;
            }
            set
            {
                m_sSourceClassProperty = value;
            }
        }
        public bool Validation
        {
            get
            {
                return m_bValid;
            }
            set
            {
                m_bValid = value;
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
        public ComboBox TypeControl
        {
            get
            {
                return m_cbType;
            }
            set
            {
                m_cbType = value;
            }
        }
        /// <summary>
        /// A button is shown only when the row is editable and a click operation has been chosen.
        /// </summary>
        public bool hasButton()
        {
            if (IsReadOnly) return false;
            if (ClickOperation == ClickType.None) return false;
            return true;
        }

        public bool IsReadOnly
        {
            get
            {
                return this.m_bIsReadOnly;
            }
            set
            {
                this.m_bIsReadOnly = value;
            }
        }

        /// <summary>
        /// The setter enables or disables the combo and the button together, but the getter checks
        /// only the combo.
        /// </summary>
        public bool IsDropDownReadOnly
        {
            get
            {
                return !m_cbType.Enabled;
            }
            set
            {
                m_btnControl.Enabled = m_cbType.Enabled = !value;
            }
        }

        /// <summary>
        /// Each call with a button narrows the combo by the button's width again and appends the
        /// source label to the Acquiring menu text again.
        /// </summary>
        public void updateButtonStatus()
        {
            m_btnControl.Visible = false;
            if (this.hasButton())
            {
                System.Drawing.Size s = m_cbType.Size;
                s.Width = s.Width - m_btnControl.Size.Width;
                m_cbType.Size = s;

                if (ClickOperation == ClickType.AcquisitionProperty)
                {
                    // Both items are cleared here so that setAcquisitionControls leaves exactly
                    // one of them checked.
                    m_tsmiAcquiring.Checked = false;
                    m_tsmiLocal.Checked = false;
                    if (!string.IsNullOrEmpty(SourceClassProperty))
                    {
                        m_tsmiAcquiring.Text += Properties.Resources.IDS_FROM_LABEL + SourceClassProperty;
                    }
                    // When the value is overridden, false is passed here, but
                    // setAcquisitionControls then forces acquiring on and disables Local.
                    setAcquisition(!IsOverridden());//P173922
                }
            }
            // Disabling the value box also makes the mouse-click and combo Enter handlers return
            // early, so the editor never opens.
            if (IsReadOnly)
            {
                m_tbTagValue.BackColor = System.Drawing.SystemColors.Control;
                m_tbTagValue.Enabled = false;
            }
        }

        /// <summary>
        /// Maps display text to a stored value. Hashtable.Add throws if the same name is added
        /// twice.
        /// </summary>
        public void addComboBoxListItem(string strName, string strValue)
        {
            m_comboBoxTable.Add(strName, strValue);
        }

        /// <summary>
        /// Text with no mapping is returned unchanged, so a typed value that is not in the list
        /// passes straight through.
        /// </summary>
        private string getComboBoxItemText(string strName)
        {
            string ret = strName;
            if (m_comboBoxTable.Contains(strName))
            {
                ret = m_comboBoxTable[strName].ToString();
            }
            return ret;
        }

        private void m_cbType_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBoxModified();
        }

        /// <summary>
        /// If the item is not in the list, only Text changes. If it is, setting SelectedIndex
        /// raises SelectedIndexChanged and runs ComboBoxModified before Text is set again.
        /// </summary>
        public void SetCbValue(string item)
        {

            int indexInComboList = m_cbType.Items.IndexOf(item);

            if (indexInComboList < 0)
            {
                m_cbType.Text = item;
                return;
            }
            m_cbType.SelectedIndex = indexInComboList;
            m_cbType.Text = item;
        }

        private void m_tbTagValue_MouseClick(object sender, MouseEventArgs e)
        {
            if (!m_tbTagValue.Enabled)return;
            // Put button and combobox visible and bring them to front.
            
            m_btnControl.BringToFront();
            m_cbType.BringToFront();
            // Check if button needs to be show.
            m_btnControl.Visible = hasButton();

            // The button is enabled even when the combo is disabled in acquiring mode, so the menu
            // can still switch the row to local.
            m_btnControl.Enabled = true;

            if (m_cbType.Enabled)
            {
                this.m_cbType.DroppedDown = true;
                m_cbType.Focus();
            }
            else
                this.m_btnControl.Focus();
        }

        private void m_cbType_TextUpdate(object sender, EventArgs e)
        {
            ComboBoxModified();
        }

        /// <summary>
        /// On a routing new line, the value box mirrors the mapped text. Any non-null Tag then
        /// returns without touching the collection, and only "Spec" also refreshes the size list.
        /// Otherwise the trimmed value goes into the collection slot. The dialog then revalidates
        /// it, sets m_bValid through the out argument, and marks the field as modified.
        /// </summary>
        private void ComboBoxModified()
        {
            if (m_mainFrame.IsForRoutingNewLine())
            {
                m_tbTagValue.Text = getComboBoxItemText(m_cbType.Text);
                if (this.Tag != null)
                {
                    if (Tag.ToString() == "Spec")
                    {
                        m_mainFrame.UpdateSizeListBySpec(m_tbTagValue.Text);
                    }
                    return;
                }
            }

            if (m_ValueColl == null)
            {
                return;
            }

            string text = getComboBoxItemText(m_cbType.Text);
            // Only the stored copy is trimmed. For example, " 2in " is stored as "2in" while the
            // value box shows " 2in ".
            m_ValueColl[m_index] = text.Trim();
            m_mainFrame.ReplaceItemInPropertyNewValueColl(m_index, m_ValueColl[m_index], ItemType.ITEMTYPE_SPEC, out m_bValid);
            m_mainFrame.updateModifiedFieldsList(m_index, false);
            m_tbTagValue.Text = text;
        }

        /// <summary>
        /// The current value is captured before clearing, so the previous choice is restored if it
        /// is in the new list, and the first item is used otherwise. Null, empty or all-blank input
        /// leaves the list empty but keeps the combo's text. Empty strings are skipped, and a
        /// repeated value makes Hashtable.Add throw.
        /// </summary>
        public void ReloadComboItems(StringCollection sColItems)
        {
            string cacheValue = getComboBoxItemText(m_cbType.Text);
            m_cbType.Items.Clear();
            m_comboBoxTable.Clear();

            if (sColItems == null || (sColItems.Count == 0))
            {
                return;
            }

            bool bMatchedValue = false;
            foreach (String val in sColItems)
            {
                if (!String.IsNullOrEmpty(val))
                {
                    m_cbType.Items.Add(val);
                    m_comboBoxTable.Add(val, val);
                    if (!bMatchedValue)
                    {
                        if (cacheValue == val) bMatchedValue = true;
                    }
                }
            }

            if (m_cbType.Items.Count == 0)
            {
                return;
            }

            // if first time init, show the first element in the combobox
            if (bMatchedValue)
            {
                SetCbValue(cacheValue);
            }
            else
            {
                SetCbValue(m_cbType.Items[0].ToString());
            }
        }

        /// <summary>
        /// Returns the mapped text without trimming, unlike the value written into the collection.
        /// </summary>
        public string Value
        {
            get
            {
                return getComboBoxItemText(m_cbType.Text);
            }
        }

        private void m_cbType_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Re-shows the button when the combo gains focus by other means than a click on the value
        /// box, such as tabbing.
        /// </summary>
        private void m_cbType_Enter(object sender, EventArgs e)
        {
            if (!m_tbTagValue.Enabled)
            {
                return;
            }
            if (m_cbType.Enabled)
            {
                m_btnControl.Visible = hasButton();
                m_btnControl.BringToFront();
                m_cbType.BringToFront();
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Click also fires on keyboard activation, and then the menu opens at the button's
        /// top-left corner. MouseClick opens it at the pointer.
        /// </summary>
        private void m_btnControl_Click(object sender, EventArgs e)
        {
            showContextMenu(new System.Drawing.Point(0,0));
        }

        private void m_btnControl_MouseClick(object sender, MouseEventArgs e)
        {
            showContextMenu(new System.Drawing.Point(e.X,e.Y));
        }

        private void showContextMenu(System.Drawing.Point clickPt)
        {
            m_cmAcquiredMenu.Show(m_btnControl, clickPt);
        }

        /// <summary>
        /// Moving focus between the combo and the button keeps the editor open. The editor
        /// collapses only when focus goes elsewhere.
        /// </summary>
        private void OnFocusLeaveComboBox(object sender, EventArgs e)
        {
            if (m_btnControl.Focused)
            {
                return;
            }
            OnFocusLeave();
        }

        private void OnFocusLeaveButton(object sender, EventArgs e)
        {
            if (m_cbType.Focused)
            {
                return;
            }
            OnFocusLeave();
        }

        /// <summary>
        /// Puts the read-only overlay back over the combo, showing the mapped text.
        /// </summary>
        private void OnFocusLeave()
        {
            string text = getComboBoxItemText(m_cbType.Text);
            m_tbTagValue.Text = text;
            m_cbType.SendToBack();
            m_btnControl.Visible = false;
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
        /// The order matters: the controls set the Checked state that setAcquisitionStatus sends to
        /// the dialog, and the resulting status is then used for the tooltips.
        /// </summary>
        private void setAcquisition(bool bAcquiring)
        {
            setAcquisitionControls(bAcquiring);
            setAcquisitionStatus();
            SetToolTip();
        }

        /// <summary>
        /// Setting the combo text here raises TextChanged, so an acquired value, or "?", flows
        /// through ComboBoxModified into the collection.
        /// </summary>
        private void setAcquisitionStatus()
        {
            string strResult = string.Empty;
            m_AcquisitionStatus = m_mainFrame.setAcquisitionStatus(m_index, m_tsmiAcquiring.Checked, 
                null, ref strResult);

            if (!IsOverridden())
                m_cbType.Text = strResult;

            if (IsMisAcquiring())
            {
                m_cbType.Text = "?";
            }
        }

        /// <summary>
        /// An overridden value forces acquiring mode and locks out Local. The combo is editable
        /// only in local mode, and never when the row is read-only.
        /// </summary>
        private void setAcquisitionControls(bool bAcquiring)
        {
            if ((m_AcquisitionStatus & AcquisitionStatus.ValueOverridden) == AcquisitionStatus.ValueOverridden)
            {
                bAcquiring = true;
                m_tsmiAcquiring.Enabled = true;
                m_tsmiLocal.Enabled = false;
            }

            m_tsmiAcquiring.Checked = bAcquiring;
            m_tsmiLocal.Checked = !bAcquiring;

            m_cbType.Enabled = !bAcquiring;
            if (IsReadOnly)
            {
                m_cbType.Enabled = false;
            }
        }

        private bool IsOverridden()
        {
            if ((m_AcquisitionStatus & AcquisitionStatus.ValueOverridden) == AcquisitionStatus.ValueOverridden)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Missing all sources counts only when the value is not overridden.
        /// </summary>
        private bool IsMisAcquiring()
        {
            if (!IsOverridden())
            {
                if ((m_AcquisitionStatus & AcquisitionStatus.ValueMissedAll) == AcquisitionStatus.ValueMissedAll)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The value box and the button get the same status tooltip.
        /// </summary>
        private void SetToolTip()
        {
            m_mainFrame.SetAcquringStatusToolTipForControl(m_tbTagValue, m_AcquisitionStatus, m_AcquisitionDefinition);//P173922
            m_mainFrame.SetAcquringStatusToolTipForControl(m_btnControl, m_AcquisitionStatus, m_AcquisitionDefinition);//P173922
        }
        #endregion

        #region Member Properties
        private IContainer components; 
        private Panel panel1;
        private ComboBox m_cbType;
        private TextBox m_tbTagName;
        private TextBox m_tbTagValue;
        private Button m_btnControl;
        PnPAcquisitionDefinition m_AcquisitionDefinition;
        public PnPAcquisitionDefinition AcquisitionDefinition
        {
            get { return m_AcquisitionDefinition; }
            set { m_AcquisitionDefinition = value; }
        }
        /// <summary>
        /// Maps display text to stored value and is filled by addComboBoxListItem or
        /// ReloadComboItems.
        /// </summary>
        private Hashtable m_comboBoxTable = new Hashtable();
        /// <summary>
        /// Written by the dialog through the out argument in ComboBoxModified.
        /// </summary>
        private bool m_bValid = true;
        private ContextMenuStrip m_cmAcquiredMenu;
        private ToolStripMenuItem m_tsmiAcquiring;
        private ToolStripMenuItem m_tsmiLocal;
        /// <summary>
        /// The default enum value, which is None.
        /// </summary>
        private ClickType m_ClickOperation = new ClickType();
        private StringCollection m_ValueColl = null;
        private TaggingDlg m_mainFrame;
        private int m_index;
        private bool m_bIsReadOnly = false;

        private string m_sSourceClassProperty = string.Empty;
        private AcquisitionStatus? m_AcquisitionStatus = AcquisitionStatus.ValueSet;
        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// TextUpdate and TextChanged are both wired to the same handler, so text set from code
        /// also reaches ComboBoxModified. Both menu items start checked until updateButtonStatus
        /// clears them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagComboUserControl));
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_btnControl = new System.Windows.Forms.Button();
            this.m_tbTagName = new System.Windows.Forms.TextBox();
            this.m_cbType = new System.Windows.Forms.ComboBox();
            this.m_tbTagValue = new System.Windows.Forms.TextBox();
            this.m_cmAcquiredMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_tsmiAcquiring = new System.Windows.Forms.ToolStripMenuItem();
            this.m_tsmiLocal = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            this.m_cmAcquiredMenu.SuspendLayout();
            this.SuspendLayout();

            this.panel1.Controls.Add(this.m_btnControl);
            this.panel1.Controls.Add(this.m_tbTagName);
            this.panel1.Controls.Add(this.m_cbType);
            this.panel1.Controls.Add(this.m_tbTagValue);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";

            this.m_btnControl.BackColor = System.Drawing.SystemColors.Control;
            this.m_btnControl.BackgroundImage = global::Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.BrowseTag;
            resources.ApplyResources(this.m_btnControl, "m_btnControl");
            this.m_btnControl.Name = "m_btnControl";
            this.m_btnControl.UseVisualStyleBackColor = false;
            this.m_btnControl.Click += new System.EventHandler(this.m_btnControl_Click);
            this.m_btnControl.Leave += new System.EventHandler(this.OnFocusLeaveButton);
            this.m_btnControl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_btnControl_MouseClick);

            this.m_tbTagName.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.m_tbTagName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.m_tbTagName, "m_tbTagName");
            this.m_tbTagName.Name = "m_tbTagName";
            this.m_tbTagName.ReadOnly = true;
            this.m_tbTagName.TabStop = false;

            resources.ApplyResources(this.m_cbType, "m_cbType");
            this.m_cbType.FormattingEnabled = true;
            this.m_cbType.Name = "m_cbType";
            this.m_cbType.SelectedIndexChanged += new System.EventHandler(this.m_cbType_SelectedIndexChanged);
            this.m_cbType.TextUpdate += new System.EventHandler(this.m_cbType_TextUpdate);
            this.m_cbType.TextChanged += new System.EventHandler(this.m_cbType_TextUpdate);
            this.m_cbType.Enter += new System.EventHandler(this.m_cbType_Enter);
            this.m_cbType.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_cbType_KeyDown);
            this.m_cbType.Leave += new System.EventHandler(this.OnFocusLeaveComboBox);

            resources.ApplyResources(this.m_tbTagValue, "m_tbTagValue");
            this.m_tbTagValue.BackColor = System.Drawing.SystemColors.Window;
            this.m_tbTagValue.CausesValidation = false;
            this.m_tbTagValue.Name = "m_tbTagValue";
            this.m_tbTagValue.ReadOnly = true;
            this.m_tbTagValue.TabStop = false;
            this.m_tbTagValue.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_tbTagValue_MouseClick);

            this.m_cmAcquiredMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                        this.m_tsmiAcquiring,
                        this.m_tsmiLocal});
            this.m_cmAcquiredMenu.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.m_cmAcquiredMenu.Name = "m_cmAcquiredMenu";
            this.m_cmAcquiredMenu.ShowCheckMargin = true;
            resources.ApplyResources(this.m_cmAcquiredMenu, "m_cmAcquiredMenu");
            this.m_tsmiAcquiring.Checked = true;
            this.m_tsmiAcquiring.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_tsmiAcquiring.Image = global::Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.AcquiringMode_Icon;
            this.m_tsmiAcquiring.Name = "m_tsmiAcquiring";
            resources.ApplyResources(this.m_tsmiAcquiring, "m_tsmiAcquiring");
            this.m_tsmiAcquiring.Click += new System.EventHandler(this.m_tsmiAcquiring_Click);
            this.m_tsmiLocal.Checked = true;
            this.m_tsmiLocal.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_tsmiLocal.Image = global::Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.LocalMode_Icon;
            this.m_tsmiLocal.Name = "m_tsmiLocal";
            resources.ApplyResources(this.m_tsmiLocal, "m_tsmiLocal");
            this.m_tsmiLocal.Click += new System.EventHandler(this.m_tsmiLocal_Click);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "TagComboUserControl";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.m_cmAcquiredMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
