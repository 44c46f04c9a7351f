/*
 * Shows one tag format field as a read-only line of the form "Category.Property[expression]" and
 * lets the user change its source with the class, drawing and project buttons, or its format with
 * the expression button. The active source is kept only in the buttons' FlatStyle: Standard marks
 * the chosen button and Flat the others, and the Is* methods and TagFieldSource read it back.
 * setData loads a FormatField into the public fields and the text box, and each button handler
 * opens a modal dialog and, on OK, updates the same fields and rebuilds the text. Display names
 * are looked up in the current project's string tables, with the raw names used when no project or
 * no entry exists. When autogen is on, the Label at IndexControl in ExpressionPanel shows the
 * autogen key, so the owner must set both before calling setData or using the expression button.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// The public fields mirror the last loaded or chosen values so the owner can read them back
    /// after editing, because the text box is display-only.
    /// </summary>
    public class FieldsForTagUserControl : UserControl
    {
        #region Public Data Members

        /// <summary>
        /// Raw class or category name, not localized; holds TARGETOBJECT when the class dialog's
        /// target-class option was chosen, and empty means no source, in which case the expression
        /// handler shows only the expression.
        /// </summary>
        public string m_sClassOrCategory = string.Empty;
        /// <summary>
        /// Raw property name, paired with m_sClassOrCategory for every string table lookup.
        /// </summary>
        public string m_sPropName = string.Empty;
        /// <summary>
        /// Format characters; when not empty, the source handlers append them in square brackets
        /// after the source text.
        /// </summary>
        public string m_sExpression = string.Empty;
        /// <summary>
        /// Copied from the field in setData only; the live delimiter text is read through
        /// DelimiterString.
        /// </summary>
        public string m_sDelimter = string.Empty;
        /// <summary>
        /// Starts true, is set from the field in setData and from the expression dialog, and is
        /// passed back into that dialog.
        /// </summary>
        public bool m_bFormat = true;
        /// <summary>
        /// Set only by setData; the live checkbox state comes from IsUnique.
        /// </summary>
        public bool m_bUnique;
        /// <summary>
        /// Cleared each time the expression dialog returns OK.
        /// </summary>
        public bool m_bOptionalFormat = false;
        /// <summary>
        /// Exchanged only with the expression dialog; setData leaves it unchanged.
        /// </summary>
        public bool m_bManuallyDefinedFormat = false;
        /// <summary>
        /// When true, the label at IndexControl shows autogen information instead of being cleared.
        /// </summary>
        public bool m_bAutogenFormat = false;
        /// <summary>
        /// True means the counter is project-level, so the label also shows the last used value and
        /// the increment read from the project.
        /// </summary>
        public bool m_bAutogenProject = false;
        /// <summary>
        /// Key of the autogen property, shown in the label and used to read the project counter.
        /// </summary>
        public string m_sAutogenKey = string.Empty;
        /// <summary>
        /// Supplied by the owner; only its control at IndexControl is used, and that control is
        /// expected to be a Label.
        /// </summary>
        public Panel ExpressionPanel;
        /// <summary>
        /// Index into ExpressionPanel.Controls; the expression handler checks it against the count,
        /// but setData does not.
        /// </summary>
        public int IndexControl;

        #endregion //Public Data Members

        #region Private Data Members

        /// <summary>
        /// Passed by ref to the drawing and expression dialogs; the parameterless constructor
        /// leaves it null until SetMainForm is called.
        /// </summary>
        private EditProjectSettingsDlg m_form;
        /// <summary>
        /// True selects the PnId project part and SEEDFILE_STRINGS; false selects the Piping part
        /// and SEEDFILE_STRINGS_3D.
        /// </summary>
        private bool m_b2d = true;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox m_tboxField;
        private System.Windows.Forms.Button m_btnExpression;
        private System.Windows.Forms.Button m_btnProject;
        private System.Windows.Forms.Button m_btnDraw;
        private System.Windows.Forms.Button m_btnClass;
        private System.Windows.Forms.CheckBox m_checkBoxUnique;
        private System.Windows.Forms.MaskedTextBox m_tboxDelimiter;

        #endregion //Private Data Members

        #region Constants

        /// <summary>
        /// Stored as the category when the field follows the target class; setData swaps in
        /// TargetClassName for the property lookup.
        /// </summary>
        private const string TARGETOBJECT = "TargetObject";

        #endregion //Constants

        #region Public Methods; Properties 

        /// <summary>
        /// A button counts as selected when its FlatStyle is Standard; the handlers set the chosen
        /// source button to Standard and the other two to Flat.
        /// </summary>
        public bool IsClass()
        {
            return m_btnClass.FlatStyle == FlatStyle.Standard ? true : false;
        }

        public bool IsDrawing()
        {
            return m_btnDraw.FlatStyle == FlatStyle.Standard ? true : false;
        }

        public bool IsProject()
        {
            return m_btnProject.FlatStyle == FlatStyle.Standard ? true : false;
        }

        /// <summary>
        /// The expression button is set independently of the three source buttons, so this can be
        /// true together with one of them.
        /// </summary>
        public bool IsExpression()
        {
            return m_btnExpression.FlatStyle == FlatStyle.Standard ? true : false;
        }

        public bool IsUnique()
        {
            return m_checkBoxUnique.Checked;
        }

        /// <summary>
        /// Checks class, then drawing, then project, and the first Standard button wins; if none is
        /// Standard the source is manual.
        /// </summary>
        FormatSource TagFieldSource()
        {
            if (m_btnClass.FlatStyle == FlatStyle.Standard) { return FormatSource.eFormatSourceClass; }
            if (m_btnDraw.FlatStyle == FlatStyle.Standard) { return FormatSource.eFormatSourcePIDDrawingObjectAttributes; }
            if (m_btnProject.FlatStyle == FlatStyle.Standard) { return FormatSource.eFormatSourcePIDDrawingGeneralInformationProperties; }
            return FormatSource.eFormatSourceManual;
        }

        /// <summary>
        /// Changing this after setData affects only later lookups, dialogs and project-part
        /// choices.
        /// </summary>
        public bool IsPnIdProjectPart
        {
            get { return m_b2d; }
            set { m_b2d = value; }
        }

        /// <summary>
        /// Reads and writes the live masked text box, not m_sDelimter.
        /// </summary>
        public string DelimiterString
        {
            get { return m_tboxDelimiter.Text; }
            set
            {
                // Because string is sealed, every non-null value passes this check; a null value
                // makes GetType throw a NullReferenceException.
                if (value.GetType() == typeof(string))
                {
                    m_tboxDelimiter.Text = value;
                }
            }
        }

        public bool DelimiterBoxEnabled
        {
            get { return m_tboxDelimiter.Enabled; }
            set
            {
                // The bool is boxed, so GetType is always typeof(bool) and the assignment always
                // runs.
                if (value.GetType() == typeof(bool))
                {
                    m_tboxDelimiter.Enabled = value;
                }
            }
        }

        /// <summary>
        /// The X position is relative to this control, not to its parent.
        /// </summary>
        public int DelimeterX
        {
            get { return m_tboxDelimiter.Location.X; }
        }

        /// <summary>
        /// The X position is relative to this control, not to its parent.
        /// </summary>
        public int UniqueX
        {
            get { return m_checkBoxUnique.Location.X; }
        }

        #endregion

        #region Form constructor; Setters
        /// <summary>
        /// Stores the dialog reference that the drawing and expression dialogs later receive.
        /// </summary>
        public void SetMainForm(ref EditProjectSettingsDlg form)
        {
            m_form = form;
        }

        /// <summary>
        /// Used for the property lookup in setData when the category is TARGETOBJECT, passed to the
        /// class dialog, and used as the class for the property lookup in the expression handler.
        /// </summary>
        public string TargetClassName = string.Empty;

        /// <summary>
        /// InitializeComponent must run first because the following calls use the buttons it
        /// creates. Assigning an empty ContextMenuStrip replaces the text box's default context
        /// menu.
        /// </summary>
        public FieldsForTagUserControl()
        {
            InitializeComponent();
            update_btn_image();
            ScaleControls();
            DisplayToolTips();

            m_tboxField.ContextMenuStrip = new ContextMenuStrip();
        }

        /// <summary>
        /// Assigning the fields before InitializeComponent is fine because none of the setup calls
        /// read them.
        /// </summary>
        public FieldsForTagUserControl(ref EditProjectSettingsDlg form, bool b2d)
        {
            m_form = form;
            m_b2d = b2d;
            InitializeComponent();
            update_btn_image();
            ScaleControls();
            DisplayToolTips();

            m_tboxField.ContextMenuStrip = new ContextMenuStrip();
        }

        /// <summary>
        /// Loads the four button images by resource name through HiPPiUtils.GetBitmap.
        /// </summary>
        private void update_btn_image()
        {
            m_btnExpression.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_EXPRESSIONS_PS");
            m_btnProject.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_PROJECTMANAGER_16");
            m_btnDraw.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DWG_FILE16");
            m_btnClass.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_CLASS_FIELD");
        }

        /// <summary>
        /// Dynamically scale controls for DPI awareness.
        /// </summary>
        private void ScaleControls()
        {
            // The result of GetAbsoluteScaleFactor is not kept here.
            this.EnableDefaultAutoScale(AutoScaleMode.Dpi);

            this.GetAbsoluteScaleFactor();
        }

        /// <summary>
        /// Bulk scaling: Set AutoScaleModeDpi
        /// </summary> 
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // Runs the standard WinForms scaling first, then passes the same factor to
            // OnScaleControl.
            base.ScaleControl(factor, specified);
            this.OnScaleControl(factor);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Loads a stored field by selecting the matching source button, building the display text,
        /// copying the field into the public members and, for autogen, filling the label. For
        /// example, a class source with category "Valve", property "Size", mbFormat true, format
        /// "-A" and no localized entries gives "Valve.Size[-A]".
        /// </summary>
        public void setData(FormatField field)
        {
            // No current project means no reader, so the raw names are shown unchanged.
            AppStringTableReader strTableRdr = PlantInstance.PlantApplication.CurrentProject == null ? null : PlantInstance.PlantApplication.CurrentProject.GetStringTableReader();
            AppStringTableReader.StringTableType? classOrCatStrTableType = null;
            AppStringTableReader.StringTableType? propStrTableType = null;

            // For a manual source none of these branches runs, so the three source buttons keep
            // their previous styles and no table type is chosen.
            if (field.meSource == FormatSource.eFormatSourceClass)
            {
                this.m_btnClass.FlatStyle = FlatStyle.Standard;
                this.m_btnDraw.FlatStyle = FlatStyle.Flat;
                this.m_btnProject.FlatStyle = FlatStyle.Flat;
                classOrCatStrTableType = m_b2d ? AppStringTableReader.StringTableType.SEEDFILE_STRINGS : AppStringTableReader.StringTableType.SEEDFILE_STRINGS_3D;
            }
            else if (field.meSource == FormatSource.eFormatSourcePIDDrawingObjectAttributes)
            {
                this.m_btnDraw.FlatStyle = FlatStyle.Standard;
                this.m_btnClass.FlatStyle = FlatStyle.Flat;
                this.m_btnProject.FlatStyle = FlatStyle.Flat;
                classOrCatStrTableType = AppStringTableReader.StringTableType.DRAWING_TEMPLATE_STRINGS;
            }
            else if (field.meSource == FormatSource.eFormatSourcePIDDrawingGeneralInformationProperties)
            {
                this.m_btnProject.FlatStyle = FlatStyle.Standard;
                this.m_btnDraw.FlatStyle = FlatStyle.Flat;
                this.m_btnClass.FlatStyle = FlatStyle.Flat;
                // General-information names use separate category and property tables; the other
                // sources look up the property by category and property in one table.
                classOrCatStrTableType = AppStringTableReader.StringTableType.GENERALINFORMATION_CATEGORY_STRINGS;
                propStrTableType = AppStringTableReader.StringTableType.GENERALINFORMATION_PROPERTY_STRINGS;
            }

            string strTemp = string.Empty;
            // A manual source has no "Category.Property" part, so strTemp stays empty.
            if (field.meSource != FormatSource.eFormatSourceManual)
            {
                string locCategory = string.Empty;
                string locProperty = string.Empty;
                if (strTableRdr != null)
                {
                    if (classOrCatStrTableType != null)
                    {
                        strTableRdr.FindLocalizedString((AppStringTableReader.StringTableType)classOrCatStrTableType, field.msClassOrCategory, ref locCategory);
                    }
                    if (propStrTableType != null)
                    {
                        strTableRdr.FindLocalizedString((AppStringTableReader.StringTableType)(propStrTableType), field.msPropertyName, ref locProperty);
                    }
                    else
                    {
                        // TARGETOBJECT is replaced only for this property lookup; the category
                        // lookup and the fallback text still use the stored name.
                        string category = field.msClassOrCategory == TARGETOBJECT ? TargetClassName : field.msClassOrCategory;

                        strTableRdr.FindLocalizedString((AppStringTableReader.StringTableType)classOrCatStrTableType, category, field.msPropertyName, ref locProperty);
                    }
                }
                // Each part falls back to its raw name on its own, so the line can mix one
                // localized part with one raw part.
                strTemp = String.Format("{0}.{1}", string.IsNullOrEmpty(locCategory) ? field.msClassOrCategory : locCategory,
                    string.IsNullOrEmpty(locProperty) ? field.msPropertyName : locProperty);
            }
            // Because && binds tighter than ||, this reads: manual, or (format with non-empty
            // characters), or autogen, or assign-back. When false, the expression button keeps its
            // previous style.
            if (field.meSource == FormatSource.eFormatSourceManual || field.mbFormat && !string.IsNullOrEmpty(field.msFormatCharacters) || field.mbAutogen || field.mbAssignBack)
            {
                m_btnExpression.FlatStyle = FlatStyle.Standard;
                // A manual source shows only the format characters; otherwise they are bracketed,
                // so autogen with empty characters gives "Valve.Size[]".
                if (string.IsNullOrEmpty(strTemp))
                {
                    strTemp = field.msFormatCharacters;
                }
                else
                {
                    string strFormat = string.Format("[{0}]", field.msFormatCharacters);
                    strTemp = strTemp + strFormat;
                }
            }
            // Both the display and the backing fields are refreshed, while
            // m_bManuallyDefinedFormat and m_bOptionalFormat are left as they were.
            m_tboxField.Text = strTemp;
            m_bFormat = field.mbFormat;
            m_bAutogenFormat = field.mbAutogen;
            m_bAutogenProject = field.mbAutogenSourceIsProject;
            m_sAutogenKey = field.msAutogenKey;
            m_sExpression = field.msFormatCharacters;
            m_tboxDelimiter.Text = field.msDelimiter;
            m_checkBoxUnique.Checked = field.mbContrUnique;
            m_sClassOrCategory = field.msClassOrCategory;
            m_sPropName = field.msPropertyName;
            m_sDelimter = field.msDelimiter;
            m_bUnique = field.mbContrUnique;

            // Requires ExpressionPanel to be set; the as-cast yields null when the control at
            // IndexControl is not a Label.
            if (m_bAutogenFormat)
            {
                // Display Autogen Expression Info
                Label CurrentFieldLabel = ExpressionPanel.Controls[IndexControl] as Label;

                string sExpressionTemp = "";

                // Get Property Value and increment of Autogen Property with Key of m_sAutogenKey
                int lastValue = 0;
                int increment = 0;
                Autodesk.ProcessPower.ProjectManager.Project CurrentProperties;
                // The project part is chosen by m_b2d, the same flag that picks the 2D or 3D seed
                // tables.
                if (m_b2d)
                {
                    CurrentProperties = PlantInstance.PlantApplication.ProjectPart("PnId");
                }
                else
                {
                    CurrentProperties = PlantInstance.PlantApplication.ProjectPart("Piping");
                }

                // If the part is missing or not loaded, an error is shown and the label is left
                // unchanged.
                if (CurrentProperties == null || !CurrentProperties.Isloaded())
                {
                    MessageBox.Show(this, String.Format(LocalResources.IDS_PS_FAILED_TO_LOAD_PROJECT
                        , CurrentProperties == null ? string.Empty : CurrentProperties.ProjectXmlFile), LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // Project-level autogen: with key "K", a last value of 5 and an increment of
                    // 1, the label is the prefix, then "K", the last-used text, "5", the increment
                    // text and "1".
                    if (m_bAutogenProject)
                    {
                        sExpressionTemp = LocalResources.IDS_PROJECTFIELD_YES;
                        CurrentProperties.GetProjectAutogenPropertyValue(m_sAutogenKey, ref lastValue, ref increment);
                        CurrentFieldLabel.Text = sExpressionTemp + m_sAutogenKey +
                            LocalResources.IDS_LASTUSEDVALUE + lastValue.ToString() +
                            LocalResources.IDS_INCREMENT + increment.ToString();
                    }
                    else
                    {
                        // Drawing-level autogen has no project counter, so only the prefix and key
                        // are shown.
                        sExpressionTemp = LocalResources.IDS_DRAWINGFIELD_YES;

                        CurrentFieldLabel.Text = sExpressionTemp + m_sAutogenKey;
                    }
                }
            }
        }
        #endregion

        #region OnClick event handlers for control buttons
        /// <summary>
        /// Opens the class-property dialog preset with the current selection; on OK it marks the
        /// class source, stores the choice and rebuilds the text while keeping any expression.
        /// </summary>
        private void m_btnClass_Click(object sender, EventArgs e)
        {
            SelectClassPropertyDlg dlg = new SelectClassPropertyDlg(m_b2d);
            DialogResult dr = DialogResult.None;
            dlg.setSelectedClass(m_sClassOrCategory);
            dlg.setSelectedProperty(m_sPropName);
            dlg.TargetClassName = this.TargetClassName;

            // An empty category also presets the target-class option, so a new field starts on the
            // target class.
            if (m_sClassOrCategory == TARGETOBJECT || string.IsNullOrEmpty(m_sClassOrCategory))
            {
                dlg.isTargetClass = true;
            }
            else
            {
                dlg.isTargetClass = false;
            }

            // The dialog is modal, so the code below runs only after it closes.
            dr = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, dlg, false);

            if (DialogResult.OK == dr)
            {
                m_btnClass.FlatStyle = FlatStyle.Standard;
                m_btnDraw.FlatStyle = FlatStyle.Flat;
                m_btnProject.FlatStyle = FlatStyle.Flat;

                // TARGETOBJECT is stored instead of a class name, so the field keeps referring to
                // whichever class is the target.
                if (dlg.isTargetClass)
                {
                    m_sClassOrCategory = TARGETOBJECT;
                }
                else
                {
                    m_sClassOrCategory = dlg.getSelectedClass();
                }
                m_sPropName = dlg.getSelectedProperty();
                AppStringTableReader strTableRdr = PlantInstance.PlantApplication.CurrentProject == null ? null : PlantInstance.PlantApplication.CurrentProject.GetStringTableReader();
                string locCategory = string.Empty;
                string locProperty = string.Empty;
                if (strTableRdr != null)
                {
                    // The category lookup uses the stored name, which may be TARGETOBJECT, while
                    // the property lookup uses the class the dialog returns.
                    strTableRdr.FindLocalizedString(m_b2d ? AppStringTableReader.StringTableType.SEEDFILE_STRINGS : AppStringTableReader.StringTableType.SEEDFILE_STRINGS_3D, m_sClassOrCategory, ref locCategory);
                    strTableRdr.FindLocalizedString(m_b2d ? AppStringTableReader.StringTableType.SEEDFILE_STRINGS : AppStringTableReader.StringTableType.SEEDFILE_STRINGS_3D, dlg.getSelectedClass(), m_sPropName, ref locProperty);
                }
                string strTemp = string.Format("{0}{1}{2}", string.IsNullOrEmpty(locCategory) ? m_sClassOrCategory : locCategory, ".", string.IsNullOrEmpty(locProperty) ? m_sPropName : locProperty);
                // The current expression is kept; a selection with expression "-A" shows as
                // "Class.Prop[-A]".
                if (string.IsNullOrEmpty(m_sExpression))
                {
                    m_tboxField.Text = strTemp;
                }
                else
                {
                    string strFormat = string.Format("{0}[{1}]", strTemp, m_sExpression);
                    m_tboxField.Text = strFormat;
                }
            }
        }

        /// <summary>
        /// Same pattern as the class handler, using the drawing-property dialog and the drawing
        /// template tables; the dialog is closed after OK.
        /// </summary>
        private void m_btnDraw_Click(object sender, EventArgs e)
        {
            SelectDrawingPropertyDlg dlg = new SelectDrawingPropertyDlg(ref m_form);
            DialogResult dr = DialogResult.None;
            dlg.setSelectedClass(m_sClassOrCategory);
            dlg.setSelectedProperty(m_sPropName);

            dr = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, dlg, false);

            if (DialogResult.OK == dr)
            {
                m_btnDraw.FlatStyle = FlatStyle.Standard;
                m_btnClass.FlatStyle = FlatStyle.Flat;
                m_btnProject.FlatStyle = FlatStyle.Flat;
                m_sClassOrCategory = dlg.getSelectedCategory();
                m_sPropName = dlg.getSelectedProperty();
                AppStringTableReader strTableRdr = PlantInstance.PlantApplication.CurrentProject == null ? null : PlantInstance.PlantApplication.CurrentProject.GetStringTableReader();
                string locCategory = string.Empty;
                string locProperty = string.Empty;
                if (strTableRdr != null)
                {
                    strTableRdr.FindLocalizedString(AppStringTableReader.StringTableType.DRAWING_TEMPLATE_STRINGS, m_sClassOrCategory, ref locCategory);
                    // Drawing properties are looked up by category and property together in the
                    // same table.
                    strTableRdr.FindLocalizedString(AppStringTableReader.StringTableType.DRAWING_TEMPLATE_STRINGS, m_sClassOrCategory, m_sPropName, ref locProperty);
                }
                string strTemp = string.Format("{0}{1}{2}", string.IsNullOrEmpty(locCategory) ? m_sClassOrCategory : locCategory, ".", string.IsNullOrEmpty(locProperty) ? m_sPropName : locProperty);

                if (string.IsNullOrEmpty(m_sExpression))
                {
                    m_tboxField.Text = strTemp;
                }
                else
                {
                    string strFormat = string.Format("{0}[{1}]", strTemp, m_sExpression);
                    m_tboxField.Text = strFormat;
                }
                dlg.Close();
            }
        }

        /// <summary>
        /// Same pattern using the project-property dialog; categories and properties come from the
        /// two general-information tables.
        /// </summary>
        private void m_btnProject_Click(object sender, EventArgs e)
        {
            SelectProjectPropertyDlg dlg = new SelectProjectPropertyDlg();
            DialogResult dr = DialogResult.None;
            dlg.setSelectedClass(m_sClassOrCategory);
            dlg.setSelectedProperty(m_sPropName);

            dr = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, dlg, false);

            if (DialogResult.OK == dr)
            {
                m_btnProject.FlatStyle = FlatStyle.Standard;
                m_btnClass.FlatStyle = FlatStyle.Flat;
                m_btnDraw.FlatStyle = FlatStyle.Flat;
                m_sClassOrCategory = dlg.getSelectedCategory();
                m_sPropName = dlg.getSelectedProperty();
                AppStringTableReader strTableRdr = PlantInstance.PlantApplication.CurrentProject == null ? null : PlantInstance.PlantApplication.CurrentProject.GetStringTableReader();
                string locCategory = string.Empty;
                string locProperty = string.Empty;
                if (strTableRdr != null)
                {
                    strTableRdr.FindLocalizedString(AppStringTableReader.StringTableType.GENERALINFORMATION_CATEGORY_STRINGS, m_sClassOrCategory, ref locCategory);
                    // The property table is looked up by property name alone, without the
                    // category.
                    strTableRdr.FindLocalizedString(AppStringTableReader.StringTableType.GENERALINFORMATION_PROPERTY_STRINGS, m_sPropName, ref locProperty);
                }
                string strTemp = string.Format("{0}{1}{2}", string.IsNullOrEmpty(locCategory) ? m_sClassOrCategory : locCategory, ".", string.IsNullOrEmpty(locProperty) ? m_sPropName : locProperty);

                if (string.IsNullOrEmpty(m_sExpression))
                {
                    m_tboxField.Text = strTemp;
                }
                else
                {
                    string strFormat = string.Format("{0}[{1}]", strTemp, m_sExpression);
                    m_tboxField.Text = strFormat;
                }
                dlg.Close();
            }
        }

        /// <summary>
        /// Delays are in milliseconds: a 1 s wait before showing, 5 s visible, and 0.5 s between
        /// tips. ShowAlways shows tips even when the form is inactive.
        /// </summary>
        private void DisplayToolTips()
        {
            ToolTip toolTip1 = new ToolTip();

            toolTip1.AutoPopDelay = 5000;
            toolTip1.InitialDelay = 1000;
            toolTip1.ReshowDelay = 500;
            toolTip1.ShowAlways = true;

            // Set up the ToolTip text for the Buttons
            toolTip1.SetToolTip(this.m_btnClass, LocalResources.IDS_PS_SELECT_CLASS_PROP);
            toolTip1.SetToolTip(this.m_btnDraw, LocalResources.IDS_PS_SELECT_DRAWING_PROP);
            toolTip1.SetToolTip(this.m_btnProject, LocalResources.IDS_PS_SELECT_PROJECT_PROP);
            toolTip1.SetToolTip(this.m_btnExpression, LocalResources.IDS_PS_DEFINE_EXPRESSION);
        }

        /// <summary>
        /// Opens the expression dialog with the current format and autogen state; on OK it
        /// localizes the source, copies the dialog results, rebuilds the text and updates the
        /// autogen label.
        /// </summary>
        private void m_btnExpression_Click(object sender, EventArgs e)
        {
            DefineExpressionDlg dlg = new DefineExpressionDlg(ref m_form, m_sExpression, m_bFormat, m_bManuallyDefinedFormat, m_bAutogenFormat, m_bAutogenProject, m_sAutogenKey);
            DialogResult dr = DialogResult.None;

            dr = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, dlg, false);

            if (DialogResult.OK == dr)
            {
                AppStringTableReader.StringTableType? sourceTypeStrTableType = null;
                AppStringTableReader strTableRdr = PlantInstance.PlantApplication.CurrentProject == null ? null : PlantInstance.PlantApplication.CurrentProject.GetStringTableReader();
                string locSource = string.Empty;
                string locElement = string.Empty;
                if (strTableRdr != null)
                {
                    // The source comes from the button styles, so it follows the last OK in any
                    // handler, or the last setData.
                    switch (TagFieldSource())
                    {
                        case FormatSource.eFormatSourceClass:
                            sourceTypeStrTableType = m_b2d ? AppStringTableReader.StringTableType.SEEDFILE_STRINGS : AppStringTableReader.StringTableType.SEEDFILE_STRINGS_3D;
                            // For a class source the property is looked up under TargetClassName,
                            // not under the stored category.
                            strTableRdr.FindLocalizedString((AppStringTableReader.StringTableType)sourceTypeStrTableType, this.TargetClassName, m_sPropName, ref locElement);
                            break;
                        case FormatSource.eFormatSourcePIDDrawingObjectAttributes:
                            sourceTypeStrTableType = AppStringTableReader.StringTableType.DRAWING_TEMPLATE_STRINGS;
                            strTableRdr.FindLocalizedString((AppStringTableReader.StringTableType)sourceTypeStrTableType, m_sClassOrCategory, m_sPropName, ref locElement);
                            break;
                        case FormatSource.eFormatSourcePIDDrawingGeneralInformationProperties:
                            // Only the category table is recorded here; the property was already
                            // looked up in its own table.
                            sourceTypeStrTableType = AppStringTableReader.StringTableType.GENERALINFORMATION_CATEGORY_STRINGS;
                            strTableRdr.FindLocalizedString(AppStringTableReader.StringTableType.GENERALINFORMATION_PROPERTY_STRINGS, m_sPropName, ref locElement);
                            break;
                        case FormatSource.eFormatSourceManual:
                            break;
                    }
                    // Manual leaves the table type null, so no category lookup happens and the raw
                    // name is used.
                    if (sourceTypeStrTableType != null)
                    {
                        strTableRdr.FindLocalizedString((AppStringTableReader.StringTableType)sourceTypeStrTableType, m_sClassOrCategory, ref locSource);
                    }
                }
                // The expression button is marked active even when the dialog returns an empty
                // expression.
                m_btnExpression.FlatStyle = FlatStyle.Standard;
                m_sExpression = dlg.ResultString;
                m_bFormat = dlg.m_bFormat;
                m_bManuallyDefinedFormat = dlg.m_bManuallyDefinedFormat;
                m_bAutogenFormat = dlg.m_bAutogenFormat;
                m_bAutogenProject = dlg.m_bAutogenProject;
                m_sAutogenKey = dlg.m_sAutogenKey;
                m_bOptionalFormat = false;

                string strTemp = string.Format("{0}{1}{2}", string.IsNullOrEmpty(locSource) ? m_sClassOrCategory : locSource, ".", string.IsNullOrEmpty(locElement) ? m_sPropName : locElement);

                // If the source is not available, simply update the text box with the expression
                if (string.IsNullOrEmpty(m_sClassOrCategory))
                {
                    m_tboxField.Text = m_sExpression;
                }
                // Otherwise, format the right side of the text box so that the source will still be displayed to the user.
                else
                {
                    string strFormat = string.Format("{0}[{1}]", strTemp, m_sExpression);
                    m_tboxField.Text = strFormat;
                }

                // The label is touched only when IndexControl is inside the panel's control list;
                // when autogen is off it is cleared.
                if (IndexControl < ExpressionPanel.Controls.Count)
                {
                    if (!m_bAutogenFormat)
                    {
                        ((Label)ExpressionPanel.Controls[IndexControl]).Text = "";
                    }
                    else
                    {
                        // Display Autogen Expression Info
                        Label CurrentFieldLabel = ExpressionPanel.Controls[IndexControl] as Label;

                        string sExpressionTemp = "";

                        // Get Property Value and increment of Autogen Property with Key of m_sAutogenKey
                        int lastValue = 0;
                        int increment = 0;
                        Autodesk.ProcessPower.ProjectManager.Project CurrentProperties = null;
                        if (m_b2d)
                        {
                            CurrentProperties = PlantInstance.PlantApplication.ProjectPart("PnId");
                        }
                        else
                        {
                            CurrentProperties = PlantInstance.PlantApplication.ProjectPart("Piping");
                        }

                        if (CurrentProperties == null || !CurrentProperties.Isloaded())
                        {
                            MessageBox.Show(this, String.Format(Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_PS_FAILED_TO_LOAD_PROJECT_0, CurrentProperties == null ? string.Empty : CurrentProperties.ProjectXmlFile), Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // Returning here leaves the label as it was, but the fields and the
                            // text box were already updated above.
                            return;
                        }

                        if (m_bAutogenProject)
                        {
                            sExpressionTemp = LocalResources.IDS_PS_PROJECTFIELD_YES;
                            CurrentProperties.GetProjectAutogenPropertyValue(m_sAutogenKey, ref lastValue, ref increment);
                            CurrentFieldLabel.Text = sExpressionTemp + m_sAutogenKey +
                                LocalResources.IDS_PS_LASTUSEDVALUE_COLON + lastValue.ToString() +
                                LocalResources.IDS_PS_INCREMENT_COLON + increment.ToString();
                        }
                        else
                        {
                            sExpressionTemp = LocalResources.IDS_PS_DRAWINGFIELD_YES;

                            CurrentFieldLabel.Text = sExpressionTemp + m_sAutogenKey;
                        }
                    }
                }
            }
        }
        #endregion

        private void m_checkBoxUnique_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Adds this control's Left in its parent to the text box's Left inside this control,
        /// giving the text box's X in the parent's coordinates.
        /// </summary>
        public int getDistance()
        {
            return m_tboxField.Left + this.Left;
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Child components are disposed only when called with disposing true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and texts come from the resource file through ApplyResources. The field text box
        /// is read-only, so only setData and the button handlers change its text. Each button's
        /// Click event is wired to its handler here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldsForTagUserControl));
            this.m_tboxDelimiter = new System.Windows.Forms.MaskedTextBox();
            this.m_tboxField = new System.Windows.Forms.TextBox();
            this.m_btnExpression = new System.Windows.Forms.Button();
            this.m_btnProject = new System.Windows.Forms.Button();
            this.m_btnDraw = new System.Windows.Forms.Button();
            this.m_btnClass = new System.Windows.Forms.Button();
            this.m_checkBoxUnique = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_tboxDelimiter
            // 
            resources.ApplyResources(this.m_tboxDelimiter, "m_tboxDelimiter");
            this.m_tboxDelimiter.Name = "m_tboxDelimiter";
            // 
            // m_tboxField
            // 
            resources.ApplyResources(this.m_tboxField, "m_tboxField");
            this.m_tboxField.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.m_tboxField.Name = "m_tboxField";
            this.m_tboxField.ReadOnly = true;
            // 
            // m_btnExpression
            // 
            resources.ApplyResources(this.m_btnExpression, "m_btnExpression");
            this.m_btnExpression.Name = "m_btnExpression";
            this.m_btnExpression.UseVisualStyleBackColor = true;
            this.m_btnExpression.Click += new System.EventHandler(this.m_btnExpression_Click);
            // 
            // m_btnProject
            // 
            resources.ApplyResources(this.m_btnProject, "m_btnProject");
            this.m_btnProject.Name = "m_btnProject";
            this.m_btnProject.UseVisualStyleBackColor = true;
            this.m_btnProject.Click += new System.EventHandler(this.m_btnProject_Click);
            // 
            // m_btnDraw
            // 
            resources.ApplyResources(this.m_btnDraw, "m_btnDraw");
            this.m_btnDraw.Name = "m_btnDraw";
            this.m_btnDraw.UseVisualStyleBackColor = true;
            this.m_btnDraw.Click += new System.EventHandler(this.m_btnDraw_Click);
            // 
            // m_btnClass
            // 
            resources.ApplyResources(this.m_btnClass, "m_btnClass");
            this.m_btnClass.Name = "m_btnClass";
            this.m_btnClass.UseVisualStyleBackColor = true;
            this.m_btnClass.Click += new System.EventHandler(this.m_btnClass_Click);
            // 
            // m_checkBoxUnique
            // 
            resources.ApplyResources(this.m_checkBoxUnique, "m_checkBoxUnique");
            this.m_checkBoxUnique.Name = "m_checkBoxUnique";
            this.m_checkBoxUnique.UseVisualStyleBackColor = true;
            // 
            // FieldsForTagUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_checkBoxUnique);
            this.Controls.Add(this.m_tboxDelimiter);
            this.Controls.Add(this.m_tboxField);
            this.Controls.Add(this.m_btnExpression);
            this.Controls.Add(this.m_btnProject);
            this.Controls.Add(this.m_btnDraw);
            this.Controls.Add(this.m_btnClass);
            this.Name = "FieldsForTagUserControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
