/*
 * A settings panel for line behaviour in the project settings dialog: crossing style (gap or
 * loop), gap width, standoff distance, gap symbol style, vertex grip mode, auto corner and
 * maintain inline. Initialize reads the parent dialog's project XML and finds or creates its
 * GeneralSettings element. For each missing or unparsable attribute it takes a registry value or a
 * default and writes that back into the element, then copies the loaded values into the controls.
 * Event handlers write later edits into the same element. The radio buttons, text boxes and gap
 * symbol list first take a project lock; vertex grip, maintain inline and auto corner do not, and
 * auto corner writes an AutoCAD system variable instead of XML. Initialize must run after the
 * control is placed on an EditProjectSettingsDlg, because it casts ParentForm and reads that
 * form's project document.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.ProjectManager;
using Microsoft.Win32;
using System.Collections.Generic;
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using Autodesk.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class LineSettingsUserControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Name of the AutoCAD system variable that GetSetIsLineOrtho reads and the auto-corner
        /// checkbox writes; it is never stored in the project XML.
        /// </summary>
        private static string SLINEORTHO = "SLINEORTHO";
        private static string VertexGripAtrName = "vertexGrip";
        private static string MaintainInlineAtrName = "maintainInline";
        /// <summary>
        /// Registry value name read when the vertexGrip attribute is absent, and the environment
        /// name written whenever the vertex grip selection changes.
        /// </summary>
        private static string VGripsRegkey = "VGrips";

        #region Member Variable
        /// <summary>
        /// Set by Initialize from ParentForm; it stays null until then, so LoadFromXml and
        /// TryGetXmlLock depend on Initialize having run.
        /// </summary>
        EditProjectSettingsDlg m_form = null;
        /// <summary>
        /// True means crossings are drawn as a gap, false means a loop; mirrors the "gap" attribute
        /// and guards the radio handlers against acting twice.
        /// </summary>
        private bool m_bGap = true;
        /// <summary>
        /// Last accepted gap width. LoadFromXml overwrites it, and the Enter handler refreshes it
        /// so that Validating can restore this text on rejection.
        /// </summary>
        private double m_dGapWidth = 0;
        /// <summary>
        /// Index 0 to 2 into the vertex grip combo box, matching the values written to XML and to
        /// the environment.
        /// </summary>
        private int m_vertextGripIndex = 0;
        private double m_dStandoffDistance = 1;
        /// <summary>
        /// Loaded from the system variable rather than from XML.
        /// </summary>
        private bool m_bLineOrtho = true;
        private bool m_bMaintainInline = false;
        /// <summary>
        /// The /Project/GeneralSettings element that every handler writes into; it lives in the
        /// dialog's document, so the edits are saved only through that dialog.
        /// </summary>
        private System.Xml.XmlElement m_GeneralSettingsNode = null;
        /// <summary>
        /// Stays false while Initialize pushes values into the controls, so change handlers fired
        /// by those assignments cannot take the project lock; set to true only as the last step of
        /// Initialize.
        /// </summary>
        private bool m_bInitializationDone = false;
        #endregion

        public LineSettingsUserControl()
        {
            InitializeComponent();
            this.EnableDefaultAutoScale();
        } // LineSettings C'Tor

        /// <summary>
        /// Loads settings from XML into the fields, then copies the fields into the controls, which
        /// fires their change handlers.
        /// </summary>
        public void Initialize()
        {
            // The cast throws if the parent form is not an EditProjectSettingsDlg.
            m_form = (EditProjectSettingsDlg)this.ParentForm;
            m_bInitializationDone = false;
            m_comboBoxGap.DisplayMember = "DisplayName";
            m_comboBoxGap.ValueMember = "Value";
            // Must come before the control assignments below, because it fills the member fields
            // and the gap combo box items that they use.
            LoadFromXml();
            m_radioGap.Checked = m_bGap;
            m_radioLoop.Checked = !m_bGap;
            m_textBoxStandoff.Text = m_dStandoffDistance.ToString();
            m_textBoxWidth.Text = m_dGapWidth.ToString();
            m_comboBoxVgrip.SelectedIndex = m_vertextGripIndex;
            m_checkBoxAutoCorner.Checked = m_bLineOrtho;
            m_checkBoxMaintainInline.Checked = m_bMaintainInline;
            m_comboBoxVgrip.SelectedIndex = m_vertextGripIndex;
            m_pictureGap.EnableAutoScaleImage(this);
            m_pictureBoxVgrip.EnableAutoScaleImage(this);
            m_pictureGapSymbol.EnableAutoScaleImage(this);
            m_pictureLoop.EnableAutoScaleImage(this);
            m_pictureStandoffHorz.EnableAutoScaleImage(this);
            // From this point the lock-checking handlers treat changes as user edits.
            m_bInitializationDone = true;
        }
        /// <summary>
        /// Passes the DPI scale factor on to OnScaleControl after the base class has scaled the
        /// layout.
        /// </summary>
        protected override void ScaleControl(System.Drawing.SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            this.OnScaleControl(factor);
        }
        #region "Utility functions"
        /// <summary>
        /// The short-circuit means the dialog is never asked for the lock during Initialize; when
        /// the lock is refused, callers undo the control change.
        /// </summary>
        private bool TryGetXmlLock()
        {
            if (m_bInitializationDone && EditProjectSettingsDlg.AcquireProjectLock(m_form))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resolves a flag in this order: XML attribute, then registry value, then bDefault, and
        /// writes the result into XML so that the next load finds it there. Any attribute text
        /// other than "false" (case ignored) counts as true. Example: the maintainInline attribute
        /// is absent, bDefault is false, and the registry holds "1", so the method returns true and
        /// writes "true". With no settings node it returns true whatever bDefault is.
        /// </summary>
        private bool GetSetBoolValue(string atrName, string regKey, bool bDefault)
        {
            if (m_GeneralSettingsNode == null)
            {
                return true;
            }

            // look for xml, if dont find look for registry, if not found use defatult and save the state in xml
            bool isEnabled = true;
            if (m_GeneralSettingsNode.HasAttribute(atrName))
            {
                if (string.Compare(m_GeneralSettingsNode.Attributes.GetNamedItem(atrName).Value, "false", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    isEnabled = false;
                }
            }
            else
            {
                string isEnabledStr = "false";
                isEnabled = false;
                // An empty registry name skips the registry and uses bDefault directly; the "gap"
                // flag is read this way.
                if (string.IsNullOrEmpty(regKey))
                {
                    if (bDefault)
                    {
                        isEnabledStr = "true";
                        isEnabled = true;
                    }
                }
                else
                {
                    string defStr = "0";
                    if (bDefault)
                    {
                        defStr = "1";
                    }
                    // The registry default is "1" or "0" from bDefault, so a missing value gives
                    // the default. Only the exact string "1" turns the flag on; a missing key
                    // makes GetValue return null, which compares as false.
                    if (string.Compare((string)Registry.GetValue(ConstStrings.USER_FIXED_PROFILE_REG_KEY_LOCATION, regKey, defStr), "1", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        isEnabledStr = "true";
                        isEnabled = true;
                    }
                }
                // Writes the resolved value so later loads take the XML branch.
                m_GeneralSettingsNode.SetAttribute(atrName, isEnabledStr);
            }

            return isEnabled;
        }

        /// <summary>
        /// Fills the gap symbol combo box with a leading empty entry, then one entry per style of
        /// class "Gap". Each entry shows the project's localized name where one is found, otherwise
        /// the raw style name. It then selects the entry that matches the saved gapSymbolName
        /// attribute, or the empty entry.
        /// </summary>
        private void GetGapStyleValues()
        {
            //add empty
            m_comboBoxGap.Items.Clear();
            // The empty entry stands for "no symbol" and is the fallback selection when the saved
            // name is missing or unknown.
            m_comboBoxGap.Items.Add(string.Empty);

            //get cnstring from user profile
            StringCollection gapStyles = null;
            StringCollection classNames = new StringCollection();
            classNames.Add("Gap");
            if (StyleUtil.GetStylesForClassName(out gapStyles, classNames, StyleType.kForStyle, true))
            {
                PlantProject curProject = PlantInstance.PlantApplication.CurrentProject;
                Common.AppStringTableReader stReader = null;
                if (curProject != null)
                {
                    stReader = curProject.GetStringTableReader();
                }
                //translate the cnsring for every class one by one
                foreach (string cnstring in gapStyles)
                {
                    string translateString = null;
                    if (!string.IsNullOrEmpty(cnstring))
                    {
                        // With no current project, or no translation in its string table, the raw
                        // style name is shown.
                        if (stReader == null || !stReader.FindLocalizedString(Common.AppStringTableReader.StringTableType.CNSTRINGID, cnstring, ref translateString))
                        {
                            translateString = cnstring;
                        }
                        // Empty style names are skipped, so the leading entry is the only empty
                        // one.
                        m_comboBoxGap.Items.Add(new ListControlItem(cnstring, translateString));
                    }
                }
            }

            //get the selected gap symbol.
            if (this.m_GeneralSettingsNode == null)
            {
                return;
            }
            System.Xml.XmlNode gapSymbolNode = this.m_GeneralSettingsNode.Attributes.GetNamedItem("gapSymbolName");
            if (gapSymbolNode != null)
            {
                //xml is not null
                string symbolName = gapSymbolNode.Value;

                //check whether this exist in list
                bool bExist = false;
                for (int i = 0; i < m_comboBoxGap.Items.Count; i++)
                {
                    // Matches on each item's ToString, ignoring case; the first match wins.
                    if (string.Compare(m_comboBoxGap.Items[i].ToString(), symbolName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_comboBoxGap.SelectedIndex = i;
                        bExist = true;
                        break;
                    }
                }
                if (!bExist)
                {
                    //if not exist select empty
                    m_comboBoxGap.SelectedItem = string.Empty;
                }
            }
            else
            {
                m_comboBoxGap.SelectedItem = string.Empty;

            }
        }

        /// <summary>
        /// Resolves the vertex grip mode from the XML attribute, or from the registry when the
        /// attribute is absent, and writes the result back. An unparsable attribute becomes 0 and
        /// is rewritten. A registry value of "1" or "2" gives that number; any other value gives 0.
        /// Example: no attribute and registry "2" returns 2 and writes "2".
        /// </summary>
        private int GetSetCurrentVertexGripValue()
        {
            if (m_GeneralSettingsNode == null)
            {
                return 0;
            }

            // look for xml, if dont find look for registry, if not found use defatult and save the state in xml
            int gripValue = 0;
            int defVal = 0;
            string grips = string.Empty;
            if (m_GeneralSettingsNode.HasAttribute(VertexGripAtrName))
            {
                if (!int.TryParse(m_GeneralSettingsNode.Attributes.GetNamedItem(VertexGripAtrName).Value, out gripValue))
                {
                    gripValue = defVal;
                    m_GeneralSettingsNode.SetAttribute(VertexGripAtrName, gripValue.ToString());
                }
            }
            else
            {
                grips = (string)Registry.GetValue(ConstStrings.USER_FIXED_PROFILE_REG_KEY_LOCATION, VGripsRegkey, "0");
                if (string.Compare(grips, "1", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    gripValue = 1;
                }
                else if (string.Compare(grips, "2", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    gripValue = 2;
                }
                else
                {
                    gripValue = 0;
                }
                m_GeneralSettingsNode.SetAttribute(VertexGripAtrName, gripValue.ToString());
            }

            return gripValue;
        }

        /// <summary>
        /// The system variable is read as a short; any positive value counts as enabled.
        /// </summary>
        private bool GetSetIsLineOrtho()
        {
            bool isEnabled = ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(LineSettingsUserControl.SLINEORTHO)) > 0;

            return isEnabled;
        }

        /// <summary>
        /// Locates or creates the GeneralSettings element, then resolves each setting through the
        /// get-and-set helpers, which also add any missing attributes to the document.
        /// </summary>
        private void LoadFromXml()
        {
            //get general settings node
            string path = string.Format("/Project/{0}", "GeneralSettings");
            // XPath /Project/GeneralSettings, taken from the parent dialog's loaded project
            // document.
            m_GeneralSettingsNode = (System.Xml.XmlElement)this.m_form.m_docProject.SelectSingleNode(path);
            if (m_GeneralSettingsNode == null)
            {
                // When absent, a new element is appended under the document root, so the defaults
                // written below get saved with the project.
                m_GeneralSettingsNode = this.m_form.m_docProject.CreateElement("GeneralSettings");
                this.m_form.m_docProject.DocumentElement.AppendChild(m_GeneralSettingsNode);
            }

            if (m_GeneralSettingsNode == null)
                return;

            //get the gap state
            m_bGap = GetSetBoolValue("gap", string.Empty, true);
            //gap width
            GetSetValue(m_GeneralSettingsNode, "gapWidth", out m_dGapWidth, 0);

            //standoff distance
            GetSetValue(m_GeneralSettingsNode, "standoffDistance", out m_dStandoffDistance, 1);

            //grap gap list
            GetGapStyleValues();

            //vgrip
            m_vertextGripIndex = GetSetCurrentVertexGripValue();

            //auto corner
            m_bLineOrtho = GetSetIsLineOrtho();

            //maintain inline
            m_bMaintainInline = GetSetBoolValue(LineSettingsUserControl.MaintainInlineAtrName, "MaintainInlineConnection", false);
        }

        /// <summary>
        /// Sets value to defaultValue, then replaces it with the parsed attribute. An absent or
        /// unparsable attribute is rewritten with the default. Example: standoffDistance "abc"
        /// yields 1 and rewrites the attribute as "1". Parsing and formatting use the current
        /// culture.
        /// </summary>
        private void GetSetValue(System.Xml.XmlElement node, string att, out double value, double defaultValue)
        {
            value = defaultValue;

            if (node == null)
            {
                return;
            }

            if (node.HasAttribute(att))
            {
                if (!double.TryParse(node.Attributes.GetNamedItem(att).Value, out value))
                {
                    value = defaultValue;
                    node.SetAttribute(att, value.ToString());
                }
            }
            else
            {
                node.SetAttribute(att, value.ToString());
            }
        }
        #endregion

        #region "Events"
        /// <summary>
        /// Acts only when this button becomes checked while the stored state is loop, so the paired
        /// assignments below do not loop back. If the lock is refused after Initialize, gap is
        /// unchecked and loop rechecked; the loop handler then sees m_bGap false and does nothing.
        /// </summary>
        private void m_radioGap_CheckedChanged(object sender, System.EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null && rb.Checked && !m_bGap)
            {
                if (TryGetXmlLock())
                {
                    m_bGap = this.m_radioGap.Checked;
                    this.m_GeneralSettingsNode.SetAttribute("gap", this.m_bGap ? "true" : "false");
                }
                else
                {
                    m_radioGap.Checked = !m_bInitializationDone;
                    m_radioLoop.Checked = !m_radioGap.Checked;
                }
            }
        }// m_radioGap_CheckedChanged

        /// <summary>
        /// Mirror of the gap handler: it acts only when loop becomes checked while the stored state
        /// is gap, and reverts the pair if the lock is refused.
        /// </summary>
        private void m_radioLoop_CheckedChanged(object sender, System.EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null && rb.Checked && m_bGap)
            {
                if (TryGetXmlLock())
                {
                    m_bGap = !this.m_radioLoop.Checked;
                    this.m_GeneralSettingsNode.SetAttribute("gap", this.m_bGap ? "true" : "false");
                }
                else
                {
                    m_radioLoop.Checked = !m_bInitializationDone;
                    m_radioGap.Checked = !m_radioLoop.Checked;
                }
            }
        }// m_radioLoop_CheckedChanged

        /// <summary>
        /// Runs only when the text differs from the stored width's string form. Setting e.Cancel
        /// keeps focus in the box after the text has been reverted, either because Validate
        /// rejected the input or because the lock was refused.
        /// </summary>
        private void m_textBoxWidth_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (string.Compare(this.m_textBoxWidth.Text, this.m_dGapWidth.ToString(), StringComparison.Ordinal) != 0)
            {
                if (TryGetXmlLock())
                {
                    if (!Validate((TextBox)sender, 0, 1.0F, m_dGapWidth, "gapWidth"))
                    {
                        m_textBoxWidth.Text = m_dGapWidth.ToString();
                        e.Cancel = true;
                    }
                }
                else
                {
                    m_textBoxWidth.Text = m_dGapWidth.ToString();
                    e.Cancel = true;
                }
            }
        }// m_textBoxWidth_Validating

        /// <summary>
        /// Same flow as the width handler, applied to the standoff distance and its attribute.
        /// </summary>
        private void m_textBoxStandoff_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (string.Compare(this.m_textBoxStandoff.Text, this.m_dStandoffDistance.ToString(),StringComparison.Ordinal) != 0)
            {
                if (TryGetXmlLock())
                {
                    if (!Validate((TextBox)sender, 0, 1.0F, m_dStandoffDistance, "standoffDistance"))
                    {
                        m_textBoxStandoff.Text = m_dStandoffDistance.ToString();
                        e.Cancel = true;
                    }
                }
                else
                {
                    m_textBoxStandoff.Text = m_dStandoffDistance.ToString();
                    e.Cancel = true;
                }
            }
        }// m_textBoxStandoff_Validating

        /// <summary>
        /// Accepts the input when it parses and is not below minVale, and then stores the raw text,
        /// not a reformatted number. Otherwise it restores defaultValue's text, selects it and
        /// refocuses the box. Example: "-2" shows the negative-value message and is reset; "0.5" is
        /// stored as "0.5". Empty or unparsable text is reset without a message.
        /// </summary>
        private bool Validate(TextBox textbox, float minVale, float maxVale, double defaultValue, string attName)
        {
            string inputString = textbox.Text;
            double inputValue;
            //validate that it is a non-negative value
            if (!string.IsNullOrEmpty(inputString) && double.TryParse(inputString, out inputValue))
            {
                if (inputValue.CompareTo((double)minVale) < 0)
                {
                    MessageBox.Show(Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_PS_VALUE_NEGATIVE, Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_PS_DIG_TITLE_INVALID_VALUE);
                }
                else
                {
                    m_GeneralSettingsNode.SetAttribute(attName, textbox.Text);
                    return true;
                }
            }
            textbox.Text = defaultValue.ToString();
            textbox.SelectAll();
            textbox.Focus();
            return false;
        }// Validate

        /// <summary>
        /// Writes the selected style name only when the lock is granted, so the selection restored
        /// during Initialize is not written back.
        /// </summary>
        private void m_comboBoxGap_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (TryGetXmlLock())
            {
                m_GeneralSettingsNode.SetAttribute("gapSymbolName", m_comboBoxGap.SelectedItem.ToString());
            }
        }// m_comboBoxGap_SelectedIndexChanged

        /// <summary>
        /// Writes the mode to XML and to the VGrips environment setting, and swaps the preview
        /// image. Any index other than 1 or 2, including -1, is treated as 0. There is no lock
        /// check, so this also runs when Initialize sets the index.
        /// </summary>
        private void m_comboBoxVgrip_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_comboBoxVgrip.SelectedIndex == 1)
            {
                m_GeneralSettingsNode.SetAttribute(LineSettingsUserControl.VertexGripAtrName, "1");
                CommonUIUtils.acedSetEnv(VGripsRegkey, "1");
                m_pictureBoxVgrip.Image = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.vgirp1;
            }
            else if (m_comboBoxVgrip.SelectedIndex == 2)
            {
                m_GeneralSettingsNode.SetAttribute(LineSettingsUserControl.VertexGripAtrName, "2");
                CommonUIUtils.acedSetEnv(VGripsRegkey, "2");
                m_pictureBoxVgrip.Image = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.vgirp2;
            }
            else
            {
                m_GeneralSettingsNode.SetAttribute(LineSettingsUserControl.VertexGripAtrName, "0");
                CommonUIUtils.acedSetEnv(VGripsRegkey, "0");
                m_pictureBoxVgrip.Image = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.vgirp0;
            }
        }// m_comboBoxVgrip_SelectedIndexChanged
        /// <summary>
        /// Any exception from setting the system variable is swallowed, and the checkbox keeps the
        /// state the user gave it.
        /// </summary>
        private void m_checkBoxAutoCorner_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (this.m_checkBoxAutoCorner.Checked)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(LineSettingsUserControl.SLINEORTHO, 1);
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(LineSettingsUserControl.SLINEORTHO, 0);
                }
            }
            catch
            {

            }
        }// m_checkBoxAutoCorner_CheckedChanged
        /// <summary>
        /// Writes without a lock check, so the value set by Initialize is also written back into
        /// the element.
        /// </summary>
        private void m_checkBoxMaintainInline_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.m_checkBoxMaintainInline.Checked)
            {
                this.m_GeneralSettingsNode.SetAttribute(LineSettingsUserControl.MaintainInlineAtrName, "true");
            }
            else
            {
                this.m_GeneralSettingsNode.SetAttribute(LineSettingsUserControl.MaintainInlineAtrName, "false");
            }
        }// m_checkBoxMaintainInline_CheckedChanged
        /// <summary>
        /// Records the current text as the baseline that Validating compares against and reverts
        /// to; text that fails to parse sets the field to 0, which is TryParse's output on failure.
        /// </summary>
        private void m_textBoxWidth_Enter(object sender, System.EventArgs e)
        {
            double.TryParse(this.m_textBoxWidth.Text.Trim(), out m_dGapWidth);
        }// m_textBoxWidth_Enter

        private void m_textBoxStandoff_Enter(object sender, System.EventArgs e)
        {
            double.TryParse(this.m_textBoxStandoff.Text.Trim(), out m_dStandoffDistance);
        }// m_textBoxStandoff_Enter
        #endregion

        #region Dispose form
        /// <summary>
        /// Disposes the designer component container before the base class disposes the child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LineSettingsUserControl));
            this.m_groupBoxMain = new System.Windows.Forms.GroupBox();
            this.m_checkBoxMaintainInline = new System.Windows.Forms.CheckBox();
            this.m_checkBoxAutoCorner = new System.Windows.Forms.CheckBox();
            this.m_groupBoxVgrip = new System.Windows.Forms.GroupBox();
            this.m_pictureBoxVgrip = new System.Windows.Forms.PictureBox();
            this.m_comboBoxVgrip = new System.Windows.Forms.ComboBox();
            this.m_StaticGripSettings = new System.Windows.Forms.Label();
            this.m_groupBoxStandoff = new System.Windows.Forms.GroupBox();
            this.m_pictureStandoffHorz = new System.Windows.Forms.PictureBox();
            this.m_textBoxStandoff = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_groupBoxGapSymbol = new System.Windows.Forms.GroupBox();
            this.m_comboBoxGap = new System.Windows.Forms.ComboBox();
            this.m_labelSymbol = new System.Windows.Forms.Label();
            this.m_pictureGapSymbol = new System.Windows.Forms.PictureBox();
            this.m_groupBoxLineCross = new System.Windows.Forms.GroupBox();
            this.m_textBoxWidth = new System.Windows.Forms.TextBox();
            this.m_labelGapWidth = new System.Windows.Forms.Label();
            this.m_pictureLoop = new System.Windows.Forms.PictureBox();
            this.m_pictureGap = new System.Windows.Forms.PictureBox();
            this.m_radioLoop = new System.Windows.Forms.RadioButton();
            this.m_radioGap = new System.Windows.Forms.RadioButton();
            this.m_groupBoxMain.SuspendLayout();
            this.m_groupBoxVgrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxVgrip)).BeginInit();
            this.m_groupBoxStandoff.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureStandoffHorz)).BeginInit();
            this.m_groupBoxGapSymbol.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureGapSymbol)).BeginInit();
            this.m_groupBoxLineCross.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureLoop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureGap)).BeginInit();
            this.SuspendLayout();
            // 
            // m_groupBoxMain
            // 
            resources.ApplyResources(this.m_groupBoxMain, "m_groupBoxMain");
            this.m_groupBoxMain.Controls.Add(this.m_checkBoxMaintainInline);
            this.m_groupBoxMain.Controls.Add(this.m_checkBoxAutoCorner);
            this.m_groupBoxMain.Controls.Add(this.m_groupBoxVgrip);
            this.m_groupBoxMain.Controls.Add(this.m_groupBoxStandoff);
            this.m_groupBoxMain.Controls.Add(this.m_groupBoxGapSymbol);
            this.m_groupBoxMain.Controls.Add(this.m_groupBoxLineCross);
            this.m_groupBoxMain.Name = "m_groupBoxMain";
            this.m_groupBoxMain.TabStop = false;
            // 
            // m_checkBoxMaintainInline
            // 
            resources.ApplyResources(this.m_checkBoxMaintainInline, "m_checkBoxMaintainInline");
            this.m_checkBoxMaintainInline.Name = "m_checkBoxMaintainInline";
            this.m_checkBoxMaintainInline.UseVisualStyleBackColor = true;
            this.m_checkBoxMaintainInline.CheckedChanged += new System.EventHandler(this.m_checkBoxMaintainInline_CheckedChanged);
            // 
            // m_checkBoxAutoCorner
            // 
            resources.ApplyResources(this.m_checkBoxAutoCorner, "m_checkBoxAutoCorner");
            this.m_checkBoxAutoCorner.Name = "m_checkBoxAutoCorner";
            this.m_checkBoxAutoCorner.UseVisualStyleBackColor = true;
            this.m_checkBoxAutoCorner.CheckedChanged += new System.EventHandler(this.m_checkBoxAutoCorner_CheckedChanged);
            // 
            // m_groupBoxVgrip
            // 
            resources.ApplyResources(this.m_groupBoxVgrip, "m_groupBoxVgrip");
            this.m_groupBoxVgrip.Controls.Add(this.m_pictureBoxVgrip);
            this.m_groupBoxVgrip.Controls.Add(this.m_comboBoxVgrip);
            this.m_groupBoxVgrip.Controls.Add(this.m_StaticGripSettings);
            this.m_groupBoxVgrip.Name = "m_groupBoxVgrip";
            this.m_groupBoxVgrip.TabStop = false;
            // 
            // m_pictureBoxVgrip
            // 
            this.m_pictureBoxVgrip.Image = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.vgirp0;
            this.m_pictureBoxVgrip.InitialImage = ((System.Drawing.Image)(Autodesk.ProcessPower.ProjectManagerUI.LocalResources.vgirp0));
            resources.ApplyResources(this.m_pictureBoxVgrip, "m_pictureBoxVgrip");
            this.m_pictureBoxVgrip.Name = "m_pictureBoxVgrip";
            this.m_pictureBoxVgrip.TabStop = false;
            // 
            // m_comboBoxVgrip
            // 
            resources.ApplyResources(this.m_comboBoxVgrip, "m_comboBoxVgrip");
            this.m_comboBoxVgrip.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBoxVgrip.FormattingEnabled = true;
            this.m_comboBoxVgrip.Items.AddRange(new object[] {
            resources.GetString("m_comboBoxVgrip.Items"),
            resources.GetString("m_comboBoxVgrip.Items1"),
            resources.GetString("m_comboBoxVgrip.Items2")});
            this.m_comboBoxVgrip.Name = "m_comboBoxVgrip";
            this.m_comboBoxVgrip.SelectedIndexChanged += new System.EventHandler(this.m_comboBoxVgrip_SelectedIndexChanged);
            // 
            // m_StaticGripSettings
            // 
            resources.ApplyResources(this.m_StaticGripSettings, "m_StaticGripSettings");
            this.m_StaticGripSettings.Name = "m_StaticGripSettings";
            // 
            // m_groupBoxStandoff
            // 
            resources.ApplyResources(this.m_groupBoxStandoff, "m_groupBoxStandoff");
            this.m_groupBoxStandoff.Controls.Add(this.m_pictureStandoffHorz);
            this.m_groupBoxStandoff.Controls.Add(this.m_textBoxStandoff);
            this.m_groupBoxStandoff.Controls.Add(this.label1);
            this.m_groupBoxStandoff.Name = "m_groupBoxStandoff";
            this.m_groupBoxStandoff.TabStop = false;
            // 
            // m_pictureStandoffHorz
            // 
            this.m_pictureStandoffHorz.Image = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.standoff_distance;
            resources.ApplyResources(this.m_pictureStandoffHorz, "m_pictureStandoffHorz");
            this.m_pictureStandoffHorz.Name = "m_pictureStandoffHorz";
            this.m_pictureStandoffHorz.TabStop = false;
            // 
            // m_textBoxStandoff
            // 
            resources.ApplyResources(this.m_textBoxStandoff, "m_textBoxStandoff");
            this.m_textBoxStandoff.Name = "m_textBoxStandoff";
            this.m_textBoxStandoff.Enter += new System.EventHandler(this.m_textBoxStandoff_Enter);
            this.m_textBoxStandoff.Validating += new System.ComponentModel.CancelEventHandler(this.m_textBoxStandoff_Validating);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_groupBoxGapSymbol
            // 
            resources.ApplyResources(this.m_groupBoxGapSymbol, "m_groupBoxGapSymbol");
            this.m_groupBoxGapSymbol.Controls.Add(this.m_comboBoxGap);
            this.m_groupBoxGapSymbol.Controls.Add(this.m_labelSymbol);
            this.m_groupBoxGapSymbol.Controls.Add(this.m_pictureGapSymbol);
            this.m_groupBoxGapSymbol.Name = "m_groupBoxGapSymbol";
            this.m_groupBoxGapSymbol.TabStop = false;
            // 
            // m_comboBoxGap
            // 
            resources.ApplyResources(this.m_comboBoxGap, "m_comboBoxGap");
            this.m_comboBoxGap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBoxGap.FormattingEnabled = true;
            this.m_comboBoxGap.Name = "m_comboBoxGap";
            this.m_comboBoxGap.SelectedIndexChanged += new System.EventHandler(this.m_comboBoxGap_SelectedIndexChanged);
            // 
            // m_labelSymbol
            // 
            resources.ApplyResources(this.m_labelSymbol, "m_labelSymbol");
            this.m_labelSymbol.Name = "m_labelSymbol";
            // 
            // m_pictureGapSymbol
            // 
            this.m_pictureGapSymbol.Image = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.gap_symbol;
            resources.ApplyResources(this.m_pictureGapSymbol, "m_pictureGapSymbol");
            this.m_pictureGapSymbol.Name = "m_pictureGapSymbol";
            this.m_pictureGapSymbol.TabStop = false;
            // 
            // m_groupBoxLineCross
            // 
            resources.ApplyResources(this.m_groupBoxLineCross, "m_groupBoxLineCross");
            this.m_groupBoxLineCross.Controls.Add(this.m_textBoxWidth);
            this.m_groupBoxLineCross.Controls.Add(this.m_labelGapWidth);
            this.m_groupBoxLineCross.Controls.Add(this.m_pictureLoop);
            this.m_groupBoxLineCross.Controls.Add(this.m_pictureGap);
            this.m_groupBoxLineCross.Controls.Add(this.m_radioLoop);
            this.m_groupBoxLineCross.Controls.Add(this.m_radioGap);
            this.m_groupBoxLineCross.Name = "m_groupBoxLineCross";
            this.m_groupBoxLineCross.TabStop = false;
            // 
            // m_textBoxWidth
            // 
            resources.ApplyResources(this.m_textBoxWidth, "m_textBoxWidth");
            this.m_textBoxWidth.Name = "m_textBoxWidth";
            this.m_textBoxWidth.Enter += new System.EventHandler(this.m_textBoxWidth_Enter);
            this.m_textBoxWidth.Validating += new System.ComponentModel.CancelEventHandler(this.m_textBoxWidth_Validating);
            // 
            // m_labelGapWidth
            // 
            resources.ApplyResources(this.m_labelGapWidth, "m_labelGapWidth");
            this.m_labelGapWidth.Name = "m_labelGapWidth";
            // 
            // m_pictureLoop
            // 
            this.m_pictureLoop.Image = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.loop1;
            resources.ApplyResources(this.m_pictureLoop, "m_pictureLoop");
            this.m_pictureLoop.Name = "m_pictureLoop";
            this.m_pictureLoop.TabStop = false;
            // 
            // m_pictureGap
            // 
            this.m_pictureGap.Image = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.gap1;
            resources.ApplyResources(this.m_pictureGap, "m_pictureGap");
            this.m_pictureGap.Name = "m_pictureGap";
            this.m_pictureGap.TabStop = false;
            // 
            // m_radioLoop
            // 
            resources.ApplyResources(this.m_radioLoop, "m_radioLoop");
            this.m_radioLoop.Name = "m_radioLoop";
            this.m_radioLoop.TabStop = true;
            this.m_radioLoop.UseVisualStyleBackColor = true;
            this.m_radioLoop.CheckedChanged += new System.EventHandler(this.m_radioLoop_CheckedChanged);
            // 
            // m_radioGap
            // 
            resources.ApplyResources(this.m_radioGap, "m_radioGap");
            this.m_radioGap.Name = "m_radioGap";
            this.m_radioGap.TabStop = true;
            this.m_radioGap.UseVisualStyleBackColor = true;
            this.m_radioGap.CheckedChanged += new System.EventHandler(this.m_radioGap_CheckedChanged);
            // 
            // LineSettingsUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_groupBoxMain);
            this.Name = "LineSettingsUserControl";
            this.m_groupBoxMain.ResumeLayout(false);
            this.m_groupBoxMain.PerformLayout();
            this.m_groupBoxVgrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxVgrip)).EndInit();
            this.m_groupBoxStandoff.ResumeLayout(false);
            this.m_groupBoxStandoff.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureStandoffHorz)).EndInit();
            this.m_groupBoxGapSymbol.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureGapSymbol)).EndInit();
            this.m_groupBoxLineCross.ResumeLayout(false);
            this.m_groupBoxLineCross.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureLoop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureGap)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region "Windows Form Objects"
        /// <summary>
        /// Designer component container, disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox m_groupBoxMain;
        private System.Windows.Forms.GroupBox m_groupBoxLineCross;
        private System.Windows.Forms.RadioButton m_radioLoop;
        private System.Windows.Forms.RadioButton m_radioGap;
        private System.Windows.Forms.TextBox m_textBoxWidth;
        private System.Windows.Forms.Label m_labelGapWidth;
        private System.Windows.Forms.PictureBox m_pictureLoop;
        private System.Windows.Forms.PictureBox m_pictureGap;
        private System.Windows.Forms.GroupBox m_groupBoxGapSymbol;
        private System.Windows.Forms.Label m_labelSymbol;
        private System.Windows.Forms.PictureBox m_pictureGapSymbol;
        private System.Windows.Forms.GroupBox m_groupBoxStandoff;
        private System.Windows.Forms.PictureBox m_pictureStandoffHorz;
        private System.Windows.Forms.TextBox m_textBoxStandoff;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox m_comboBoxGap;
        private System.Windows.Forms.GroupBox m_groupBoxVgrip;
        private System.Windows.Forms.Label m_StaticGripSettings;
        private System.Windows.Forms.ComboBox m_comboBoxVgrip;
        private System.Windows.Forms.PictureBox m_pictureBoxVgrip;
        private System.Windows.Forms.CheckBox m_checkBoxAutoCorner;
        private System.Windows.Forms.CheckBox m_checkBoxMaintainInline;
        #endregion Windows Form Objects
    } // LineSettingsUserControl

} // namespace Autodesk.ProcessPower.PnPProjectSetup
