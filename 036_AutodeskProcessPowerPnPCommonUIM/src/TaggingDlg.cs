/*
 * Implements the dialog that assigns a tag to a plant object. It splits the object's tag format
 * into one editable field per tag property, builds the tag string from those fields and, on OK,
 * checks uniqueness and writes the tag and each field's property through PnPTagGUIUtil. A caller
 * constructs it for a drawing entity, a class name or a data row, then must call InitTaggingDlg
 * before showing it. That call resolves the class and format, fills parallel per-field collections
 * and builds the field controls. A collapsible list lower in the form shows existing tags, and
 * picking one copies its values into the fields; annotation state lives in static members shared
 * by all instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.ProjectManager.Acquisition;
using Autodesk.ProcessPower.PnPCommonArxUtil;
using Autodesk.ProcessPower.PnPHelpHookup;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public class TaggingDlg : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label m_lblClassText;
        private System.Windows.Forms.Panel m_TagPanel;
        /// <summary>
        /// Control for the composed tag at the top of the form. Its height and width are the
        /// template for every generated field control, and its text box backs the TagValue
        /// property.
        /// </summary>
        private TagUserControl m_UserCtrTagValue;
        private System.Windows.Forms.Panel m_UserControlPanel;
        private System.Windows.Forms.Panel panel_top;
        private System.Windows.Forms.Panel m_Bottom_Panel;
        private System.Windows.Forms.Button m_btnOK;
        private System.Windows.Forms.Button m_btnCancel;
        private System.Windows.Forms.Button m_btnHelp;
        /// <summary>
        /// Lists existing tags, or the nozzles on an asset. Each item's Tag holds an ObjectId,
        /// which populateTagFieldsFromList uses when the fields are filled from that row.
        /// </summary>
        private System.Windows.Forms.ListView m_lstTagValue;
        internal System.Windows.Forms.ColumnHeader TagFormat;
        private System.Windows.Forms.ColumnHeader Class;
        private System.Windows.Forms.ColumnHeader PNPID;
        private System.Windows.Forms.Panel m_LowerPanel;
        private System.Windows.Forms.Label m_lblClassName;
        private System.Windows.Forms.Label at_Name;
        private CollapsibleButton m_CollapsibleButton;
        private System.Windows.Forms.Panel m_ListBox_Panel;
        private System.Windows.Forms.Label m_lblTagFormatText;
        private System.Windows.Forms.Label m_TagFormatName_Label;
        private System.Windows.Forms.CheckBox m_annotationCheckBox;
        private System.Windows.Forms.GroupBox m_annotationGroupBox;
        private System.Windows.Forms.ComboBox m_annotationComboBox;
        private System.Windows.Forms.Label m_annotationTextLabel;
        private System.Windows.Forms.ContextMenuStrip m_cmsShowTag;
        private System.Windows.Forms.ToolStripMenuItem populateDialogWithThisTagToolStripMenuItem;
        private System.Windows.Forms.Label m_lblNozzleParentEquipment;
        private System.Windows.Forms.Label m_lblNozzleParentTag;
        private System.Windows.Forms.ToolTip m_toolTip;

        /// <summary>
        /// Designer-style construction: creates every control, applies localized sizes and text
        /// from the form's resource manager and wires the event handlers. Layout is suspended until
        /// all children are added, so the positions are computed in one pass. The sizes set here
        /// are the baseline that InitTaggingDlg, CreateTagControl and AddSizeAndSpecIntoTagPanel
        /// later grow or shrink in code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Autodesk.ProcessPower.PnPCommonUIMgdCs.TaggingDlg));
            this.m_lblClassText = new System.Windows.Forms.Label();
            this.m_TagPanel = new System.Windows.Forms.Panel();
            this.m_UserCtrTagValue = new Autodesk.ProcessPower.PnPCommonUIMgdCs.TagUserControl();
            this.m_UserControlPanel = new System.Windows.Forms.Panel();
            this.panel_top = new System.Windows.Forms.Panel();
            this.m_lblTagFormatText = new System.Windows.Forms.Label();
            this.m_TagFormatName_Label = new System.Windows.Forms.Label();
            this.m_lblClassName = new System.Windows.Forms.Label();
            this.m_lblNozzleParentTag = new System.Windows.Forms.Label();
            this.m_lblNozzleParentEquipment = new System.Windows.Forms.Label();
            this.at_Name = new System.Windows.Forms.Label();
            this.m_LowerPanel = new System.Windows.Forms.Panel();
            this.m_ListBox_Panel = new System.Windows.Forms.Panel();
            this.m_lstTagValue = new System.Windows.Forms.ListView();
            this.TagFormat = new System.Windows.Forms.ColumnHeader();
            this.Class = new System.Windows.Forms.ColumnHeader();
            this.PNPID = new System.Windows.Forms.ColumnHeader();
            this.m_cmsShowTag = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.populateDialogWithThisTagToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_CollapsibleButton = new Autodesk.ProcessPower.PnPCommonUIMgdCs.CollapsibleButton();
            this.m_Bottom_Panel = new System.Windows.Forms.Panel();
            this.m_annotationGroupBox = new System.Windows.Forms.GroupBox();
            this.m_annotationComboBox = new System.Windows.Forms.ComboBox();
            this.m_annotationTextLabel = new System.Windows.Forms.Label();
            this.m_annotationCheckBox = new System.Windows.Forms.CheckBox();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnHelp = new System.Windows.Forms.Button();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_TagPanel.SuspendLayout();
            this.panel_top.SuspendLayout();
            this.m_LowerPanel.SuspendLayout();
            this.m_ListBox_Panel.SuspendLayout();
            this.m_cmsShowTag.SuspendLayout();
            this.m_Bottom_Panel.SuspendLayout();
            this.m_annotationGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_lblClassText
            // 
            resources.ApplyResources(this.m_lblClassText, "m_lblClassText");
            this.m_lblClassText.Name = "m_lblClassText";
            // 
            // m_TagPanel
            // 
            resources.ApplyResources(this.m_TagPanel, "m_TagPanel");
            this.m_TagPanel.Controls.Add(this.m_UserCtrTagValue);
            this.m_TagPanel.Name = "m_TagPanel";
            // 
            // m_UserCtrTagValue
            // 
            this.m_UserCtrTagValue.AcquisitionDefinition = null;
            resources.ApplyResources(this.m_UserCtrTagValue, "m_UserCtrTagValue");
            this.m_UserCtrTagValue.ClickNumber = 0;
            this.m_UserCtrTagValue.ClickOperation = Autodesk.ProcessPower.PnPCommonUIMgdCs.TagUserControl.ClickType.None;
            this.m_UserCtrTagValue.CurrentAquistionStatus = Autodesk.ProcessPower.ProjectManager.AcquisitionStatus.Overridden;
            this.m_UserCtrTagValue.IsNumber = false;
            this.m_UserCtrTagValue.IsReadOnly = false;
            this.m_UserCtrTagValue.MainFrame = null;
            this.m_UserCtrTagValue.Name = "m_UserCtrTagValue";
            this.m_UserCtrTagValue.SourceClassProperty = "";
            this.m_UserCtrTagValue.TagName = "";
            this.m_UserCtrTagValue.Validation = true;
            // 
            // m_UserControlPanel
            // 
            resources.ApplyResources(this.m_UserControlPanel, "m_UserControlPanel");
            this.m_UserControlPanel.Name = "m_UserControlPanel";
            // 
            // panel_top
            // 
            resources.ApplyResources(this.panel_top, "panel_top");
            this.panel_top.Controls.Add(this.m_lblTagFormatText);
            this.panel_top.Controls.Add(this.m_TagFormatName_Label);
            this.panel_top.Controls.Add(this.m_UserControlPanel);
            this.panel_top.Controls.Add(this.m_lblClassName);
            this.panel_top.Controls.Add(this.m_TagPanel);
            this.panel_top.Controls.Add(this.m_lblClassText);
            this.panel_top.Controls.Add(this.m_lblNozzleParentTag);
            this.panel_top.Controls.Add(this.m_lblNozzleParentEquipment);
            this.panel_top.Name = "panel_top";
            this.panel_top.ClientSizeChanged += new System.EventHandler(this.panel_top_ClientSizeChanged);
            // 
            // m_lblTagFormatText
            // 
            resources.ApplyResources(this.m_lblTagFormatText, "m_lblTagFormatText");
            this.m_lblTagFormatText.Name = "m_lblTagFormatText";
            // 
            // m_TagFormatName_Label
            // 
            resources.ApplyResources(this.m_TagFormatName_Label, "m_TagFormatName_Label");
            this.m_TagFormatName_Label.AutoEllipsis = true;
            this.m_TagFormatName_Label.Name = "m_TagFormatName_Label";
            // 
            // m_lblClassName
            // 
            resources.ApplyResources(this.m_lblClassName, "m_lblClassName");
            this.m_lblClassName.AutoEllipsis = true;
            this.m_lblClassName.Name = "m_lblClassName";
            // 
            // m_lblNozzleParentTag
            // 
            resources.ApplyResources(this.m_lblNozzleParentTag, "m_lblNozzleParentTag");
            this.m_lblNozzleParentTag.Name = "m_lblNozzleParentTag";
            // 
            // m_lblNozzleParentEquipment
            // 
            resources.ApplyResources(this.m_lblNozzleParentEquipment, "m_lblNozzleParentEquipment");
            this.m_lblNozzleParentEquipment.Name = "m_lblNozzleParentEquipment";
            // 
            // at_Name
            // 
            resources.ApplyResources(this.at_Name, "at_Name");
            this.at_Name.Name = "at_Name";
            // 
            // m_LowerPanel
            // 
            resources.ApplyResources(this.m_LowerPanel, "m_LowerPanel");
            this.m_LowerPanel.Controls.Add(this.m_ListBox_Panel);
            this.m_LowerPanel.Controls.Add(this.m_CollapsibleButton);
            this.m_LowerPanel.MinimumSize = new System.Drawing.Size(212, 192);
            this.m_LowerPanel.Name = "m_LowerPanel";
            // 
            // m_ListBox_Panel
            // 
            resources.ApplyResources(this.m_ListBox_Panel, "m_ListBox_Panel");
            this.m_ListBox_Panel.Controls.Add(this.m_lstTagValue);
            this.m_ListBox_Panel.Name = "m_ListBox_Panel";
            // 
            // m_lstTagValue
            // 
            this.m_lstTagValue.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.m_lstTagValue.AllowColumnReorder = true;
            this.m_lstTagValue.AutoArrange = false;
            this.m_lstTagValue.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.TagFormat,
			this.Class,
			this.PNPID});
            this.m_lstTagValue.ContextMenuStrip = this.m_cmsShowTag;
            resources.ApplyResources(this.m_lstTagValue, "m_lstTagValue");
            this.m_lstTagValue.FullRowSelect = true;
            this.m_lstTagValue.HoverSelection = true;
            this.m_lstTagValue.MultiSelect = false;
            this.m_lstTagValue.Name = "m_lstTagValue";
            this.m_lstTagValue.ShowItemToolTips = true;
            this.m_lstTagValue.UseCompatibleStateImageBehavior = false;
            this.m_lstTagValue.View = System.Windows.Forms.View.Details;
            this.m_lstTagValue.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_lstTagValue_ColumnClick);
            this.m_lstTagValue.DoubleClick += new System.EventHandler(this.m_lstTagValue_DoubleClick);
            this.m_lstTagValue.MouseClick += new System.Windows.Forms.MouseEventHandler(this.MouseClickOnListBox);
            this.m_lstTagValue.Resize += new System.EventHandler(this.m_lstTagValue_Resize);
            // 
            // TagFormat
            // 
            this.TagFormat.Text = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGINGDLG_TAG;
            resources.ApplyResources(this.TagFormat, "TagFormat");
            // 
            // Class
            // 
            this.Class.Text = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGINGDLG_CLASS;
            resources.ApplyResources(this.Class, "Class");
            // 
            // PNPID
            // 
            this.PNPID.Text = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGINGDLG_PNPID;
            resources.ApplyResources(this.PNPID, "PNPID");
            // 
            // m_cmsShowTag
            // 
            this.m_cmsShowTag.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.populateDialogWithThisTagToolStripMenuItem});
            this.m_cmsShowTag.Name = "m_cmsShowTag";
            this.m_cmsShowTag.ShowItemToolTips = false;
            resources.ApplyResources(this.m_cmsShowTag, "m_cmsShowTag");
            // 
            // populateDialogWithThisTagToolStripMenuItem
            // 
            resources.ApplyResources(this.populateDialogWithThisTagToolStripMenuItem, "populateDialogWithThisTagToolStripMenuItem");
            this.populateDialogWithThisTagToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.populateDialogWithThisTagToolStripMenuItem.Name = "populateDialogWithThisTagToolStripMenuItem";
            this.populateDialogWithThisTagToolStripMenuItem.Click += new System.EventHandler(this.populateDialogWithThisTagToolStripMenuItem_Click);
            // 
            // m_CollapsibleButton
            // 
            resources.ApplyResources(this.m_CollapsibleButton, "m_CollapsibleButton");
            this.m_CollapsibleButton.Expanded = false;
            this.m_CollapsibleButton.MinimumHeight = 0;
            this.m_CollapsibleButton.Name = "m_CollapsibleButton";
            this.m_CollapsibleButton.Title = null;
            this.m_CollapsibleButton.ToolTipStrings = null;
            this.m_CollapsibleButton.ExpandStateChanged += new Autodesk.ProcessPower.PnPCommonUIMgdCs.CollapsibleButton.ExpandedEventHandler(this.OnCollapsibleButtonClicked);
            this.m_CollapsibleButton.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.m_CollapsibleButton_MouseDoubleClick);
            // 
            // m_Bottom_Panel
            // 
            resources.ApplyResources(this.m_Bottom_Panel, "m_Bottom_Panel");
            this.m_Bottom_Panel.Controls.Add(this.m_annotationGroupBox);
            this.m_Bottom_Panel.Controls.Add(this.m_btnOK);
            this.m_Bottom_Panel.Controls.Add(this.m_btnCancel);
            this.m_Bottom_Panel.Controls.Add(this.m_btnHelp);
            this.m_Bottom_Panel.Name = "m_Bottom_Panel";
            // 
            // m_annotationGroupBox
            // 
            resources.ApplyResources(this.m_annotationGroupBox, "m_annotationGroupBox");
            this.m_annotationGroupBox.Controls.Add(this.m_annotationComboBox);
            this.m_annotationGroupBox.Controls.Add(this.m_annotationTextLabel);
            this.m_annotationGroupBox.Controls.Add(this.m_annotationCheckBox);
            this.m_annotationGroupBox.Name = "m_annotationGroupBox";
            this.m_annotationGroupBox.TabStop = false;
            // 
            // m_annotationComboBox
            // 
            resources.ApplyResources(this.m_annotationComboBox, "m_annotationComboBox");
            this.m_annotationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_annotationComboBox.FormattingEnabled = true;
            this.m_annotationComboBox.Name = "m_annotationComboBox";
            this.m_annotationComboBox.SelectedIndexChanged += new System.EventHandler(this.annotationComboBox_SelectedIndexChanged);
            // 
            // m_annotationTextLabel
            // 
            resources.ApplyResources(this.m_annotationTextLabel, "m_annotationTextLabel");
            this.m_annotationTextLabel.Name = "m_annotationTextLabel";
            // 
            // m_annotationCheckBox
            // 
            resources.ApplyResources(this.m_annotationCheckBox, "m_annotationCheckBox");
            this.m_annotationCheckBox.Name = "m_annotationCheckBox";
            this.m_annotationCheckBox.Text = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGINGDLG_ANNOTATION_CHECKBOX;
            this.m_annotationCheckBox.UseVisualStyleBackColor = true;
            this.m_annotationCheckBox.CheckedChanged += new System.EventHandler(this.annotationCheckBox_CheckedChanged);
            // 
            // m_btnOK
            // 
            resources.ApplyResources(this.m_btnOK, "m_btnOK");
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.Text = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGINGDLG_BTNASSIGN;
            this.m_btnOK.UseVisualStyleBackColor = true;
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Text = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_BTNCANCEL;
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_btnHelp
            // 
            resources.ApplyResources(this.m_btnHelp, "m_btnHelp");
            this.m_btnHelp.Name = "m_btnHelp";
            this.m_btnHelp.Text = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_BTNHELP;
            this.m_btnHelp.UseVisualStyleBackColor = true;
            this.m_btnHelp.Click += new System.EventHandler(this.m_btnHelp_Click);
            // 
            // m_toolTip
            // 
            this.m_toolTip.AutomaticDelay = 100;
            // 
            // TaggingDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_Bottom_Panel);
            this.Controls.Add(this.m_LowerPanel);
            this.Controls.Add(this.panel_top);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TaggingDlg";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TaggingDlg_FormClosing);
            this.Load += new System.EventHandler(this.TaggingDlg_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TaggingDlg_KeyDown);
            this.m_TagPanel.ResumeLayout(false);
            this.panel_top.ResumeLayout(false);
            this.panel_top.PerformLayout();
            this.m_LowerPanel.ResumeLayout(false);
            this.m_ListBox_Panel.ResumeLayout(false);
            this.m_cmsShowTag.ResumeLayout(false);
            this.m_Bottom_Panel.ResumeLayout(false);
            this.m_annotationGroupBox.ResumeLayout(false);
            this.m_annotationGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Must run after a constructor and before the form is shown, because it sets m_PnPTagUtil,
        /// which GetTag, GetTagFormat and most helpers dereference. The order of steps matters:
        /// class name first, then display name, stored tag and format name, then the format string.
        /// parseFormatString splits that string into the per-field collections, prePopulateFields
        /// fills them, and only then does CreateTagControl build one control per field.
        /// </summary>
        public void InitTaggingDlg(string strProjectPartType, PnPTagGUIUtil PnPTagUtil)
        {

            m_PnPTagUtil = PnPTagUtil;
            m_strProjectPartType = strProjectPartType;
            if (PnPTagUtil.bProactive == false)
            {
                // In non-proactive mode the class is read from the data row when a row id was
                // given, otherwise from the entity. In proactive mode m_ClassName keeps the value
                // passed to the class-name constructor.
                this.m_ClassName = (this.m_rowID != NULLROWID) ? this.m_DLManager.GetObjectClassname(this.m_rowID) : this.m_DLManager.GetObjectClassname(this.m_entID);
            }
            this.DisplayName = this.GetBaseClassDisplayName();
            this.m_TagString = this.GetTag();
            this.m_TagFormatName = this.GetTagFormat();
            // The top tag box starts with the tag already stored on the object. Later field edits
            // replace it with the string composed from the fields.
            this.TagValue = this.m_TagString;
            this.m_TagFormatString = this.GetTagFormatString();
            // Without a format string there are no fields to build, so initialisation stops with
            // an exception. When the format name was empty, GetTagFormatString has already shown
            // an error message.
            if (String.IsNullOrEmpty(this.m_TagFormatString))
            {
                throw new System.Exception();
            }

            // Pick list names have to be loaded before CreateTagControl, which uses them to choose
            // between a text control and a combo control for each field.
            LoadPickListNames();

            parseFormatString(this.m_TagFormatString);
            prePopulateFields();

            bool bDefaultFirstFieldIsEmpty = false;
            int iTypePropertyIndex = -1;

            // Only when an asset is being created are empty fields seeded with the values last
            // entered for this class and format. bDefaultFirstFieldIsEmpty and iTypePropertyIndex
            // track a Type field so that it can receive focus later.
            if (isCreatingAsset())
            {
                System.Collections.Specialized.StringCollection sColl = new System.Collections.Specialized.StringCollection();
                m_PnPTagUtil.GetClassHierarchy(out sColl, m_DLManager, m_ClassName);

                // For classes whose hierarchy includes Instrumentation, the loop stops at the
                // first field whose full name ends in ".Type". It records that field's index, and
                // sets the flag only when the field's value is empty or "?".
                if (sColl.Contains("Instrumentation"))
                {
                    foreach (string sName in this.m_PropertyFullNameColl)
                    {
                        if (sName.EndsWith(".Type", StringComparison.Ordinal))
                        {
                            iTypePropertyIndex = this.m_PropertyFullNameColl.IndexOf(sName);
                            string sValue = this.m_PropertyNewValueColl[iTypePropertyIndex];

                            if (!String.IsNullOrEmpty(sValue) && String.Compare(sValue, "?", StringComparison.Ordinal) != 0)
                                break;
                            bDefaultFirstFieldIsEmpty = true;
                            break;
                        }
                    }
                }

                // Autogen fields and fields whose format characters contain N or n are left as
                // they are. For any other field, the edited value and the original value are each
                // replaced by the remembered value only when empty or "?". Example: if field 1
                // holds "?" and the value stored for index 1 is "X", both lists receive "X".
                for (int i = 0; i < this.m_PropertyFullNameColl.Count; i++)
                {
                    if (!(bool)this.m_IsAutogenArray[i])
                    {
                        if (!m_FormatCharsColl[i].Contains("N") && !m_FormatCharsColl[i].Contains("n"))
                        {
                            if (String.IsNullOrEmpty(this.m_PropertyNewValueColl[i]) ||
                                (String.Compare(this.m_PropertyNewValueColl[i], "?", StringComparison.Ordinal) == 0))
                                this.m_PropertyNewValueColl[i] = PnPTagGUIUtil.GetLastEnteredFieldValue(m_ClassName,
                                                                                            m_TagFormatString, i);
                            if (String.IsNullOrEmpty(this.m_PropertyValueColl[i]) ||
                                (String.Compare(this.m_PropertyValueColl[i], "?", StringComparison.Ordinal) == 0))
                                this.m_PropertyValueColl[i] = PnPTagGUIUtil.GetLastEnteredFieldValue(m_ClassName,
                                                                                                     m_TagFormatString, i);
                        }
                    }
                }
                // The Type field keeps its claim on focus only if seeding gave it a real value. If
                // it is still empty or "?", the flag is cleared and focus stays on the first
                // field.
                if (bDefaultFirstFieldIsEmpty && iTypePropertyIndex != -1)
                {
                    string sTypeValue = this.m_PropertyNewValueColl[iTypePropertyIndex];
                    if (String.IsNullOrEmpty(sTypeValue) || (String.Compare(sTypeValue, "?", StringComparison.Ordinal) == 0))
                        bDefaultFirstFieldIsEmpty = false;
                }

            }
            // For the Piping project part the annotation group is removed. The bottom panel, the
            // three buttons and the form's minimum height all move up by the group's height plus
            // MAX_TAG_NUMBER_WITHOUT_SCROLLBAR pixels. Example: a 60-pixel group box gives a
            // 70-pixel shift.
            if (this.m_strProjectPartType == PIPING_PRJ)//for P&ID, the min form height is default;
            {

                int idelta = MAX_TAG_NUMBER_WITHOUT_SCROLLBAR;
                int iAnnotationControlHeight = m_annotationGroupBox.Height + idelta;
                this.m_Bottom_Panel.Controls.Remove(this.m_annotationGroupBox);
                this.m_Bottom_Panel.Height -= iAnnotationControlHeight;
                this.m_btnOK.Location = new Point(this.m_btnOK.Location.X, this.m_btnOK.Location.Y - iAnnotationControlHeight);
                this.m_btnCancel.Location = new Point(this.m_btnCancel.Location.X, this.m_btnCancel.Location.Y - iAnnotationControlHeight);
                this.m_btnHelp.Location = new Point(this.m_btnHelp.Location.X, this.m_btnHelp.Location.Y - iAnnotationControlHeight);
                this.MinimumSize = new Size(this.MinimumSize.Width, this.Height - iAnnotationControlHeight);
                this.Height = this.MinimumSize.Height;
            }
            // Controls are built after this layout change, because CreateTagControl grows the form
            // from its current height and minimum size. It also records the two minimum heights
            // used when the list is expanded or collapsed.
            CreateTagControl();
            // The same-property map needs the final field list, so it is built after parsing and
            // control creation.
            this.InitSamePropsDictionary();
            if (m_PnPTagUtil.bIsLineNumberTag)
            {
                this.m_CollapsibleButton.Title = String.Format(Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGING_EXISTING, Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_LINE_NUMBER);
            }
            else
            {
                this.m_CollapsibleButton.Title = String.Format(Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGING_EXISTING, this.DisplayName);
            }

            // Focus goes to the first generated field control. Selecting by iTypePropertyIndex
            // below relies on the controls having been added to the panel in field order.
            for (int i = 0; i < this.m_UserControlPanel.Controls.Count; i++)
            {
                if (this.m_UserControlPanel.Controls[i] is TagUserControl)
                {
                    m_UserControlPanel.Controls[i].Select();
                    break;
                }
            }
            if (bDefaultFirstFieldIsEmpty && iTypePropertyIndex != -1)
            {
                m_UserControlPanel.Controls[iTypePropertyIndex].Select();
            }

            //Set up the annotation control
            if (m_strProjectPartType == PNID_PRJ)
            {
                // Annotation styles apply only to the PnId project part; the combo shows each
                // style's DisplayName and returns its Value. When the object has no styles, the
                // check box and group are disabled and the shared check status is cleared.
                m_annotationComboBox.ValueMember = "Value";
                m_annotationComboBox.DisplayMember = "DisplayName";
                m_PnPTagUtil.InitAnnotationStyles();
                if (!m_PnPTagUtil.IsObjectHasAnnotationStyles())
                {
                    enableAnnotation(false);
                    m_annotationCheckStatus = false;
                    this.m_annotationCheckBox.Enabled = false;
                    this.m_annotationGroupBox.Enabled = false;
                }
            }
            m_PnPTagUtil.ExtraInitializeForNozzle();
        }

        /// <summary>
        /// One control per tag field, kept in field order. UpdateSameProperties and
        /// populateTagFieldsFromList index it with the same positions as the property collections.
        /// </summary>
        System.Collections.ArrayList m_tagControlArray = new System.Collections.ArrayList();
        /// <summary>
        /// NULLROWID means the dialog was opened for an entity or a class name, not a data row.
        /// Several lookups branch on this to choose between row and entity access.
        /// </summary>
        int m_rowID = NULLROWID;
        Autodesk.AutoCAD.DatabaseServices.ObjectId m_entID = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
        /// <summary>
        /// The string collections and array lists below run in parallel: index i in each one
        /// describes tag field i as produced by parseFormatString. m_PropertyNewValueColl holds the
        /// value being edited, which is used to compose the tag and is written back on OK.
        /// </summary>
        System.Collections.Specialized.StringCollection m_PropertyNewValueColl = new StringCollection();
        System.Collections.Specialized.StringCollection m_PropertyFullNameColl = new StringCollection(); // name of the properties shown in UI
        System.Collections.Specialized.StringCollection m_PropertyNameColl = new StringCollection();
        System.Collections.Specialized.StringCollection m_PropertyValueColl = new StringCollection(); // Values of the properties corresponding to propertyNameColl
        System.Collections.Specialized.StringCollection m_AutogenKeyColl = new StringCollection();   // corresponding to propertyNameColl
        /// <summary>
        /// Format characters for each field. If they contain A or a the field is alphabetic; any
        /// other non-empty format is numeric (see IsNumberField and FormatString).
        /// </summary>
        System.Collections.Specialized.StringCollection m_FormatCharsColl = new StringCollection();
        /// <summary>
        /// "TargetObject" stands for the object's own class. Any other entry names the class or
        /// category the property is read from.
        /// </summary>
        System.Collections.Specialized.StringCollection m_ClassOrCategory = new StringCollection();
        /// <summary>
        /// Where each field's value comes from. "Project" and "Drawing" read project or drawing
        /// properties; anything else reads the object's data (see PopulateTagFields).
        /// </summary>
        System.Collections.Specialized.StringCollection m_MeSource = new StringCollection();
        System.Collections.ArrayList m_AutogenButtonPress = new System.Collections.ArrayList(); // For holding the number of times a particular autogen is clicked
        /// <summary>
        /// Per-field flags stored as boxed bools. The project-source array tells handleAutoGen
        /// whether to advance a project-wide counter or a per-drawing counter.
        /// </summary>
        System.Collections.ArrayList m_IsAutogenArray = new System.Collections.ArrayList();
        System.Collections.ArrayList m_IsAutogenSourceProjectArray = new System.Collections.ArrayList();
        /// <summary>
        /// Names of all pick list categories in the project, filled by LoadPickListNames and
        /// checked by IsPickListName.
        /// </summary>
        System.Collections.Generic.List<string> m_PickListName = new List<string>();

        /// <summary>
        /// Static, so the annotation check state and the per-class style choice last across dialog
        /// instances. On OK, m_annotationDictionary maps the class name to the selected style's
        /// text.
        /// </summary>
        static bool m_annotationCheckStatus = false;
        static Dictionary<String, String> m_annotationDictionary = new Dictionary<String, string>();
        String m_TagString = string.Empty;
        String m_TagFormatName = string.Empty;
        String m_TagFormatString = string.Empty; // optional
        string m_ClassName = String.Empty;  // optional
        System.Collections.Specialized.StringCollection m_AnnotationStyles = new StringCollection();

        // Controls used to show Size and Spec in Multiline route dialog.
        TagComboUserControl m_sizeControl = null;
        /// <summary>
        /// Created only by AddSizeAndSpecIntoTagPanel, which runs when a new line is being routed.
        /// Otherwise both stay null.
        /// </summary>
        TagComboUserControl m_specControl = null;
        /// <summary>
        /// When set, BrowseTag lists the nozzles in m_NozzlesOnAsset instead of querying tags of
        /// the class, and autoGenerateTag takes its nozzle path.
        /// </summary>
        bool m_bNozzleFlag = false;
        Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection m_NozzlesOnAsset = null;

        PnPTagGUIUtil m_PnPTagUtil = null;

        // key: the pos of a tag field, value: the positions of other tag fields that are same properties as this field
        private Dictionary<int, List<int>> m_samePropsDict = new Dictionary<int, List<int>>();

        /// <summary>
        /// Minimum form heights with the tag list expanded (iMinimumHeight1) and collapsed
        /// (iMinimumHeight2, which is the first less the list panel's height). Both are captured at
        /// the end of CreateTagControl.
        /// </summary>
        private int iMinimumHeight1;
        private int iMinimumHeight2;
        private Autodesk.ProcessPower.DataLinks.DataLinksManager m_DLManager;
        /// <summary>
        /// Attached to the list in every constructor. m_lstTagValue_ColumnClick changes its column
        /// and order, then re-sorts the list.
        /// </summary>
        private ListViewColumnSorter lvwColumnSorter = new ListViewColumnSorter();
        /// <summary>
        /// Separators between fields, filled by parseFormatString and combined with the field
        /// values whenever the tag string is composed.
        /// </summary>
        public System.Collections.Specialized.StringCollection m_DelimiterCollection = new StringCollection();
        /// <summary>
        /// Shows the full format name when the label is too narrow to display it; see
        /// panel_top_ClientSizeChanged.
        /// </summary>
        private System.Windows.Forms.ToolTip tpFormatName = new System.Windows.Forms.ToolTip();

        #region Member Variables
        string m_strProjectPartType;
        private const string PNID_PRJ = "PnId";
        private const string PIPING_PRJ = "Piping";
        public const string SIZE = "Size";
        public const string SPEC = "Spec";

        /// <summary>
        /// Indices of fields the user has changed, stored as strings; see updateModifiedFieldsList
        /// and isOnlyModifiedField.
        /// </summary>
        private List<string> m_ModifiedFields = new List<string>();

        private bool bValidation = true;
        #endregion

        private const int ControlCount = 4;

        #region Properties
        public Autodesk.ProcessPower.DataLinks.DataLinksManager DLManager
        {
            get { return m_DLManager; }
        }
        /// <summary>
        /// Besides capping how many fields make the form taller, this value is reused as a pixel
        /// margin in the layout code.
        /// </summary>
        private const int MAX_TAG_NUMBER_WITHOUT_SCROLLBAR = 10;
        private const int NULLROWID = -1;
        /// <summary>
        /// Vertical gap in pixels between generated field controls.
        /// </summary>
        const int SPACENEEDED = 4;

        static public bool AnnotationCheckStatus
        {
            get { return m_annotationCheckStatus; }
            set { m_annotationCheckStatus = value; }
        }

        static public Dictionary<string, string> annotationDictionary
        {
            get
            {
                return m_annotationDictionary;
            }
        }

        public Autodesk.AutoCAD.DatabaseServices.ObjectId entID
        {
            get
            {
                return m_entID;
            }
        }

        public bool Validation
        {
            get { return bValidation; }
            set { bValidation = value; }
        }

        public String DisplayName
        {
            get
            {
                return this.m_lblClassName.Text;
            }

            set
            {
                this.m_lblClassName.Text = value;
            }
        }

        /// <summary>
        /// Reads and writes the text box of the top tag control, so the value is whatever is
        /// displayed. That includes the text restored after a failed save and the empty string set
        /// by Cancel.
        /// </summary>
        public String TagValue
        {
            get
            {
                return this.m_UserCtrTagValue.TagValue.Text;
            }

            set
            {
                this.m_UserCtrTagValue.TagValue.Text = value;
            }
        }

        public System.Windows.Forms.CheckBox annotationCheckBox
        {
            get
            {
                return this.m_annotationCheckBox;
            }
        }

        public System.Collections.Specialized.StringCollection AnnotationStyles
        {
            get { return m_AnnotationStyles; }
            set { m_AnnotationStyles = value; }
        }

        /// <summary>
        /// Returns an empty string when no style is selected; otherwise it returns the selected
        /// item's ToString.
        /// </summary>
        public string AnnotationSelection
        {
            get
            {
                if (this.m_annotationComboBox.SelectedItem == null)
                {
                    return String.Empty;
                }
                else
                {
                    return this.m_annotationComboBox.SelectedItem.ToString();
                }
            }
        }

        public System.Windows.Forms.ComboBox annotationComboBox
        {
            get
            {
                return this.m_annotationComboBox;
            }
        }

        public bool bNozzleFlag
        {
            get
            {
                return m_bNozzleFlag;
            }
            set
            {
                m_bNozzleFlag = value;
            }
        }

        public System.Windows.Forms.Label lblClassName
        {
            get { return m_lblClassName; }
        }

        public System.Windows.Forms.Label lblClassText
        {
            get { return m_lblClassText; }
        }

        public System.Windows.Forms.Label lblTagFormatText
        {
            get { return m_lblTagFormatText; }
        }

        public System.Windows.Forms.Label TagFormatName_Label
        {
            get { return m_TagFormatName_Label; }
        }

        public System.Windows.Forms.Label lblNozzleParentEquipment
        {
            get { return m_lblNozzleParentEquipment; }
        }

        public System.Windows.Forms.Label lblNozzleParentTag
        {
            get { return m_lblNozzleParentTag; }
        }

        public CollapsibleButton CollapsibleButton
        {
            get { return m_CollapsibleButton; }
        }

        public Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection NozzlesOnAsset
        {
            get
            {
                return m_NozzlesOnAsset;
            }
            set
            {
                m_NozzlesOnAsset = value;
            }
        }

        public System.Windows.Forms.ListView lstTagValue
        {
            get { return m_lstTagValue; }
        }

        public System.Collections.Specialized.StringCollection PropertyNameColl
        {
            get { return m_PropertyNameColl; }
        }

        public System.Collections.Specialized.StringCollection PropertyNewValueColl
        {
            get { return m_PropertyNewValueColl; }
        }

        public System.Collections.Specialized.StringCollection DelimiterCollection
        {
            get { return m_DelimiterCollection; }
        }

        public string ClassName
        {
            get { return m_ClassName; }
        }

        public PnPTagGUIUtil TagUtil
        {
            get { return m_PnPTagUtil; }
        }

        public Int32 rowId
        {
            get { return m_rowID; }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// There are three constructors, one each for an entity, a class name alone and a data row.
        /// Each one only builds the controls, stores its key and attaches the column sorter;
        /// InitTaggingDlg must follow.
        /// </summary>
        public TaggingDlg(Autodesk.ProcessPower.DataLinks.DataLinksManager dlManager, Autodesk.AutoCAD.DatabaseServices.ObjectId entID)
        {
            InitializeComponent();
            m_DLManager = dlManager;
            m_entID = entID;
            m_lstTagValue.ListViewItemSorter = lvwColumnSorter;
        }


        public TaggingDlg(Autodesk.ProcessPower.DataLinks.DataLinksManager dlManager, string className)
        {
            InitializeComponent();
            m_DLManager = dlManager;
            m_ClassName = className;

            m_lstTagValue.ListViewItemSorter = lvwColumnSorter;
        }

        public TaggingDlg(Autodesk.ProcessPower.DataLinks.DataLinksManager dlManager, Int32 rowId)
        {
            InitializeComponent();
            m_DLManager = dlManager;
            m_rowID = rowId;

            m_lstTagValue.ListViewItemSorter = lvwColumnSorter;
        }

        /// <summary>
        /// Runs when the form is first shown. It links the top control back to this form, makes the
        /// composed tag read-only and labels the tag format with its localized name.
        /// </summary>
        private void TaggingDlg_Load(object sender, EventArgs e)
        {
            m_UserCtrTagValue.MainFrame = this;
            m_UserCtrTagValue.TagName = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGING_TAG;
            m_UserCtrTagValue.TagValue.ReadOnly = true;
            m_UserCtrTagValue.updateButtonStatus();
            
            String strCurTagValue = GetTag();

            // If no autogen field differs from its stored value and the stored tag ends in "?"
            // while an existing object is being tagged, the stored tag is shown again and the
            // mirror is refreshed.
            bool bFoundAutogenTagModified = false;
            for (int i = 0; i < this.m_IsAutogenArray.Count; i++)
            {
                if ((bool)m_IsAutogenArray[i])
                {
                    if (String.Compare(this.m_PropertyValueColl[i], this.m_PropertyNewValueColl[i], StringComparison.Ordinal) != 0)
                    {
                        bFoundAutogenTagModified = true;
                        break;
                    }
                }
            }
            if (!bFoundAutogenTagModified && strCurTagValue.EndsWith("?", StringComparison.Ordinal) && !isCreatingAsset())
            {
                m_UserCtrTagValue.TagValue.Text = strCurTagValue;
                m_UserCtrTagValue.RefreshMirror();
            } 
            PlantApplication.ProjectPart(m_strProjectPartType);
	    // The PnId part looks up the format name in its format-name string table; other parts use
	    // the tag format table. When there is no localized entry, the raw format name is shown.
	    Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType tableType = String.Compare(m_strProjectPartType, PNID_PRJ, StringComparison.Ordinal) == 0 ?
                                                      Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.PIDFORMATNAME :
                                                      Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.TAGFORMAT;
            string display_name = string.Empty;
            PlantApplication.CurrentProject.GetStringTableReader().FindLocalizedString(tableType, this.m_TagFormatName, ref display_name);
            m_TagFormatName_Label.Text = String.IsNullOrEmpty(display_name) ? m_TagFormatName : display_name;

            // A placeholder row is added and the list is then collapsed. Expanding it later runs
            // BrowseTag, which clears the list first.
            m_lstTagValue.Items.Add(Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGING_CLICK_BROWSE);
            tpFormatName.SetToolTip(m_TagFormatName_Label, m_TagFormatName_Label.Text);
            ChangeCollapsibleButtonStatus(false);
        }

        public string GetTag()
        {
            // With no data links manager there is nothing to read, so the tag is empty.
            if (m_DLManager == null)
            {
                return string.Empty;
            }
            return m_PnPTagUtil.GetTagValue(m_DLManager, m_entID);
        }

        public String GetTagFormat()
        {
            if (m_DLManager == null)
            {
                return String.Empty;
            }

            // Uses the data row when the dialog was opened for one; otherwise it uses the entity.
            if (m_rowID == NULLROWID)
                return m_PnPTagUtil.GetTagFormat(m_DLManager, m_entID);
            else
            {
                return m_PnPTagUtil.GetTagFormat(m_DLManager, m_rowID);
            }

        }

        public String GetClassDisplayName()
        {
            if (this.m_DLManager == null)
            {
                return String.Empty;
            }

            return m_PnPTagUtil.GetClassDisplayName(this.m_DLManager, this.m_entID);
        }

        public String GetBaseClassDisplayName()
        {
            // Without a data links manager this returns empty. Otherwise the project part is
            // passed along with the entity to the helper.
            if (this.m_DLManager == null)
            {
                return String.Empty;
            }

            return m_PnPTagUtil.GetBaseClassDisplayName(this.m_DLManager, this.m_entID, this.m_strProjectPartType);
        }

        //Parses the format string and returns properties and formatchars. 
        private void parseFormatString(string strFormat)
        {
            // All per-field collections are passed by ref in one call, so they come back
            // describing the same fields at the same indices.
            m_PnPTagUtil.ParseFormatString(strFormat, this.m_entID, this.m_DLManager, ref this.m_PropertyNameColl, ref this.m_PropertyFullNameColl, 
                                                    ref this.m_FormatCharsColl, ref this.m_PropertyValueColl, ref this.m_DelimiterCollection, ref this.m_IsAutogenArray, ref this.m_AutogenKeyColl, 
                                                    ref this.m_IsAutogenSourceProjectArray, ref this.m_ClassOrCategory, ref this.m_MeSource, ref this.m_PropertyNewValueColl, ref this.m_AutogenButtonPress);
        }

        // Populate the property values and newvalues from the entity.
        void prePopulateFields()
        {
            // Values are first read from the object's properties into both the original and the
            // edited lists. tokenizeTagString then splits the stored tag over them; if it throws,
            // the property values read here are kept.
            PopulateTagFields(m_entID, this.m_PropertyNameColl, this.m_MeSource, this.m_ClassOrCategory, ref this.m_PropertyValueColl, ref this.m_PropertyNewValueColl);

            try
            {
                tokenizeTagString();
            }
            catch
            {

            }
        }

        void prePopulateFieldsForAutoGen()
        {
            // Same as prePopulateFields, except that autogen fields keep their current values, so
            // numbers already generated are not overwritten.
            PopulateTagFieldsForAutoGen(m_entID, this.m_PropertyNameColl, this.m_MeSource, this.m_ClassOrCategory, ref this.m_PropertyValueColl, ref this.m_PropertyNewValueColl);

            try
            {
                tokenizeTagString();
            }
            catch
            {

            }
        }

        void tokenizeTagString()
        {
            // Re-reads the tag, format name and format string from the object rather than using
            // the cached members. The helper then splits the tag using m_DelimiterCollection into
            // both value lists.
            String strTagValue = this.GetTag();
            String strTagFormat = this.GetTagFormat();
            String strFormatString = this.GetTagFormatString();

            m_PnPTagUtil.TokenizeTagValue(strTagValue, strTagFormat, strFormatString, m_DelimiterCollection, m_PropertyNameColl,
                                                        m_MeSource, ref m_PropertyValueColl, ref m_PropertyNewValueColl, true);
        }

        
        /// <summary>
        /// Rebuilds the field controls from scratch and grows the form to fit them. Each of the
        /// first ten fields adds one row height to the form and its minimum size and pushes the
        /// lower panel down by that amount. From the tenth field on, the panel is reduced by the
        /// same amount, offsetting the height each control creation adds, so the panel stops
        /// growing.
        /// </summary>
        void CreateTagControl()
        {
            this.m_UserControlPanel.Controls.Clear();

            if (m_tagControlArray.Count > 0)
                m_tagControlArray.Clear();

            //size
            this.m_UserControlPanel.Height = this.m_UserCtrTagValue.Height;
            this.m_UserControlPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            int nTagCtrlHeight = 0;//one label control's height;

            for (int i = 0; i < this.m_PropertyNameColl.Count; i++)
            {
                if (i == 0)
                {
                    // The row height is measured once, from the panel sized to one tag control
                    // plus the 4-pixel gap. The form's current height becomes the starting
                    // minimum.
                    nTagCtrlHeight = m_UserControlPanel.ClientRectangle.Height + SPACENEEDED;

                    this.MinimumSize = new Size(this.MinimumSize.Width, this.Height);
                }
                bool bIsPickListControl = false;
                // A field gets a combo box only when its column names a pick list that exists
                // among the project's pick list categories; every other field gets a text control.
                string strListName = GetPickListName(this.m_PropertyNameColl[i], this.m_ClassOrCategory[i]);
                if (!string.IsNullOrEmpty(strListName) && IsPickListName(strListName))
                {
                    bIsPickListControl = true;
                }
                if (bIsPickListControl)
                {
                    CreateComboUserControl(i);
                }
                else
                {
                    CreateTextUserControl(i);
                }
                //prepare the dialog display area
                if (i < MAX_TAG_NUMBER_WITHOUT_SCROLLBAR)
                {
                    // Example with a 28-pixel row and 12 fields: the form grows by 10 × 28 = 280
                    // pixels. Fields 9, 10 and 11 each take 28 pixels back off the panel height,
                    // field 9 through the margin branch.
                    this.Height += nTagCtrlHeight;
                    this.m_LowerPanel.Location = new Point(this.m_LowerPanel.Location.X, this.m_LowerPanel.Location.Y + nTagCtrlHeight);
                    this.m_LowerPanel.Height -= nTagCtrlHeight;
                    this.MinimumSize = new Size(this.MinimumSize.Width, this.MinimumSize.Height + nTagCtrlHeight);
                    if (i == MAX_TAG_NUMBER_WITHOUT_SCROLLBAR - 1)//reserve margin at last
                    {
                        this.m_UserControlPanel.Height -= nTagCtrlHeight;
                    }
                }
                else
                    this.m_UserControlPanel.Height -= nTagCtrlHeight;
            }

            // A new line being routed also gets Size and Spec rows. They are added before the
            // minimum heights are recorded, so those heights include them.
            if (this.IsForRoutingNewLine())
            {
                AddSizeAndSpecIntoTagPanel();
            }
            // The collapsed minimum removes the list panel's height. ChangeCollapsibleButtonStatus
            // switches between these two values.
            iMinimumHeight1 = this.MinimumSize.Height;
            iMinimumHeight2 = this.MinimumSize.Height - this.m_ListBox_Panel.Height;
        }

        /// <summary>
        /// Builds a symmetric map between fields that refer to the same underlying property, so
        /// that editing one field updates the others. Every field gets an entry, then each pair (i,
        /// j) with i &lt; j is compared once. Example: if fields 0 and 3 match, entry 0 holds [3]
        /// and entry 3 holds [0].
        /// </summary>
        private void InitSamePropsDictionary()
        {
            
            m_samePropsDict.Clear();
            int iTagFieldsCount = m_PropertyNameColl.Count;
            for (int i = 0; i < iTagFieldsCount; i++)
            {
                m_samePropsDict.Add(i, new List<int>());
            }
            var formatTool = new FormatToolsUtil();
            for (int i = 0; i < iTagFieldsCount - 1; i++)
            {
                for (int j = i + 1; j < iTagFieldsCount; j++)
                {
                    // Fields with an empty property name, which GetTagName labels as expressions,
                    // are never linked to another field.
                    if (!String.IsNullOrEmpty(m_PropertyNameColl[i]) && !String.IsNullOrEmpty(m_PropertyNameColl[j]))
                    {
                        // In the first param, do not use m_PropertyNameColl, because it's the display name, not the real one
                        string prop_name1 = String.Format("#({0})", m_PropertyFullNameColl[i]);
                        string prop_name2 = String.Format("#({0})", m_PropertyFullNameColl[j]);
                        if (formatTool.RepresentsSameProperty(prop_name1, prop_name2, DLManager))
                        {
                            m_samePropsDict[i].Add(j);
                            m_samePropsDict[j].Add(i);
                        }
                    }
                }
            }
        }

        // Get PickList Name which a property is associated with.
        String GetPickListName(String strPropName, String strClassName)
        {
            try
            {
                // Returns empty when the manager, the class or the property name is missing, when
                // the database or table is not found, or when anything throws.
                if (m_DLManager == null || String.IsNullOrEmpty(strClassName) ||
                    String.IsNullOrEmpty(strPropName))
                {
                    return String.Empty;
                }

                // "TargetObject" is resolved to the object's real class the same way
                // InitTaggingDlg does, or to m_ClassName in proactive mode.
                if (String.Compare(strClassName, "TargetObject", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (m_PnPTagUtil.bProactive == false)
                    {
                        strClassName = this.m_rowID != NULLROWID ?
                        this.m_DLManager.GetObjectClassname(this.m_rowID) :
                        this.m_DLManager.GetObjectClassname(this.m_entID);
                    }
                    else
                    {
                        strClassName = m_ClassName;
                    }
                }

                PnPDatabase database = this.m_DLManager.GetPnPDatabase();
                if (database == null)
                {
                    return String.Empty;
                }

                PnPTable table = database.Tables[strClassName];
                if (table == null) return String.Empty;

                // The pick list name is stored as the column's pickListName attribute.
                return table.GetColumnAttribute(strPropName, "pickListName");


            }

            catch
            {

            }
            return String.Empty;


        }

        // PnID Use Category Name in Dictionary file, but Table Name in Database.
        string GetTagName(int i)
        {
            // Builds the label shown beside field i, which always ends with a colon.
            string TagName = null;
            try
            {
                Autodesk.ProcessPower.ProjectManager.Project curPrj = PlantApplication.ProjectPart(m_strProjectPartType);
                Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType stringTableType =
                    (string.Compare(m_strProjectPartType, PNID_PRJ, StringComparison.Ordinal) == 0) ?
                     Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.PID :
                     Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.PARAM_NAME;

                // A field without a property name is labelled with the expression text, formatted
                // from its format characters.
                if (String.IsNullOrEmpty(this.m_PropertyNameColl[i]))
                {
                    TagName = String.Format(Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGING_EXPRESSION, this.m_FormatCharsColl[i]);
                    return TagName;
                }

                // For properties of the object's own class, the localized name from the string
                // table is used first, then the column's display name attribute, then the raw
                // property name.
                if (this.m_ClassOrCategory[i] == "TargetObject")
                {
                    PnPTable table = m_DLManager.GetPnPDatabase().Tables[this.m_ClassName];
                    string temp = string.Empty;
                    if (curPrj != null && table != null && curPrj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(stringTableType, table.Name, this.m_PropertyNameColl[i], ref temp))
                    {
                        TagName = temp;
                    }
                    else
                        TagName = table.GetColumnAttribute(this.m_PropertyNameColl[i], PnPDatabase.DisplayNameAttribute);
                    if (String.IsNullOrEmpty(TagName))
                    {
                        TagName = this.m_PropertyNameColl[i];
                    }
                }
                else
                {
                    // Project and drawing fields use the full name as parsed. Other classes get
                    // "Category.Property", each part localized with the same fallbacks. Example:
                    // category table "C" with no localized or display names and property "P" gives
                    // "C.P:".
                    if (m_MeSource[i] == "Project" || m_MeSource[i] == "Drawing")
                    {
                        TagName = m_PropertyFullNameColl[i];
                    }
                    else
                    {
                        PnPTable table = m_DLManager.GetPnPDatabase().Tables[this.m_ClassOrCategory[i]];
                        if (curPrj != null && table != null)
                        {
                            string strCategoryDispName = string.Empty;

                            string temp = string.Empty;
                            curPrj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(stringTableType, table.Name, this.m_PropertyNameColl[i], ref temp);
                            curPrj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(stringTableType, table.Name, ref strCategoryDispName);
                                                    
                            
                            if (string.IsNullOrEmpty(temp))
                            {
                                temp = table.GetColumnAttribute(this.m_PropertyNameColl[i], PnPDatabase.DisplayNameAttribute);
                            }
                            if (String.IsNullOrEmpty(temp))
                            {
                                temp = this.m_PropertyNameColl[i];
                            }
                            if (String.IsNullOrEmpty(strCategoryDispName))
                            {
                                strCategoryDispName = table.GetTableAttributeValue(PnPDatabase.DisplayNameAttribute);
                            }
                            if (String.IsNullOrEmpty(strCategoryDispName))
                            {
                                strCategoryDispName = this.m_ClassOrCategory[i];
                            }
                            TagName = strCategoryDispName + "." + temp;
                        }
                    }
                    if (String.IsNullOrEmpty(TagName))
                    {
                        TagName = this.m_PropertyFullNameColl[i];
                    }
                }
            }
            catch (System.Exception)
            {
                // Any exception during the lookups falls back to the full property name.
                TagName = this.m_PropertyFullNameColl[i];
            }

            return TagName + ":";
        }

      
        /// <summary>
        /// Creates a text field control bound to index i of m_PropertyNewValueColl and fills it
        /// with the value read from the object.
        /// </summary>
        void CreateTextUserControl(int i)
        {
            TagUserControl userControl = new TagUserControl(this, m_PropertyNewValueColl, i);
            userControl.TagName = GetTagName(i);
            userControl.InitializeTextBoxComponent();
            userControl.IsReadOnly = IsPropertyReadOnly(i);
            userControl.TagValue.Text = String.IsNullOrEmpty(this.m_PropertyValueColl[i]) ? String.Empty : this.m_PropertyValueColl[i];

            // Click operations are assigned in rising priority, so a later one overrides an
            // earlier one: next number for numeric fields, then autogen, then acquisition.
            if (IsNumberField(i) || IsNumberPropertyField(i))
            {
                userControl.ClickOperation = TagUserControl.ClickType.GenerateNextNumber;
            }

            if ((bool)m_IsAutogenArray[i])
            {
                userControl.ClickOperation = TagUserControl.ClickType.AutoGenertate;
            }

            if (isAcquisitionProperty(i))
            {
                userControl.ClickOperation = TagUserControl.ClickType.AcquisitionProperty;
                userControl.CurrentAquistionStatus = getAcquisitionStatus(i);
                userControl.SourceClassProperty = getAcquisitionSource(i);
                userControl.AcquisitionDefinition = GetAcqisitionDefinition(i);

                // In proactive mode, acquisition fields are read-only.
                if (m_PnPTagUtil.bProactive == true)
                {
                    userControl.IsReadOnly = true;
                }
            }

            // An autogen field with no value or "?" gets a generated number immediately, so the
            // user sees a proposed value.
            if ((bool)m_IsAutogenArray[i])
            {
                userControl.AutogenKey = m_AutogenKeyColl[i];
                userControl.IsAutogenProject = (bool)m_IsAutogenSourceProjectArray[i];
                if (String.IsNullOrEmpty(this.m_PropertyValueColl[i]) || this.m_PropertyValueColl[i] == "?")
                {
                    userControl.CreateAutogenNum();
                }
            }

            userControl.updateButtonStatus();

            userControl.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            // Controls are placed by index at y = height × i + 4 × (i + 1). Example: height 24 and
            // i = 2 give 48 + 12 = 60. The panel then grows by the control's height plus the gap.
            userControl.Location = new System.Drawing.Point(0, this.m_UserCtrTagValue.Height * i + SPACENEEDED *(i + 1));
            userControl.Width = this.m_UserCtrTagValue.Width;
            this.m_UserControlPanel.Controls.Add(userControl);
            this.m_tagControlArray.Add(userControl);
            this.m_UserControlPanel.Height += userControl.Height + SPACENEEDED;
        }

        // Create Pick List Combo Control.
        void CreateComboUserControl(int i)
        {
            try
            {
                // Pick list counterpart of CreateTextUserControl. Read-only properties also lock
                // the drop-down. The list is filled before InitializeComboBoxComponent runs and
                // the value is set after it. If anything throws, no control is added for this
                // field.
                TagComboUserControl comboUserControl = new TagComboUserControl(this, m_PropertyNewValueColl, i);
                comboUserControl.TagName = GetTagName(i);

                bool readOnly = IsPropertyReadOnly(i);
                comboUserControl.IsReadOnly = readOnly;
                comboUserControl.IsDropDownReadOnly = readOnly;
                // fill the values in the combobox from the pick lists
                String strListName = GetPickListName(this.m_PropertyNameColl[i], this.m_ClassOrCategory[i]);
                PopulatePickListValue(strListName, comboUserControl);

                comboUserControl.InitializeComboBoxComponent();

                comboUserControl.SetCbValue(this.m_PropertyValueColl[i]);
                if (isAcquisitionProperty(i))
                {
                    comboUserControl.ClickOperation = TagComboUserControl.ClickType.AcquisitionProperty;
                    comboUserControl.CurrentAquistionStatus = getAcquisitionStatus(i);
                    comboUserControl.SourceClassProperty = getAcquisitionSource(i);
                    comboUserControl.AcquisitionDefinition = GetAcqisitionDefinition(i);
                }


                comboUserControl.updateButtonStatus();

                comboUserControl.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                            | AnchorStyles.Right)));
                comboUserControl.Location = new System.Drawing.Point(0, this.m_UserCtrTagValue.Height * i + SPACENEEDED *(i + 1));
                comboUserControl.Width = this.m_UserCtrTagValue.Width;
                this.m_UserControlPanel.Controls.Add(comboUserControl);
                this.m_tagControlArray.Add(comboUserControl);
                this.m_UserControlPanel.Height += comboUserControl.Height + SPACENEEDED;
            }
            catch (System.Exception)
            {
            }
        }

        private void AddSizeAndSpecIntoTagPanel()
        {
            // Appends a 2-pixel separator below the tag fields, followed by read-only Size and
            // Spec combos filled from the current UI settings. For each row it grows the form,
            // moves the lower panel down and raises the minimum size.
            int iTagCount = this.m_PropertyNameColl.Count;
            int nTagCtrlHeight = this.m_UserCtrTagValue.Height;
            StringCollection sizeListSource = new StringCollection();
            StringCollection specListSource = new StringCollection();
            String sCurSize = string.Empty;
            String sCurSpec = string.Empty;
            m_PnPTagUtil.GetCurrentUISettings(ref sizeListSource, ref specListSource, ref sCurSize, ref sCurSpec);

            //add a gray split control
            Label lblSplit = new Label();
            lblSplit.Enabled = false;
            lblSplit.BorderStyle = BorderStyle.Fixed3D;
            lblSplit.Size = new Size(this.m_UserCtrTagValue.Width, 2);
            lblSplit.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            // The separator sits where the next field would go. Example: with 3 fields of height
            // 24 it is at 72 + 16 = 88.
            lblSplit.Location = new System.Drawing.Point(0, nTagCtrlHeight * iTagCount + SPACENEEDED * (iTagCount + 1));
            this.m_UserControlPanel.Controls.Add(lblSplit);

            this.m_UserControlPanel.Height += lblSplit.Height + 10;
            m_UserControlPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            const int idelta = MAX_TAG_NUMBER_WITHOUT_SCROLLBAR;
            this.Height += 12;
            this.m_LowerPanel.Location = new Point(this.m_LowerPanel.Location.X, this.m_LowerPanel.Location.Y + 2 + idelta);
            this.m_LowerPanel.Height -= 12;
            this.MinimumSize = new Size(this.MinimumSize.Width, this.MinimumSize.Height + 2 + idelta);

            Autodesk.ProcessPower.PnPCommonUIMgdCs.TagComboUserControl tmpSize = new TagComboUserControl(this, null, -1);
            System.Windows.Forms.ComboBox comboSize = tmpSize.TypeControl;
            comboSize.DropDownStyle = ComboBoxStyle.DropDownList;
            
            foreach (string strValue in sizeListSource)
            {
                // Empty entries are skipped; each remaining value is both the displayed text and
                // the stored value.
                if (string.IsNullOrEmpty(strValue)) continue;
                comboSize.Items.Add(strValue);
                tmpSize.addComboBoxListItem(strValue, strValue);
            }

            tmpSize.Tag = SIZE;
            tmpSize.TagName = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_SELECTSEGMENTDLG_SIZE + ":";
            tmpSize.IsReadOnly = true;
            tmpSize.InitializeComboBoxComponent();
            tmpSize.SetCbValue(sCurSize);
            tmpSize.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            // The Size row follows the separator. With 3 fields of height 24 it is at 72 + 2 + 20
            // = 94; Spec sits one row and one gap lower, at 96 + 2 + 24 = 122.
            tmpSize.Location = new System.Drawing.Point(0, nTagCtrlHeight * iTagCount + lblSplit.Height + SPACENEEDED *(iTagCount + 2));
            tmpSize.Width = this.m_UserCtrTagValue.Width;
            this.m_UserControlPanel.Controls.Add(tmpSize);
            this.m_UserControlPanel.Height += tmpSize.Height + idelta;
            this.m_UserControlPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Height += nTagCtrlHeight + idelta;
            this.m_LowerPanel.Location = new Point(this.m_LowerPanel.Location.X, this.m_LowerPanel.Location.Y + nTagCtrlHeight + idelta);
            this.m_LowerPanel.Height -= nTagCtrlHeight + idelta;
            this.MinimumSize = new Size(this.MinimumSize.Width, this.MinimumSize.Height + nTagCtrlHeight + idelta);

            // Kept so that OK can save the chosen size and spec, and so that UpdateSizeListBySpec
            // can reload the sizes.
            m_sizeControl = tmpSize;

            Autodesk.ProcessPower.PnPCommonUIMgdCs.TagComboUserControl tmpSpec = new TagComboUserControl(this, null, -1);
            System.Windows.Forms.ComboBox comboSpec = tmpSpec.TypeControl;
            comboSpec.DropDownStyle = ComboBoxStyle.DropDownList;
            
            foreach (string strValue in specListSource)
            {
                if (string.IsNullOrEmpty(strValue)) continue;
                comboSpec.Items.Add(strValue);
                tmpSpec.addComboBoxListItem(strValue, strValue);
            }
            tmpSpec.Tag = SPEC;
            tmpSpec.TagName = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_SELECTSEGMENTDLG_SPEC + ":";
            tmpSpec.IsReadOnly = true;
            tmpSpec.InitializeComboBoxComponent();
            tmpSpec.SetCbValue(sCurSpec);
            tmpSpec.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            tmpSpec.Location = new System.Drawing.Point(0, nTagCtrlHeight * (iTagCount + 1) + lblSplit.Height + SPACENEEDED *(iTagCount + 3));
            tmpSpec.Width = this.m_UserCtrTagValue.Width;
            this.m_UserControlPanel.Controls.Add(tmpSpec);
            this.m_UserControlPanel.Height += tmpSpec.Height;
            this.m_UserControlPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Height += nTagCtrlHeight;
            this.m_LowerPanel.Location = new Point(this.m_LowerPanel.Location.X, this.m_LowerPanel.Location.Y + nTagCtrlHeight);
            this.m_LowerPanel.Height -= nTagCtrlHeight;
            this.MinimumSize = new Size(this.MinimumSize.Width, this.MinimumSize.Height + nTagCtrlHeight);

            m_specControl = tmpSpec;
        }

        public void UpdateSizeListBySpec(string spec)
        {
            // Reloads the Size combo with the sizes the helper returns for the given spec. The UI
            // is left alone when the size control was never created.
            StringCollection sizeList;
            m_PnPTagUtil.LoadSizeListBySpec(spec, out sizeList);
            if (m_sizeControl != null)
            {
                m_sizeControl.ReloadComboItems(sizeList);
            }
        }

        public bool IsForRoutingNewLine()
        {
            // Only proactive tagging of a line number counts as routing a new line; this decides
            // whether the Size and Spec rows exist.
            if (m_PnPTagUtil.bProactive && m_PnPTagUtil.bIsLineNumberTag)
                return true;
            return false;
        }

        private bool isAcquisitionProperty(int iIndex)
        {
            // Resolves "TargetObject" to the dialog's class before asking whether the property is
            // acquired in this project part.
            string propClassName = getPropertyClassName(iIndex);
            string propName = this.m_PropertyNameColl[iIndex];

            return m_PnPTagUtil.isPropertyAcquisition(propName, propClassName, m_strProjectPartType);
        }

        private Autodesk.ProcessPower.ProjectManager.AcquisitionStatus? getAcquisitionStatus(int iIndex)
        {
            string propName = this.m_PropertyNameColl[iIndex];
            // Status is read for the row that owns the property, which may be a related row rather
            // than the object itself.
            string ClassName = getPropertyClassName(iIndex);
            int rowId = getPropertyOwnerRowId(ClassName);
            return m_PnPTagUtil.getPropertyAcquisitionStatus(rowId, propName, m_DLManager, m_strProjectPartType);
        }

        private string getAcquisitionSource(int iIndex)
        {
            string source = "";

            // Returns the text of the acquisition definition's source property, or empty when the
            // field has no definition or no source.
            PnPAcquisitionDefinition AcquisitionDefinition = GetAcqisitionDefinition(iIndex);

            if (AcquisitionDefinition != null)
            {
                PnPProperty sourceProperty = AcquisitionDefinition.SourceProperty;
                if (sourceProperty != default(PnPProperty))
                {
                    source = sourceProperty.ToString();
                }
            }

            return source;
        }

        private bool IsNumberField(int i)
        {
            // A field is numeric when it has format characters and none of them is A or a.
            // Examples: "NNN" is numeric, while "AAN" and an empty format are not.
            bool isNumber = true;

            if (String.IsNullOrEmpty(this.m_FormatCharsColl[i]))
            {
                isNumber = false;
            }
            else
            {
                if (this.m_FormatCharsColl[i].Contains("A") || this.m_FormatCharsColl[i].Contains("a"))
                {
                    isNumber = false;
                }
            }
            return isNumber;
        }

        private bool IsNumberPropertyField(int i)
        {
            try
            {
                // Looks up the column in the field's table, using the object's own class for
                // "TargetObject". Number-with-unit, integer and double columns count as numeric; a
                // missing table or column, or any exception, gives false.
                bool isNumber = false;
                PnPDatabase oDatabase = this.m_DLManager.GetPnPDatabase();
                String strTableName = string.Empty;
                if (this.m_ClassOrCategory[i] == "TargetObject")
                {
                    strTableName = this.m_ClassName;
                }
                else
                {
                    strTableName = this.m_ClassOrCategory[i];
                }

                if (!oDatabase.Tables.Contains(strTableName))
                {
                    return isNumber;
                }

                PnPTable oTable = oDatabase.Tables[strTableName];
                String strColumnType = string.Empty;

                if (oTable.AllColumns.Contains(this.m_PropertyNameColl[i]) == false)
                {
                    return isNumber;
                }


                strColumnType = oTable.GetColumnAttribute(this.m_PropertyNameColl[i], "type");
                if (strColumnType == "PnPNumberUnitType" ||
                    strColumnType == "PnPIntType" ||
                    strColumnType == "PnPDoubleType")
                {
                    isNumber = true;
                }

                return isNumber;
            }
            catch (System.Exception)
            {

            }

            return false;
        }

        Boolean isValid()
        {
            return true;
        }

        void m_btnOK_Click(object sender, EventArgs e)
        {
            if (!isValid())
            {
                WarningMsgDlg msgbox = new WarningMsgDlg(this,
                    Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGING_ENTER_VALID_CHARACTERS,
                    null, (Font)null);
                msgbox.ShowModalDialog(true);
                return;
            }

            // Nothing is assigned without a current project, and the dialog stays open.
            if (PlantApplication.CurrentProject == null)
                return;

            // Assignment runs under a project lock. If the lock cannot be obtained, DialogResult
            // None keeps the dialog open.
            using (Autodesk.ProcessPower.Common.FileLock myFileLock = PnPCommonUtilClass.TryGetProjectLockWithRetry(this.Handle, PlantApplication.CurrentProject))
            {
                if (myFileLock == null)
                {
                    this.DialogResult = System.Windows.Forms.DialogResult.None;
                    return;
                }

                String bakTagValue = string.Empty;
                String strTagValue = string.Empty;

                // The tag is composed from the fields first, because the uniqueness checks and the
                // save read TagValue. On failure the previous text is put back and the dialog
                // stays open.
                getTagStringFromFields(out strTagValue);
                bakTagValue = this.TagValue;
                TagValue = strTagValue;

                if (!SaveAssignedTagRelatedProperties())
                {
                    TagValue = bakTagValue;
                    return;
                }
            }

            // When a new line is being routed, the chosen size, spec and tag are saved. If that
            // throws, OK returns without closing.
            if (IsForRoutingNewLine())
            {
                try
                {
                    m_PnPTagUtil.SaveCurrentUISettings(m_sizeControl.Value, m_specControl.Value, TagValue);
                }
                catch
                {
                    return;
                }
            }

            // The annotation choice is stored per class in the static dictionary, replacing any
            // earlier entry. With nothing selected, the class has no entry.
            if (m_annotationDictionary.ContainsKey(m_ClassName))
            {
                m_annotationDictionary.Remove(m_ClassName);
            }
            if (this.m_annotationComboBox.SelectedItem!=null)
                m_annotationDictionary.Add(m_ClassName, this.m_annotationComboBox.SelectedItem.ToString());


            // Save Most recently entered Tag Property Values in Registry.
            PnPTagGUIUtil.SaveLastEnteredFieldValues(m_ClassName, m_TagFormatString, m_PropertyFullNameColl, m_PropertyNewValueColl);

            // Setting DialogResult closes a modally shown form and reports OK to the caller.
            this.DialogResult = DialogResult.OK;
        }


        /// <summary>
        /// Checks line group uniqueness and tag uniqueness, then writes every field and the tag
        /// itself through AssignProperty.
        /// </summary>
        private bool SaveAssignedTagRelatedProperties()
        {
            // First check if it is a LineGroupTag and if it is unique.
            if (isLineGroupTagUnique(false) == false)
            {
                return false;
            }

            bool tagUnique;
            if (m_rowID == NULLROWID)
                tagUnique = m_PnPTagUtil.checkUniqueness(this.TagValue, m_DLManager, m_entID);
            else
                tagUnique = m_PnPTagUtil.checkUniqueness(this.TagValue, m_DLManager, m_rowID);
            if (!tagUnique)
            {
                return false;
            }
            else
            {
                // Append the Tag and its value to the other properties for the Assign Property
                this.m_PropertyFullNameColl.Add("TargetObject.Tag");
                // The tag is appended as an extra field named "TargetObject.Tag". After each pass
                // through here, the name and value collections hold one more entry than there are
                // field controls.
                this.m_PropertyNameColl.Add("Tag");
                this.m_PropertyNewValueColl.Add(this.TagValue);
                this.m_AutogenButtonPress.Add(0);
                
                // Line number tags on existing objects also assign all related items to their line
                // group before the fields are written.
                if (m_PnPTagUtil.bIsLineNumberTag && !m_PnPTagUtil.bProactive)
                {
                    m_PnPTagUtil.AssignAllToALineGroup();
                }

                // m_IsAutogenArray is not extended for the tag entry, so the index is checked
                // against its length. Autogen counters are advanced before the value is written,
                // and a failing AssignProperty is ignored so the loop carries on.
                for (int i = 0; i < this.m_PropertyFullNameColl.Count; i++)
                {
                    if(i < this.m_IsAutogenArray.Count)
                    {
                        if ((bool)m_IsAutogenArray[i])
                        {
                            handleAutoGen(i);
                        }
                    }
                    try
                    {
                        m_PnPTagUtil.AssignProperty(this.m_PropertyNewValueColl[i], this.m_PropertyFullNameColl[i], m_entID);
                    }
                    catch
                    {

                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Commits generated numbers by advancing the autogen counter once per button press
        /// recorded for the field. Example: three presses call GetProjectAutogenNextValue, or the
        /// drawing variant keyed by the active drawing's fingerprint GUID, three times.
        /// </summary>
        void handleAutoGen(int iIndex)
        {
            if(iIndex >= m_AutogenButtonPress.Count)
                return;
            // Zero presses means no number was generated in this dialog, so the counter is left
            // alone.
            if ((int)this.m_AutogenButtonPress[iIndex] <= 0)
                return;
            try
            {
                String autogenKey = this.m_AutogenKeyColl[iIndex];
                bool isProjectSource = (bool)this.m_IsAutogenSourceProjectArray[iIndex];
                Autodesk.ProcessPower.ProjectManager.Project project = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart(m_strProjectPartType);
                // An unloaded project shows an error naming its project file. A missing drawing
                // returns silently, and exceptions are ignored.
                if (project == null || !project.Isloaded())
                {
                    String projPath = string.Empty;
                    if (project != null) projPath = project.ProjectXmlFile;
                    WarningMsgDlg msgbox = new WarningMsgDlg(this,
                        String.Format(Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGING_FAILED_TO_LOAD_PROJECT, projPath),
                        Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_CHECKDWG_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    msgbox.ShowModalDialog(true);
                    return;
                }

                int nFreqCount = (int)this.m_AutogenButtonPress[iIndex];
                int autogenNum = 0;
                if (isProjectSource)
                {
                    for (int j = 0; j < nFreqCount; j++)
                    {
                        project.GetProjectAutogenNextValue(autogenKey, ref autogenNum);
                    }
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Document activeDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    if (activeDocument == null || activeDocument.Database == null)
                    {
                        return;
                    }
                    String fingerprintGuid = activeDocument.Database.FingerprintGuid;

                    for (int j = 0; j < nFreqCount; j++)
                    {
                        project.GetDrawingAutogenNextValue(fingerprintGuid, autogenKey, ref autogenNum);
                    }
                }
            }
            catch
            {

            }
        }

        bool belongToSameClass(int matchingRowId, int currentRowId)
        {
            // Two rows belong to the same class when the data links manager reports the same class
            // name for both.
            if (m_DLManager.GetObjectClassname(matchingRowId) == m_DLManager.GetObjectClassname(currentRowId))
            {
                return true;
            }

            return false;
        }

        void m_btnCancel_Click(object sender, EventArgs e)
        {
            // Clears the tag text before closing, so a caller that reads TagValue after Cancel
            // gets an empty string.
            this.TagValue = String.Empty;

            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// Decides from the running command whether an asset is being created. No command, or a
        /// command starting with one of the four tag-assignment prefixes, means an existing object
        /// is being tagged. Any other command, or no active document, counts as creating an asset.
        /// </summary>
        private Boolean isCreatingAsset()
        {
            Boolean CreatingAsset = true;
            //	To determine the hand shake state where asset has been created but not properties not
            //  linked, we need to detect current command. If the command is line attach dialog, then
            //  we are creating an asset and tag dialog needs to update the equipment list.

            Autodesk.AutoCAD.ApplicationServices.Document curdoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            if (curdoc != null)
            {
                string strCmdStr = curdoc.CommandInProgress;
                if (String.IsNullOrEmpty(strCmdStr) ||
                      strCmdStr.StartsWith("ASSIGNTAG", StringComparison.OrdinalIgnoreCase) ||
                      strCmdStr.StartsWith("PIDTAG", StringComparison.OrdinalIgnoreCase) ||
                      strCmdStr.StartsWith("PLANTTAG", StringComparison.OrdinalIgnoreCase) ||
                      strCmdStr.StartsWith("LAUNCHASSIGNTAG", StringComparison.OrdinalIgnoreCase))
                {
                    CreatingAsset = false;
                }
            }

            return CreatingAsset;
        }

        /// <summary>
        /// Refills the existing-tags list and stores in each item's Tag the ObjectId that
        /// populateTagFieldsFromList later uses.
        /// </summary>
        public void BrowseTag()
        {
            m_lstTagValue.Items.Clear();
            Autodesk.ProcessPower.ProjectManager.Project curPrj = PlantApplication.ProjectPart(m_strProjectPartType);
            	Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType stringTableType =
                (string.Compare(m_strProjectPartType, PNID_PRJ, StringComparison.Ordinal) == 0) ?
                 Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.PID :
                 Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.PARAM_NAME;
                 
            bool isCreatingAsset = this.isCreatingAsset();
            // In nozzle mode, each non-null nozzle on the asset is listed with its tag, its
            // localized class and the parent pipeline tag; the class query below is skipped.
            if (m_bNozzleFlag)
            {
                if (m_NozzlesOnAsset == null)
                {
                    return;
                }

                if (m_NozzlesOnAsset.Count <= 0)
                {
                    return;
                }

                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId entId in m_NozzlesOnAsset)
                {
                    if (entId.IsNull)
                    {
                        continue;
                    }

                    // While an asset is being created, the object being tagged is not listed.
                    if (isCreatingAsset && entId.Equals(this.m_entID))
                    {
                        continue;
                    }
                    if (m_DLManager == null)
                    {
                        return;
                    }

                    string strTagVal = m_PnPTagUtil.GetTagValue(m_DLManager, entId);
                    string strClassName = m_DLManager.GetObjectClassname(entId);
                    string ParentPipelineName = m_PnPTagUtil.GetPipelineTag(entId);
                    string temp = string.Empty;

                    if (curPrj != null)
                    {
                        curPrj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(stringTableType, strClassName, ref temp);
                    }
                    if (string.IsNullOrEmpty(temp)) temp = strClassName;
                    System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(new String[] { strTagVal, temp, ParentPipelineName });
                    m_lstTagValue.Items.Add(item);
                    item.Tag = entId;

                }
                return;
            }

            // Otherwise the class's query table, joined with drawing information, is read for rows
            // whose tag is not null, sorted by tag in ascending order.
            PnPDatabase database = m_DLManager.GetPnPDatabase();
            if (database == null)
            {
                return;
            }

            if (!database.Tables.Contains(this.m_ClassName))
            {
                return;
            }
            PnPQuery pnpQuery = null;
            PnPQueryResults pnpQueryResult = null;
            try
            {
                String queryTableName = m_PnPTagUtil.getQueryTableName(database, this.m_ClassName, m_strProjectPartType);
                bool bIsLineGroupQuery = (string.Compare(queryTableName, m_PnPTagUtil.P3DLINEGROUP, StringComparison.Ordinal) == 0);

                PnPQuerySpecification querySpec = DataLinksManager.JoinWithDrawingInfo(new PnPTableQuerySpecification(queryTableName));
                StringCollection selectList = new StringCollection();
                selectList.Add(m_PnPTagUtil.TAGCOLUMNNAME);
                selectList.Add("PnID");

                List<PnPSortItem> sortCriteria = new List<PnPSortItem>();
                sortCriteria.Add(new PnPSortItem(m_PnPTagUtil.TAGCOLUMNNAME, System.ComponentModel.ListSortDirection.Ascending));
                
                PnPQueryDefinition queryDef = new PnPQueryDefinition(selectList, querySpec, "Tag IS NOT NULL", sortCriteria);
              
                pnpQuery = new PnPQuery(database, queryDef);
                pnpQueryResult = pnpQuery.Execute();
                while (pnpQueryResult.Next())
                {
                    PnPRow row = pnpQueryResult.CurrentRow;
                    if (row != null && !row.IsNull(m_PnPTagUtil.TAGCOLUMNNAME))
                    {
                        string tagVal = (string)row[m_PnPTagUtil.TAGCOLUMNNAME];

                        // Empty tags are skipped, and so are line group tags containing "?".
                        if (!String.IsNullOrEmpty(tagVal) && !(tagVal.Contains("?") && bIsLineGroupQuery))
                        {
                            PnPTable table = database.Tables[row.ClassName];
                            string temp = string.Empty;

                            if (curPrj != null && table != null)
                            {
                                curPrj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(stringTableType, table.Name, ref temp);
                            }
                            // The class column falls back from the localized name to the table's
                            // display name and then to the raw class name.
                            if (string.IsNullOrEmpty(temp)) temp = table.GetTableAttributeValue(PnPDatabase.DisplayNameAttribute);
                            if (string.IsNullOrEmpty(temp)) temp = row.ClassName;
                            string PnID = string.Empty;
                            if (!row.IsNull("PnID"))
                            {
                                PnID = (string)row["PnID"];
                            }
                            Autodesk.AutoCAD.DatabaseServices.ObjectId objectId = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
                            // For ordinary rows, the first linked drawing object supplies the
                            // item's id. Rows without a link keep a null id, which
                            // populateTagFieldsFromList replaces with the dialog's own object.
                            if (!bIsLineGroupQuery)
                            {
                                if (m_DLManager.HasLinks(row.RowId, false))
                                {
                                    PpObjectIdArray arrayIds = m_DLManager.FindAcPpObjectIds(row.RowId, false);
                                    if (arrayIds.Count != 0)
                                    {
                                        objectId = m_DLManager.MakeAcDbObjectId(arrayIds.First.Value);
                                    }
                                }
                                if (isCreatingAsset && !objectId.IsNull && objectId.Equals(m_entID))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // For line groups, groups with no related parts are skipped, and
                                // the PnID column is read from the first related drawing when
                                // there is one.
                                if (database.RelationshipTypes.Contains("P3dLineGroupPartRelationship"))
                                {
                                    PnPRelationshipType oLinegrpPartRelationsType = database.RelationshipTypes["P3dLineGroupPartRelationship"];
                                    KeyValuePair<string, int> pairRow = new KeyValuePair<string, int>("LineGroup", row.RowId);
                                    int[] relatedPartRows = oLinegrpPartRelationsType.FindRelatedRows(pairRow, "Part");
                                    if (relatedPartRows == null || relatedPartRows.Length == 0)
                                    {
                                        continue;
                                    }
                                    if (database.RelationshipTypes.Contains("P3dDrawingLineGroupRelationship"))
                                    {
                                        PnPRelationshipType oLinegrpDrwRelationsType = database.RelationshipTypes["P3dDrawingLineGroupRelationship"];
                                        pairRow = new KeyValuePair<string, int>("LineGroup", row.RowId);
                                        int[] relatedDrawingRows = oLinegrpDrwRelationsType.FindRelatedRows(pairRow, "Drawing");
                                        if (relatedDrawingRows != null && relatedDrawingRows.Length != 0)
                                        {
                                            System.Collections.Specialized.StringCollection sDrawCollForDispName = new System.Collections.Specialized.StringCollection();
                                            sDrawCollForDispName.Add("PnID");
                                            System.Collections.Specialized.StringCollection sDrawCollPropValues = DLManager.GetProperties(relatedDrawingRows[0], sDrawCollForDispName, true);
                                            if (sDrawCollForDispName != null && sDrawCollForDispName.Count > 0)
                                            {
                                                PnID = sDrawCollPropValues[0];
                                            }
                                        }
                                    }
                                }
                            }
                            System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(new String[] { tagVal, temp, PnID });

                            m_lstTagValue.Items.Add(item);

                            item.Tag = objectId;
                        }
                    }
                }

                pnpQueryResult.Close();
                return;
            }
            catch (System.Exception)
            {
                // A failing query leaves whatever rows were listed so far. The finally block
                // closes and disposes the results and the query on every path.
                return;
            }
            finally
            {
                if (pnpQueryResult != null)
                {
                    pnpQueryResult.Close();
                    pnpQueryResult.Dispose();
                }

                if (pnpQuery != null)
                {
                    pnpQuery.Dispose();
                }
            }

        }

        public String GetTagFormatString()
        {
            // The PnId part resolves the format string from the format name; other parts resolve
            // it from the object.
            if (!String.IsNullOrEmpty(m_TagFormatName))
            {
                if (string.Compare(m_strProjectPartType, PNID_PRJ, StringComparison.Ordinal) == 0)
                {
                    return m_PnPTagUtil.getFormatString(m_TagFormatName, false);
                }

                return m_PnPTagUtil.getFormatString(m_DLManager, m_entID);

            }
            else
            {
                // With no format name, an error naming the project file is shown and empty is
                // returned, which makes InitTaggingDlg throw.
                WarningMsgDlg msgbox = new WarningMsgDlg(this,
                    String.Format(
                    Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGING_TAG_UNAVAILABLE,
                    Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart(m_strProjectPartType).ProjectXmlFile),
                    Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_CHECKDWG_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                msgbox.ShowModalDialog(true);
                return String.Empty;
            }
        }

        void AssignControlValue()
        {
            for (int i = 0; i < this.m_PropertyNameColl.Count; i++)
            {
                TagUserControl userControl = m_tagControlArray[i] as TagUserControl;
                userControl.TagName = this.m_PropertyNameColl[i];
                userControl.TagValue.Text = this.m_PropertyValueColl[i];
            }
        }

        void LoadPickListNames()
        {
            Autodesk.ProcessPower.ProjectManager.Project curPrj = PlantApplication.ProjectPart(m_strProjectPartType);
            // On an unloaded project an error is shown and the list stays empty, so every field
            // becomes a text control.
            if (curPrj == null || curPrj.Isloaded() == false)
            {
                String projPath = String.Empty;
                if (curPrj != null) projPath = curPrj.ProjectXmlFile; 
                WarningMsgDlg msgbox = new WarningMsgDlg(this,
                    String.Format(
                    Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGING_FAILED_TO_LOAD_PROJECT,
                    projPath),
                    Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_CHECKDWG_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                msgbox.ShowModalDialog(true);
                return;
            }
            // Pick lists are the project's categories of type PickList.
            m_PickListName = curPrj.GetCategoryNames(CategoryType.PickList);
        }

        Boolean IsPickListName(string tagName)
        {
            return m_PickListName.Contains(tagName);
        }

        void PopulatePickListValue(String listName, TagComboUserControl comboControl)
        {
            ComboBox combo = comboControl.TypeControl;
            Autodesk.ProcessPower.ProjectManager.Project curPrj = PlantApplication.ProjectPart(m_strProjectPartType);
            if (curPrj == null || curPrj.Isloaded() == false)
            {
                WarningMsgDlg msgbox = new WarningMsgDlg(this,
                    String.Format(
                    Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGING_FAILED_TO_LOAD_PROJECT,
                    curPrj.ProjectXmlFile),
                    Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_CHECKDWG_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                msgbox.ShowModalDialog(true);

                return;
            }
            Dictionary<string, string> dictChildren = curPrj.GetCategoryDetails(CategoryType.PickList, listName);
            foreach (KeyValuePair<string,string> keyPair in dictChildren)
            {
                String data = keyPair.Key;
                // Each entry is shown as "key - value" when it has a value, and as the key alone
                // otherwise; it is registered with its key. Example: key "K" with value "Desc"
                // appears as "K - Desc".
                if (keyPair.Value.Length > 0)
                {
                    data = keyPair.Key + " - " + keyPair.Value;
                }
                combo.Items.Add(data);
                comboControl.addComboBoxListItem(data, keyPair.Key);
            }

        }

        // When after validating the control is replaced in the PropertyValueColl then the other functions should
        // be done.
        public void ReplaceItemInPropertyNewValueColl(int iIndex, String sNewValue, Int32 iButtonPressCount, out bool bValid)
        {
            // The value is checked against the field's format characters; a field without a format
            // is always valid. The formatted value is stored whatever bValid says, and the caller
            // receives the flag.
            Autodesk.ProcessPower.PnPCommonDbx.FormatToolsUtil ftu = new Autodesk.ProcessPower.PnPCommonDbx.FormatToolsUtil();


            if (!String.IsNullOrEmpty(this.m_FormatCharsColl[iIndex]))
            {
                try
                {
                    bValid = ftu.ValidateMixedStringAgainstFormat(sNewValue, this.m_FormatCharsColl[iIndex]);
                }
                catch
                {
                    bValid = false;
                }
            }
            else
            {
                bValid = true;
            }

            String sFormatted = FormatString(iIndex, sNewValue);

            // The press count replaces the field's count, so handleAutoGen later advances the
            // counter that many times.
            this.m_AutogenButtonPress[iIndex] = iButtonPressCount;

            // RemoveAt followed by Insert keeps the list length and every other index unchanged.
            this.m_PropertyNewValueColl.RemoveAt(iIndex);
            this.m_PropertyNewValueColl.Insert(iIndex, sFormatted);


            // Linked fields receive the same value before the tag is recomposed, so the top tag
            // reflects all of them.
            if (HasSameProperties(iIndex))
            {
                UpdateSameProperties(iIndex);
            }

            string resultTagText = string.Empty;
            getTagStringFromFields(out resultTagText);

            this.m_UserCtrTagValue.TagValue.Text = resultTagText;
            this.m_UserCtrTagValue.RefreshMirror();
        }

        private bool HasSameProperties(int index)
        {
            if (m_samePropsDict != null && m_samePropsDict.ContainsKey(index) && m_samePropsDict[index].Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void UpdateSameProperties(int index)
        {
            // Copies the edited value to each linked field's entry and control. Text and combo
            // controls are updated through their own setters.
            string curPropValue = m_PropertyNewValueColl[index];
            foreach (int i in m_samePropsDict[index])
            {
                m_PropertyNewValueColl[i] = curPropValue;
                if (m_tagControlArray[i] is TagUserControl)
                {
                    (m_tagControlArray[i] as TagUserControl).TagValue.Text = curPropValue;
                }
                else if (m_tagControlArray[i] is TagComboUserControl)
                {
                    (m_tagControlArray[i] as TagComboUserControl).SetCbValue(curPropValue);
                }
            }
        }

        public String FormatString(int index, String value)
        {
            // Empty values, and fields without a format, are returned unchanged.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            FormatToolsUtil ftu = new FormatToolsUtil();
            String retString = value;
            try
            {
                if (!String.IsNullOrEmpty(m_FormatCharsColl[index]))
                {
                    // Formats containing A or a go through FormatString; the rest go through
                    // FormatNumerals. An exception or an empty result returns the input.
                    if (m_FormatCharsColl[index].Contains("A") || m_FormatCharsColl[index].Contains("a"))
                    {
                        retString = ftu.FormatString(m_FormatCharsColl[index], value);
                    }
                    else
                    {
                        retString = ftu.FormatNumerals(m_FormatCharsColl[index], value);
                    }
                }
            }
            catch
            {
                return value;
            }

            if (String.IsNullOrEmpty(retString))
            {
                return value;
            }

            return retString;
        }
        void MouseClickOnListBox(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        private void OnCollapsibleButtonClicked(Object sender, EventArgs args)
        {
            ChangeCollapsibleButtonStatus(this.m_CollapsibleButton.Expanded);
        }

        /// <summary>
        /// Expanding shows the list, restores the taller minimum height and runs BrowseTag under a
        /// wait cursor. The context menu item is enabled only when the list has rows.
        /// </summary>
        private void ChangeCollapsibleButtonStatus(bool bExpand)
        {
            this.m_ListBox_Panel.Visible = bExpand;
            if (bExpand)
            {
                this.Height = iMinimumHeight1;
                this.MinimumSize = new Size(this.MinimumSize.Width, iMinimumHeight1);
                this.Cursor = Cursors.WaitCursor;
                BrowseTag();
                this.Cursor = Cursors.Default;
                if (this.m_lstTagValue.Items.Count == 0)
                {
                    this.populateDialogWithThisTagToolStripMenuItem.Enabled = false;
                }
                else
                {
                    this.populateDialogWithThisTagToolStripMenuItem.Enabled = true;
                }
            }
            else
            {
                // When collapsing, the minimum is lowered before the height, otherwise the smaller
                // height would be held at the old minimum.
                this.MinimumSize = new Size(this.MinimumSize.Width, iMinimumHeight2);
                this.Height = iMinimumHeight2;
            }
            this.Refresh();
        }

        private void getTagStringFromFields(out String TagString)
        {
            // The tag is always composed from the edited values and the delimiters, never from the
            // original values.
            TagString = m_PnPTagUtil.GetTagValueFromFields(m_PropertyNewValueColl, m_DelimiterCollection);
        }

        private void m_btnHelp_Click(object sender, EventArgs e)
        {
            HelpHookup.InvokeHelpTopic("AssignTagDialog");
        }
        

        private void TaggingDlg_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so these keys work whichever child control has focus: F1 opens
            // help, Escape cancels and Return runs OK.
            if (e.KeyCode == Keys.F1)
            {
                m_btnHelp_Click(sender, e);
            }
            else if (e.KeyCode == Keys.Escape)
            {
                m_btnCancel_Click(sender, e);
            }
            else if (e.KeyCode == Keys.Return)
            {
                m_btnOK_Click(sender, e);
            }
        }

        private void m_lstTagValue_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Determine if clicked column is already the column that is being sorted. 
            if (e.Column == lvwColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column. 
                if (lvwColumnSorter.Order == SortOrder.Ascending)
                {
                    lvwColumnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    lvwColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending. 
                lvwColumnSorter.SortColumn = e.Column;
                lvwColumnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options. 
            m_lstTagValue.Sort();
        }

        public bool isLineGroupTagUnique(bool bSuppressError)
        {
            // The PnId part checks the line group through its tag properties; other parts check
            // the tag itself against line group rows.
            if (m_strProjectPartType == PNID_PRJ)
            {
                return isPnIdLineGroupTagUnique(bSuppressError);
            }
            return isP3dLineGroupTagUnique(bSuppressError);
        }

        private bool isP3dLineGroupTagUnique(bool bSuppressError)
        {
            if (m_PnPTagUtil.bIsLineNumberTag)
            {
                // For a line number tag, the check fails only when the tag is not in
                // PnPTagRegistry and the server also reports it as not unique. The warning is
                // skipped when errors are suppressed.
                if (m_DLManager.FindRowByTag("PnPTagRegistry", this.TagValue) == NULLROWID && // NOT in PnPTagRegistry
                    !DLManager.IsServerTagUnique(this.TagValue)) // NOT in Server
                {
                    if (bSuppressError == false)
                    {
                        string newLine = "\n\n                         ";
                        string caption = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGUNIQUENESS_LINENUMBER_TITLE;
                        string msg = String.Format(Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGUNIQUENESS_LINENUMBER_BODY, newLine);
                        WarningMsgDlg warn = new WarningMsgDlg(this, msg, caption, Font);
                        warn.ShowModalDialog(false);
                    }
                    return false;
                }
                return true;
            }

            PnPDatabase database = m_DLManager.GetPnPDatabase();
            if (database == null)
            {
                return true; // No LineGroups in DB
            }

            PnPTable p3dLineGroupTable = database.Tables["P3dLineGroup"];
            if (p3dLineGroupTable == null || p3dLineGroupTable.Rows.Count == 0)
            {
                return true; // No LineGroups in DB
            }

            // With no line group table or rows, or with a tag that is not in the registry, the
            // check passes.
            if (m_DLManager.FindRowByTag("PnPTagRegistry", this.TagValue) == NULLROWID) // NOT in PnPTagRegistry
            {
                return true;
            }

            int rowId = NULLROWID;
            // The object's own line group is excluded from the comparison. That is the row itself
            // for a P3dLineGroup, and otherwise the group found for the entity.
            if (String.Compare(m_ClassName, "P3dLineGroup", StringComparison.OrdinalIgnoreCase) == 0)
            {
                rowId = (m_rowID != NULLROWID) ? m_rowID : m_DLManager.FindAcPpRowId(m_entID);
            }
            else
            {
                m_PnPTagUtil.getLineGroupRowId(ref rowId, m_entID, this.m_DLManager);
            }

            // Any other line group row whose tag matches, ignoring case, makes the check fail.
            foreach (PnPRow row in p3dLineGroupTable.Rows)
            {
                if (row.RowId != rowId)
                {
                    if (String.Compare(this.TagValue, row["Tag"].ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (bSuppressError == false)
                        {
                            string newLine = "\n\n                         ";
                            string caption = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGUNIQUENESS_LINENUMBER_TITLE;
                            string msg = String.Format(Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGUNIQUENESS_LINENUMBER_BODY, newLine);
                            WarningMsgDlg warn = new WarningMsgDlg(this, msg, caption, Font);
                            warn.ShowModalDialog(false);
                        }
                        return false;
                    }
                }
            }

            return true;
        }

        private bool isPnIdLineGroupTagUnique(bool bSuppressError)
        {
            // Collects the fields that belong to the line group tag together with their edited
            // values. With no such field, or when no line group row is found, the tag counts as
            // unique.
            System.Collections.Specialized.StringCollection lineGroupProperty = new System.Collections.Specialized.StringCollection();
            System.Collections.Specialized.StringCollection lineGroupPropertyValue = new System.Collections.Specialized.StringCollection();
            System.Collections.Specialized.StringCollection hierarchy = new System.Collections.Specialized.StringCollection();
            m_PnPTagUtil.GetClassHierarchy(out hierarchy, m_DLManager, m_ClassName);

            for (int i = 0; i < m_PropertyNameColl.Count; i++)
            {
                if (m_rowID == NULLROWID ?
                    m_PnPTagUtil.isPropertyPartOfLineGroupTag(m_entID, m_PropertyNameColl[i],
                    m_PropertyFullNameColl[i], m_DLManager)
                    : m_PnPTagUtil.isPropertyPartOfLineGroupTag(m_rowID, m_PropertyNameColl[i],
                    m_PropertyFullNameColl[i], m_DLManager))
                {
                    lineGroupProperty.Add(m_PropertyNameColl[i]);
                    lineGroupPropertyValue.Add(m_PropertyNewValueColl[i]);
                }
            }

            if (lineGroupProperty.Count < 1 || lineGroupPropertyValue.Count < 1)
            {
                return true;
            }

            int lineGroupRowId = NULLROWID;
            // Lines find their group through the entity, while line groups use their own row id.
            // The helper then compares the collected values with other groups.
            if (hierarchy.Contains("PipeLines") ||
                hierarchy.Contains("SignalLines"))
            {
                m_PnPTagUtil.getLineGroupRowId(ref lineGroupRowId, m_entID, m_DLManager);
            }
            else if (hierarchy.Contains("PipeLineGroup") ||
                hierarchy.Contains("SignalLineGroup"))
            {
                lineGroupRowId = m_rowID;
            }

            if (lineGroupRowId == NULLROWID)
            {
                return true;
            }

            int matchingRowId = NULLROWID;
            bool unique = false;

            return m_PnPTagUtil.checkLineGroupTagUniqueness(lineGroupRowId, lineGroupProperty,
                lineGroupPropertyValue, m_DLManager, out matchingRowId, out unique, bSuppressError);
        }

        private void panel_top_ClientSizeChanged(object sender, EventArgs e)
        {
            // The tooltip is active only when the measured text is at least as wide as the label,
            // which means the label is clipped.
            if (m_TagFormatName_Label.ClientSize.Width >
                m_TagFormatName_Label.CreateGraphics().MeasureString(m_TagFormatName_Label.Text, m_TagFormatName_Label.Font).Width)
            {
                tpFormatName.Active = false;
            }
            else
            {
                tpFormatName.Active = true;
            }
        }

        /// <summary>
        /// Tags without user interaction: it refreshes the non-autogen fields from the object,
        /// composes the tag and saves as OK does, without the project lock or the annotation steps.
        /// Any exception makes it return true.
        /// </summary>
        public bool autoGenerateTag()
        {
            
            try
            {
                prePopulateFieldsForAutoGen();
                String resultTagText;
                getTagStringFromFields(out resultTagText);
                TagValue = resultTagText;
                String sSizeName = String.Empty;
                String sSpecName = String.Empty;

                if (m_bNozzleFlag)
                {
                    // In nozzle mode the helper may produce a nozzle tag. If it produces none, the
                    // normal save runs; if the tag is not unique, false is returned.
                    string resultText = m_PnPTagUtil.AutoGenerateTagForNozzle(m_entID, ref sSizeName, ref sSpecName);
                    int rowid = NULLROWID;
                    if (String.IsNullOrEmpty(resultText))
                    {
                        return SaveAssignedTagRelatedProperties();
                    }
                    if (!m_PnPTagUtil.isUnique(resultText, out rowid, m_DLManager, m_entID))
                    {
                        return false;
                    }

                    FormatToolsUtil ftu = new Autodesk.ProcessPower.PnPCommonDbx.FormatToolsUtil();
                    String propName = "TargetObject.Tag";
                    ftu.AssignProperty(resultText, propName, m_entID);
                    // After the tag is written, sSpecName is assigned to the property named by
                    // sSizeName, but only when that name is not empty.
                    if (!String.IsNullOrEmpty(sSizeName))
                    {
                        ftu.AssignProperty(sSpecName, sSizeName, m_entID);
                    }
                    return true;
                }
                else
                {                   
                    return SaveAssignedTagRelatedProperties();
                }

            }
            catch (System.Exception)
            {

            }
            return true;
        }


        public void updateProperty(String strPropertyName)
        {
            // Re-reads one field, found by its first matching property name, from the object and
            // recomposes the tag. Names that are not found are ignored, and only the edited value
            // list changes.
            int iPropertyIndex = this.m_PropertyNameColl.IndexOf(strPropertyName);

            if (iPropertyIndex >= 0)
            {
                this.m_PropertyNewValueColl[iPropertyIndex] = this.PopulateTagFields(this.m_entID, this.m_PropertyNameColl[iPropertyIndex],
                                                                                      this.m_MeSource[iPropertyIndex], this.m_ClassOrCategory[iPropertyIndex]);

                String resultTagText;
                getTagStringFromFields(out resultTagText);
                this.TagValue = resultTagText;
            }
        }

        private void m_CollapsibleButton_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A left double-click toggles the list unless the cursor is the hand shown over the
            // button itself.
            if (e.Button == System.Windows.Forms.MouseButtons.Left &&
                 System.Windows.Forms.Cursor.Current != System.Windows.Forms.Cursors.Hand)//hand type means it click on the button
            {
                this.m_CollapsibleButton.Expanded = !this.m_CollapsibleButton.Expanded;
            }
        }

        private void annotationCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            enableAnnotation(m_annotationCheckBox.Checked);
        }

        private void annotationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        public void enableAnnotation(bool bEnable)
        {
            // Also updates the static check status, so the choice carries over to later dialogs.
            m_annotationComboBox.Enabled = bEnable;
            m_annotationTextLabel.Enabled = bEnable;
            m_annotationCheckStatus = bEnable;
        }
        
        private void m_lstTagValue_Resize(object sender, EventArgs e)
        {
            // Columns are sized in proportion to the list width. Example: width 536 gives Tag 200,
            // Class 186 and PnID 536 − 200 − 186 − 5 = 145.
            TagFormat.Width = (int)((float)this.m_lstTagValue.Width / 2.68);
            Class.Width = (int)((float)this.m_lstTagValue.Width / 2.88);
            PNPID.Width = this.m_lstTagValue.Width - TagFormat.Width - Class.Width - 5;
        }

        /// <summary>
        /// bRemove == true: remove iIndex in the list; false: check if iIndex in the list, , add in if not.
        /// </summary>
        public void updateModifiedFieldsList(int iIndex, bool bRemove)
        {
            // Indices are stored as strings, so Remove and Contains compare their text.
            if (bRemove)
            {
                m_ModifiedFields.Remove(iIndex.ToString());
                return;
            }
            if (!m_ModifiedFields.Contains(iIndex.ToString()))
            {
                m_ModifiedFields.Add(iIndex.ToString());
            }
        }

        /// <summary>
        /// check if iIndex in the list, if yes, return true, if false, return false.
        /// </summary>
        public bool isOnlyModifiedField(int iIndex)
        {
            // Returns true only when every other field has been modified and holds a value that is
            // not empty and has no "?". Example with three fields: if 0 and 2 are modified and
            // filled, isOnlyModifiedField(1) is true; if field 2 still holds "?", it is false.
            for (int i = 0; i < m_PropertyNameColl.Count; i++)
            {
                if (m_ModifiedFields.Contains(i.ToString()))
                {
                    if (i != iIndex && (m_PropertyNewValueColl[i].Contains("?") || string.IsNullOrEmpty(m_PropertyNewValueColl[i])))
                    {
                        return false;
                    }
                }
                else if (i != iIndex)//the one modified just now ,donot check
                {
                    return false;
                }
            }
            return true;
        }

        public void getFormatCharacters(int iIndex, out String strFormatChars)
        {
            strFormatChars = m_FormatCharsColl[iIndex];
        }

        public bool isUniqueTag()
        {
            int iRowId = NULLROWID;
            // Checks the displayed tag, not the composed fields, against other objects, excluding
            // the dialog's entity.
            if (!this.m_PnPTagUtil.isUnique(this.m_UserCtrTagValue.TagValue.Text, out iRowId, m_DLManager, m_entID))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// populate tag fields using values from the focused list item.
        /// </summary>
        void populateTagFieldsFromList()
        {
            // Fills the fields from the focused list row. Properties are read from the row's
            // object, or from the dialog's own object when the row has no linked id. The row's tag
            // text is then split over them using the dialog's format.
            this.Cursor = Cursors.WaitCursor;
            String tagText = string.Empty;
            System.Windows.Forms.ListViewItem rowRef = m_lstTagValue.FocusedItem;
            if (rowRef != null)
            {
                System.Windows.Forms.ListViewItem.ListViewSubItemCollection subItems = rowRef.SubItems;
                if (subItems != null)
                {
                    System.Windows.Forms.ListViewItem.ListViewSubItem subItem = subItems[0];
                    if (subItem != null)
                        tagText = subItem.Text.ToString();
                }
            }
            if (String.IsNullOrEmpty(tagText))
            {
                this.Cursor = Cursors.Default;
                return;
            }

            try
            {
                // A row without a stored id is ignored; the finally block still restores the
                // cursor.
                if (rowRef.Tag == null)
                {
                    return;
                }
                Autodesk.AutoCAD.DatabaseServices.ObjectId objectId = (Autodesk.AutoCAD.DatabaseServices.ObjectId)rowRef.Tag;
                if (objectId.IsNull)
                {
                    objectId = this.m_entID;
                }

                PopulateTagFields(objectId, this.m_PropertyNameColl,
                    this.m_MeSource, this.m_ClassOrCategory, ref this.m_PropertyValueColl, ref this.m_PropertyNewValueColl);

                m_PnPTagUtil.TokenizeTagValue(tagText, m_TagFormatName, m_TagFormatString, m_DelimiterCollection, m_PropertyNameColl,
                                                            m_MeSource, ref m_PropertyValueColl, ref m_PropertyNewValueColl, false);
                // A field count that differs from the control count shows an error, but filling
                // still goes on.
                if (this.m_PropertyNameColl.Count != this.m_tagControlArray.Count)
                {
                    WarningMsgDlg msgbox = new WarningMsgDlg(this,
                        Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_TAGGINGDLG_TAGFORMATMISMATCH,
                        Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_CHECKDWG_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    msgbox.ShowModalDialog(true);
                }

                for (int i = 0; i < m_tagControlArray.Count; i++)
                {
                    // Every field is marked as modified, because its value now comes from the
                    // chosen tag.
                    updateModifiedFieldsList(i, false);

                    // populate the value field - usercontrol
                    if (m_tagControlArray[i] is TagUserControl)
                    {
                        TagUserControl userCtrl = m_tagControlArray[i] as TagUserControl;
                        if (userCtrl == null)
                        {
                            continue;
                        }

                        userCtrl.TagValue.Text = this.m_PropertyValueColl[i];
                    }
                    // populate the value field - comboUserControl
                    if (m_tagControlArray[i] is TagComboUserControl)
                    {
                        TagComboUserControl ctrl = m_tagControlArray[i] as TagComboUserControl;
                        if (ctrl != null)
                        {
                            ctrl.SetCbValue(this.m_PropertyValueColl[i]);
                        }
                    }
                }
                return;
            }
            catch
            {
                return;
            }
            finally
            {
                 this.Cursor = Cursors.Default;
            }
        }

        void PopulateTagFields(Autodesk.AutoCAD.DatabaseServices.ObjectId objid, System.Collections.Specialized.StringCollection propertyNameCollection, System.Collections.Specialized.StringCollection meSourceCollection, System.Collections.Specialized.StringCollection classOrCategoryCollection, ref System.Collections.Specialized.StringCollection propertyValueCollection, ref System.Collections.Specialized.StringCollection propertyNewValueCollection)
        {
            // Fills value i from property i, so the value list must already have one entry per
            // property. When a new-value list is given, it receives the same values.
            int i = 0;
            foreach (string str in propertyNameCollection)
            {
                propertyValueCollection[i] = this.PopulateTagFields(objid, propertyNameCollection[i], meSourceCollection[i], classOrCategoryCollection[i]);
                if (propertyNewValueCollection != null)
                {
                    propertyNewValueCollection[i] = propertyValueCollection[i];
                }
                i++;
            }
        }

        void PopulateTagFieldsForAutoGen(Autodesk.AutoCAD.DatabaseServices.ObjectId objid, System.Collections.Specialized.StringCollection propertyNameCollection, System.Collections.Specialized.StringCollection meSourceCollection, System.Collections.Specialized.StringCollection classOrCategoryCollection, ref System.Collections.Specialized.StringCollection propertyValueCollection, ref System.Collections.Specialized.StringCollection propertyNewValueCollection)
        {
            int i = 0;
            foreach (string str in propertyNameCollection)
            {
                // Fields flagged as autogen are skipped, so generated numbers stay; fields without
                // an autogen flag are read as usual.
                if (this.m_IsAutogenArray == null || i >= this.m_IsAutogenArray.Count ||
                    !(bool)this.m_IsAutogenArray[i])
                {
                    propertyValueCollection[i] = this.PopulateTagFields(objid, propertyNameCollection[i], meSourceCollection[i], classOrCategoryCollection[i]);
                    if (propertyNewValueCollection != null)
                    {
                        propertyNewValueCollection[i] = propertyValueCollection[i];
                    }
                }
                i++;
            }
        }

        private String PopulateTagFields(Autodesk.AutoCAD.DatabaseServices.ObjectId objid, String propertyName, String meSource, String classOrCategory)
        {
            String strPropertyValue = string.Empty;

            try
            {
                String strPropertyName = string.Empty;
                // Project properties are always read from the PnId project part, whatever part the
                // dialog is for.
                if (meSource == "Project")
                {
                    strPropertyValue = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart(PNID_PRJ).GetProjectPropertyValue(new ProjectProperty(classOrCategory, propertyName));
                }
                else if (meSource == "Drawing")
                {
                    // Drawing properties come from the entity's drawing, or from the working
                    // drawing when there is no entity. A drawing id of 0 or less leaves the value
                    // empty.
                    Autodesk.AutoCAD.DatabaseServices.Database database = null;
                    if (!objid.IsNull)
                    {
                        database = objid.Database;
                    }
                    else
                    {
                        database = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                    }

                    if (database != null)
                    {
                        Autodesk.ProcessPower.ProjectManager.Project curPrj = PlantApplication.ProjectPart(m_strProjectPartType);
                        DataLinksManager oDataLinksManager = curPrj.DataLinksManager;
                        Int32 drawingId = oDataLinksManager.GetDrawingId(database);

                        if (drawingId > 0)
                        {
                            String guid = oDataLinksManager.GetDrawingGuid(drawingId);
                            curPrj.GetDrawingPropertyValue(guid, classOrCategory, propertyName, ref strPropertyValue);
                        }
                    }
                }
                else
                {
                    // Other fields are read as "class.property". Example: "TargetObject" and "Tag"
                    // give "TargetObject.Tag". Any failure returns an empty string.
                    if (!String.IsNullOrEmpty(classOrCategory) || !String.IsNullOrEmpty(propertyName))
                    {
                        strPropertyName = classOrCategory + "." + propertyName;
                    }
                    strPropertyValue = m_PnPTagUtil.RetrieveProperty(strPropertyName, objid);
                }

            }
            catch
            {

            }

            return strPropertyValue;

        }

        private void m_lstTagValue_DoubleClick(object sender, EventArgs e)
        {
            populateTagFieldsFromList();
        }

        private void populateDialogWithThisTagToolStripMenuItem_Click(object sender, EventArgs e)
        {
            populateTagFieldsFromList();
        }

        private void TaggingDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The list is collapsed on close, which also restores the smaller minimum height.
            this.m_CollapsibleButton.Expanded = false;
        }

        public AcquisitionStatus? setAcquisitionStatus(int iIndex, bool bAcquiring, PnPAcquisitionDefinition acqDef, ref string newValue)
        {
            // Switches field iIndex between acquiring and overridden. newValue receives any value
            // found and is otherwise empty. If the property is not an acquisition property, only
            // the current status is returned.
            newValue = String.Empty;
            AcquisitionStatus acquiring;
            if (bAcquiring)
            {
                acquiring = AcquisitionStatus.Aucquisition;
            }
            else
            {
                acquiring = AcquisitionStatus.Overridden;
            }

            String propName = this.m_PropertyNameColl[iIndex];
            string ClassName = getPropertyClassName(iIndex);
            int rowId = getPropertyOwnerRowId(ClassName);

            Autodesk.ProcessPower.ProjectManager.Project curPrj = PlantApplication.ProjectPart(m_strProjectPartType);
            if (curPrj != null && curPrj.Isloaded() && curPrj.IsAcquisitionProperty(ClassName, propName) == true)
            {
                // With no owning row yet, which happens during asset creation, nothing is stored.
                // The value is read from the definition's drawing or project source, and the
                // requested status is returned.
                if (rowId <= 0)
                {
                    //in asset creation status
                    if (null != acqDef)
                    {
                        try
                        {
                            PnPDrawingProperty curDwgSource = acqDef.SourceProperty as PnPDrawingProperty;
                            if (null != curDwgSource)
                            {
                                Autodesk.AutoCAD.DatabaseServices.Database database = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;

                                DataLinksManager oDataLinksManager = curPrj.DataLinksManager;
                                Int32 drawingId = oDataLinksManager.GetDrawingId(database);

                                if (drawingId > 0)
                                {
                                    String guid = oDataLinksManager.GetDrawingGuid(drawingId);
                                    curPrj.GetDrawingPropertyValue(guid, curDwgSource.CategoryName, curDwgSource.PropertyName, ref newValue);
                                }
                            }
                            else
                            {
                                PnPProjectProperty curProjSource = acqDef.SourceProperty as PnPProjectProperty;
                                if (null != curProjSource)
                                {
                                    Autodesk.ProcessPower.ProjectManager.Project pnidPrj = PlantApplication.ProjectPart(PNID_PRJ);
                                    newValue = pnidPrj.GetProjectPropertyValue(new ProjectProperty(curProjSource.CategoryName, curProjSource.PropertyName));
                                }
                            }

                        }
                        catch
                        {

                        }
                    }
                    return acquiring;
                }

                // For an existing row the status is stored. When the acquiring bit is set, the
                // value is refreshed from its source and read back from the row; the status is
                // then re-read.
                curPrj.SetAcquisitionStatus(rowId, this.m_PropertyNameColl[iIndex], acquiring);

                if (((int)acquiring & (int)AcquisitionStatus.Aucquisition) > 0)
                { // setting acquiring status will turn ON the target property as well

                    String PropertyName = this.m_PropertyNameColl[iIndex];
                    if (curPrj.RefreshAcquisitionValue(rowId, PropertyName))
                    {
                        PnPRow row = m_DLManager.GetPnPDatabase().GetRow(rowId);
                        newValue = row[PropertyName] != null ? row[PropertyName].ToString() : string.Empty;
                    }
                }
            }

            return getAcquisitionStatus(iIndex);
        }

        PnPAcquisitionDefinition GetAcqisitionDefinition(int iIndex)
        {
            // Looks up the definition for class.property, then walks up base tables until one is
            // found. Example: for property P on class C with base B, when C.P has no definition,
            // B.P is tried. Returns null when the project is not loaded or the chain ends.
            Autodesk.ProcessPower.ProjectManager.Project project = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart(m_strProjectPartType);
            if (project == null || !project.Isloaded())
            {
                return null;
            }

            String propName = this.m_PropertyNameColl[iIndex];
            String ClassName = getPropertyClassName(iIndex);

            PnPObjectProperty objectProperty = new PnPObjectProperty(ClassName, propName);
            PnPAcquisitionDefinition AcqisitionDefinition = project.GetAcquisitionDefinition(objectProperty);
            while (AcqisitionDefinition == null)
            {
                PnPDatabase database = m_DLManager.GetPnPDatabase();
                if (database == null)
                {
                    return null;
                }

                PnPTable table = database.Tables[ClassName];
                if (table == null)
                {
                    return null;
                }

                PnPTable baseTable = table.BaseTable;
                if (baseTable == null)
                {
                    return null;
                }

                ClassName = baseTable.Name;

                objectProperty = new PnPObjectProperty( ClassName, propName);
                AcqisitionDefinition = project.GetAcquisitionDefinition(objectProperty);
            }

            return AcqisitionDefinition;
        }

        public void SetAcquringStatusToolTipForControl(Control control, AcquisitionStatus? acquisitionStatus, PnPAcquisitionDefinition AcquisitionDefinition)
        {
            String Tooltip = String.Empty;

            // Flags are tested in the order NoDataSource, MultipleSource, acquiring, overridden,
            // and the first one set wins. A null status matches none of them, because lifted
            // comparisons are false, and gives an empty tooltip.
            if ((acquisitionStatus & AcquisitionStatus.NoDataSource) > default(AcquisitionStatus))
            {
                Tooltip = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_Tooltip_NoDataSource;
            }
            else if ((acquisitionStatus & AcquisitionStatus.MultipleSource) > default(AcquisitionStatus))
            {
                Tooltip = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_Tooltip_MultipleSource;
            }
            else if ((acquisitionStatus & AcquisitionStatus.Aucquisition) > default(AcquisitionStatus))
            {
                var acqDef = AcquisitionDefinition;
                // Acquiring shows the source property, or conflict text when the source and target
                // column types differ.
                if (IsAcqCellAcquireDefConflict(acqDef))
                {
                    Tooltip = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_Tooltip_Conflict;
                }
                else
                {
                    Tooltip = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_Tooltip_Acquring + " " + acqDef.SourceProperty.ToString();
                }
            }
            else if ((acquisitionStatus & AcquisitionStatus.Overridden) > default(AcquisitionStatus))
            {
                Tooltip = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_Tooltip_Overriden;
            }

            m_toolTip.ShowAlways = true;
            m_toolTip.SetToolTip(control, Tooltip);                           
        }

        private bool IsAcqCellAcquireDefConflict(PnPAcquisitionDefinition acqDef)
        {
            PnPProperty oSourceProperty = acqDef.SourceProperty;
            // Drawing or project properties on either side never conflict. For object properties,
            // the type attributes of the source and target columns are compared; any difference,
            // including a table that is not found, counts as a conflict.
            if (oSourceProperty is PnPDrawingProperty || oSourceProperty is PnPProjectProperty)
            {
                return false;
            }

            PnPProperty oDestProperty = acqDef.TargetProperty;
            if (oDestProperty is PnPDrawingProperty || oDestProperty is PnPProjectProperty)
            {
                return false;
            }

            string strSourceClsName = string.Empty, strSourceColName = string.Empty;
            if (oSourceProperty is PnPObjectProperty)
            {
                PnPObjectProperty oSource = oSourceProperty as PnPObjectProperty;
                strSourceClsName = oSource.ClassName;
                strSourceColName = oSource.PropertyName;
            }

            string strDestClsName = string.Empty, strDestColName = string.Empty;
            if (oDestProperty is PnPObjectProperty)
            {
                PnPObjectProperty oDest = oDestProperty as PnPObjectProperty;
                strDestClsName = oDest.ClassName;
                strDestColName = oDest.PropertyName;
            }

            string strSourceColType = string.Empty;
            string strTargetColType = string.Empty;

            PnPDatabase database = m_DLManager.GetPnPDatabase();
            if (database != null)
            {
                PnPTable oPnPTable = database.Tables[strSourceClsName];
                if (oPnPTable != null)
                {
                    strSourceColType = oPnPTable.GetColumnAttribute(strSourceColName, "type");
                }

                PnPTable oDestPnPTable = database.Tables[strDestClsName];
                if (oDestPnPTable != null)
                {
                    strTargetColType = oDestPnPTable.GetColumnAttribute(strDestColName, "type");
                }
            }

            if (strSourceColType != strTargetColType)
            {
                return true;
            }

            return false;
        }

    
        bool IsPropertyReadOnly(int iIndex)
        {
            // Read-only status is checked on the resolved class, with "TargetObject" mapped to the
            // dialog's class.
            string propClassName = getPropertyClassName(iIndex);

            return PnPTagGUIUtil.isPropertyReadOnly(this.m_PropertyNameColl[iIndex], propClassName, m_DLManager);

        }

        string getPropertyClassName(int iIndex)
        {
            string ClassName = string.Empty;
            // "TargetObject" means the dialog's own class; any other entry already names the
            // class.
            if (this.m_ClassOrCategory[iIndex] == "TargetObject")
            {
                ClassName = this.m_ClassName;
            }
            else
            {
                ClassName = this.m_ClassOrCategory[iIndex];
            }
            return ClassName;
        }

        int getPropertyOwnerRowId(string ClassName)
        {
            // Starts from the dialog's row id, or else the entity's row, or else NULLROWID when
            // there is no entity. The helper then maps that row to the row that owns a property of
            // ClassName.
            int rowId = (m_rowID != NULLROWID) ?
                                m_rowID
                                :
                                (m_entID.IsNull ?
                                        NULLROWID : m_DLManager.FindAcPpRowId(m_entID));

            return m_PnPTagUtil.getPropertyOwnerRowId(this.m_ClassName, ClassName, rowId, m_DLManager);
        }
    }
}
