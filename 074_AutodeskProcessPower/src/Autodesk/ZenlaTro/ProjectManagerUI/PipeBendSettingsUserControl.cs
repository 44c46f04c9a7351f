/*
 * A WinForms control for editing pipe bend defaults. Each grid row is a BendValueItem that holds a
 * nominal diameter, a bend radius and two tangent lengths. Each value is exposed both as a double
 * for code and as a display string converted by the AutoCAD distance converter. The checkbox and
 * combo handlers change rows in place and set static flags on BendValueItem that every row's
 * setters then read. SaveConfiguration writes the pipe-or-fitting choice to the joints XML, then
 * copies each row into a new PipeBendConfig and saves it. The handlers dereference
 * m_bendValueItems and m_radiusFactorItems, so both lists must be assigned before those controls
 * fire.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.PnP3dPipeRouting;

using DistanceUnitFormat = Autodesk.AutoCAD.Runtime.DistanceUnitFormat;
using PnPUnits = Autodesk.ProcessPower.PartsRepository.Units;
using AutoCADConverter = Autodesk.AutoCAD.Runtime.Converter;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public partial class PipeBendSettingsUserControl : UserControl
    {
        #region File Constants
        /// <summary>
        /// Shown as the caption of the error box when writing the joints XML throws.
        /// </summary>
        private const string JointsConfigXmlFileName = "DefaultConnectorsConfig.xml";
        #endregion

        #region Member Variables / Properties -------------------------------------------------------------------
        // the configuration class that stores the pipe bend defaults.  This is the backend logic which stores the configuration in memory
        private P3dConnectorsConfiguration m_config = null;
        /// <summary>
        /// SaveConfiguration writes the joints XML only when this path is non-empty.
        /// </summary>
        private string m_configXmlFullPath;
        #endregion

        #region Constructor -------------------------------------------------------------------
        public PipeBendSettingsUserControl()
        {
            InitializeComponent();
        }

        #endregion

        #region UI Control Helpers -------------------------------------------------------------------
        /// <summary>
        /// Each item's ND, Radius, L1 and L2 string properties match the grid columns'
        /// DataPropertyName values, and setting the double forms raises PropertyChanged for both
        /// names.
        /// </summary>
        private BindingList<BendValueItem> m_bendValueItems;
        /// <summary>
        /// Uses exact double equality on each row, so values that differ only past the displayed
        /// precision count as unequal; an empty list returns true.
        /// </summary>
        private bool AreTangentsEqual(BindingList<BendValueItem> bendValueItems)
        {
            foreach (BendValueItem item in bendValueItems)
            {
                if (!item.dL1.Equals(item.dL2))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Items for the factor combo, which uses Factor as its value and FactorDisplay as its
        /// text; GetCommonRadiusFactorIndex can insert new entries at the top.
        /// </summary>
        private BindingList<RadiusBasedOnDiameterFactor> m_radiusFactorItems;
        /// <summary>
        /// Seeds the factor from the first row's radius/ND ratio and compares every row's ratio,
        /// each rounded to one decimal. For example, 3/2 and 6/4 both give 1.5 and return true. A
        /// row of 5/2 gives 2.5, which resets factor to -1 and returns false. An empty list returns
        /// true with factor still -1.
        /// </summary>
        private bool GetCommonRadiusFactor(BindingList<BendValueItem> bendValueItems, ref double factor)
        {
            factor = -1.0;
            foreach (BendValueItem item in bendValueItems)
            {
                // Only the first pass finds the -1 sentinel, so only the first row seeds the
                // comparison value.
                if (factor == -1.0)
                    factor = (item.dRadius / item.dND);
                factor = Math.Round(factor, 1);
                double nextFactor = (item.dRadius / item.dND);
                nextFactor = Math.Round(nextFactor, 1);
                if (!factor.Equals(nextFactor))
                {
                    factor = -1.0;
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Exact linear search for dFactor. When nothing matches, the value rounded to one decimal
        /// is inserted at index 0 of the field list and 0 is returned, so a later call with the
        /// same value finds it.
        /// </summary>
        private int GetCommonRadiusFactorIndex(BindingList<RadiusBasedOnDiameterFactor> radiusFactorItems, double dFactor)
        {
            int index = -1;
            for (int i = 0; i < radiusFactorItems.Count; i++)
            {
                if (radiusFactorItems[i].Factor.Equals(dFactor))
                {
                    index = i;
                    break;
                }
            }
            if (index == -1)
            {
                dFactor = Math.Round(dFactor, 1);
                m_radiusFactorItems.Insert(0, new RadiusBasedOnDiameterFactor(dFactor));
                index = 0;
            }
            return index;
        }
        #endregion

        #region Save -------------------------------------------------------------------
        /// <summary>
        /// The XML write and the bend-value save sit in separate try blocks, so a failure in one
        /// still lets the other run; each error is reported in a message box.
        /// </summary>
        public void SaveConfiguration()
        {
            // XmlSerialize the Joints Configuration
            if (!string.IsNullOrEmpty(m_configXmlFullPath))
            {
                try
                {
                    // Checking the fittings radio button sets ConnectPipeToBendWithWeld to true,
                    // and the pipe option sets it to false.
                    m_config.JointsConfiguration.ConnectPipeToBendWithWeld = radioButton_TreatAsFittings.Checked;
                    m_config.ToXmlFile(m_configXmlFullPath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, JointsConfigXmlFileName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // Write Pipe Bend Settings
            try
            {
                if (m_bendValueItems != null)
                {
                    // Rows are keyed by ND through one SetValues call each, then persisted by a
                    // single Save.
                    PipeBendConfig pipeBendConfig = new PipeBendConfig(false);
                    foreach (BendValueItem bvi in m_bendValueItems)
                    {
                        pipeBendConfig.SetValues(bvi.dND, new PipeBendConfig.BendValues(bvi.dRadius, bvi.dL1, bvi.dL2));
                    }
                    pipeBendConfig.Save();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Dialog Event Handlers -------------------------------------------------------------------
        /// <summary>
        /// When checked, this shows the hint label and locks L2. It copies L1 into L2 on every row,
        /// then sets the shared flag so later L1 edits are mirrored by the dL1 setter.
        /// </summary>
        private void checkBox_TangentsAreEqual_CheckedChanged(object sender, EventArgs e)
        {
            label_TangentLengths.Visible = checkBox_TangentsAreEqual.Checked;
            if (dataGridView_Defaults.Columns.Contains("L1") && dataGridView_Defaults.Columns.Contains("L2"))
            {
                dataGridView_Defaults.Columns["L2"].ReadOnly = checkBox_TangentsAreEqual.Checked;
                // Borrowing the ND column's background, which is WhiteSmoke, marks L2 as
                // read-only; unchecking restores the L1 column's colour.
                dataGridView_Defaults.Columns["L2"].DefaultCellStyle.BackColor = (checkBox_TangentsAreEqual.Checked) ? dataGridView_Defaults.Columns["ND"].DefaultCellStyle.BackColor : dataGridView_Defaults.Columns["L1"].DefaultCellStyle.BackColor;
            }
            if (checkBox_TangentsAreEqual.Checked == true)
            {
                for (int i = 0; i < m_bendValueItems.Count; i++)
                {
                    m_bendValueItems[i].dL2 = m_bendValueItems[i].dL1;
                }
            }
            BendValueItem.TangentsAreEqual = checkBox_TangentsAreEqual.Checked;
        }

        /// <summary>
        /// Locks the Radius column and enables the factor combo. It then selects the factor that
        /// all rows share, or 2.0 when rows disagree, and finally publishes the flag to
        /// BendValueItem.
        /// </summary>
        private void checkBox_RadiusBasedOnDiameter_CheckedChanged(object sender, EventArgs e)
        {
            if (dataGridView_Defaults.Columns.Contains("ND") && dataGridView_Defaults.Columns.Contains("Radius"))
            {
                dataGridView_Defaults.Columns["Radius"].ReadOnly = checkBox_RadiusBasedOnDiameter.Checked;
                dataGridView_Defaults.Columns["Radius"].DefaultCellStyle.BackColor = (checkBox_RadiusBasedOnDiameter.Checked) ? dataGridView_Defaults.Columns["ND"].DefaultCellStyle.BackColor : dataGridView_Defaults.Columns["L1"].DefaultCellStyle.BackColor;
            }
            comboBox_RadiusBasedOnDiameter.Enabled = checkBox_RadiusBasedOnDiameter.Checked;
            double dFactor = -1;
            if (!GetCommonRadiusFactor(m_bendValueItems, ref dFactor))
                dFactor = 2.0;
            // Resetting to -1 first ensures the next assignment changes the index and raises
            // SelectedIndexChanged, which recomputes the radii even when the same factor is
            // reselected.
            comboBox_RadiusBasedOnDiameter.SelectedIndex = -1;
            comboBox_RadiusBasedOnDiameter.SelectedIndex = GetCommonRadiusFactorIndex(m_radiusFactorItems, dFactor);
            BendValueItem.RadiusBasedOnND = checkBox_RadiusBasedOnDiameter.Checked;
        }

        /// <summary>
        /// Runs only while the radius checkbox is on. It stores the factor for the dND setter and
        /// sets each row's radius to factor × ND. English units round to sixteenths, so factor 1.5
        /// and ND 0.3 give 0.45 and then 0.4375; other units round to four decimals.
        /// </summary>
        private void comboBox_RadiusBasedOnDiameter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!checkBox_RadiusBasedOnDiameter.Checked) return;
            if (comboBox_RadiusBasedOnDiameter.SelectedValue == null) return;
            BendValueItem.RadiusFactor = (double)comboBox_RadiusBasedOnDiameter.SelectedValue;
            for (int i = 0; i < m_bendValueItems.Count; i++)
            {
                double value = (double)comboBox_RadiusBasedOnDiameter.SelectedValue * m_bendValueItems[i].dND;
                if (BendValueItem.PrjUnits == PnPUnits.ENGLISH)
                {
                    value = RoundToNearestSixteenth(value);
                }
                else
                {
                    value = RoundToNearestFourPoints(value);
                }
                // The dRadius setter ignores values below the row's ND, so a product smaller than
                // the diameter leaves that radius unchanged.
                m_bendValueItems[i].dRadius = value;
            }
        }

        /// <summary>
        /// Strips every character other than digits and dots, so "2.3D" becomes "2.3". It parses
        /// the result as a decimal distance, raises it to at least 1.0 and rounds to the nearest
        /// half, giving 2.5. It then selects that entry or inserts it. A parse failure cancels
        /// validation.
        /// </summary>
        private void comboBox_RadiusBasedOnDiameter_Validating(object sender, CancelEventArgs e)
        {
            string text = comboBox_RadiusBasedOnDiameter.Text;
            try
            {
                Regex notNumber = new Regex("[^0-9.]");
                text = notNumber.Replace(text, string.Empty);
                double dValue = AutoCADConverter.StringToDistance(text, DistanceUnitFormat.Decimal);
                if (dValue < 1.0)
                    dValue = 1.0;
                dValue = RoundToNearestHalf(dValue);
                comboBox_RadiusBasedOnDiameter.SelectedIndex = GetCommonRadiusFactorIndex(m_radiusFactorItems, dValue);
            }
            catch
            {
                e.Cancel = true;
            }
        }
        #endregion

        #region Utility Functions -------------------------------------------------------------------
        /// <summary>
        /// Rounds only the fractional part to whole sixteenths, so 3.1 gives 0.1/0.0625 = 1.6, then
        /// 2/16, then 3.125; a fraction near 1, as in 3.97, rounds up to 16/16 and gives 4.0.
        /// </summary>
        public static double RoundToNearestSixteenth(double input)
        {
            double whole = Math.Truncate(input);
            double fraction = Math.Round((input - whole) / 0.0625, 0) / 16;
            return whole + fraction;
        }
        /// <summary>
        /// Math.Round's default rounds midpoints to even at the fourth decimal.
        /// </summary>
        public static double RoundToNearestFourPoints(double input)
        {
            return Math.Round(input, 4);
        }
        /// <summary>
        /// For example, 2.3 becomes 4.6, which rounds to 5 and gives 2.5. Midpoints go to even, so
        /// 1.25 gives 1.0.
        /// </summary>
        public static double RoundToNearestHalf(double input)
        {
            return (Math.Round(input * 2) / 2);
        }
        #endregion

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox_PipeBendSettings;
        private System.Windows.Forms.GroupBox groupBox_PipeBendDefaults;
        private System.Windows.Forms.Panel panel_Top;
        private System.Windows.Forms.RadioButton radioButton_TreatAsFittings;
        private System.Windows.Forms.Label label_TreatAsPipe;
        private System.Windows.Forms.RadioButton radioButton_TreatAsPipe;
        private System.Windows.Forms.Label label_TreatAsFittings;
        private System.Windows.Forms.ComboBox comboBox_RadiusBasedOnDiameter;
        private System.Windows.Forms.CheckBox checkBox_RadiusBasedOnDiameter;
        private System.Windows.Forms.PictureBox pictureBox_DimImage;
        private System.Windows.Forms.CheckBox checkBox_TangentsAreEqual;
        private System.Windows.Forms.Panel panel_Right;
        private System.Windows.Forms.DataGridView dataGridView_Defaults;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel_Left;
        private System.Windows.Forms.Label label_TangentLengths;
        /// <summary>
        /// The checkbox handlers look columns up by the Name strings set below; renaming one makes
        /// Columns.Contains fail and skips the locking and colouring.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn L2;
        private System.Windows.Forms.DataGridViewTextBoxColumn L1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Radius;
        private System.Windows.Forms.DataGridViewTextBoxColumn ND;
        private System.Windows.Forms.Label label_Dummy1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. Each column's DataPropertyName binds it to the same-named string
        /// property of BendValueItem. The ND column is read-only and WhiteSmoke. The pipe radio
        /// button starts checked, so the weld flag saves as false unless fittings is chosen.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PipeBendSettingsUserControl));
            System.Windows.Forms.DataGridViewCellStyle columnHeaderCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle defaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle rowHeaderCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle ndCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.groupBox_PipeBendSettings = new System.Windows.Forms.GroupBox();
            this.groupBox_PipeBendDefaults = new System.Windows.Forms.GroupBox();
            this.panel_Right = new System.Windows.Forms.Panel();
            this.dataGridView_Defaults = new System.Windows.Forms.DataGridView();
            this.ND = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Radius = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.L1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.L2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label2 = new System.Windows.Forms.Label();
            this.panel_Left = new System.Windows.Forms.Panel();
            this.pictureBox_DimImage = new System.Windows.Forms.PictureBox();
            this.label_Dummy1 = new System.Windows.Forms.Label();
            this.checkBox_RadiusBasedOnDiameter = new System.Windows.Forms.CheckBox();
            this.comboBox_RadiusBasedOnDiameter = new System.Windows.Forms.ComboBox();
            this.label_TangentLengths = new System.Windows.Forms.Label();
            this.checkBox_TangentsAreEqual = new System.Windows.Forms.CheckBox();
            this.panel_Top = new System.Windows.Forms.Panel();
            this.radioButton_TreatAsFittings = new System.Windows.Forms.RadioButton();
            this.label_TreatAsPipe = new System.Windows.Forms.Label();
            this.radioButton_TreatAsPipe = new System.Windows.Forms.RadioButton();
            this.label_TreatAsFittings = new System.Windows.Forms.Label();
            this.groupBox_PipeBendSettings.SuspendLayout();
            this.groupBox_PipeBendDefaults.SuspendLayout();
            this.panel_Right.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_Defaults)).BeginInit();
            this.panel_Left.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_DimImage)).BeginInit();
            this.panel_Top.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_PipeBendSettings
            // 
            resources.ApplyResources(this.groupBox_PipeBendSettings, "groupBox_PipeBendSettings");
            this.groupBox_PipeBendSettings.Controls.Add(this.groupBox_PipeBendDefaults);
            this.groupBox_PipeBendSettings.Controls.Add(this.panel_Top);
            this.groupBox_PipeBendSettings.Name = "groupBox_PipeBendSettings";
            this.groupBox_PipeBendSettings.TabStop = false;
            // 
            // groupBox_PipeBendDefaults
            // 
            this.groupBox_PipeBendDefaults.Controls.Add(this.panel_Right);
            this.groupBox_PipeBendDefaults.Controls.Add(this.panel_Left);
            resources.ApplyResources(this.groupBox_PipeBendDefaults, "groupBox_PipeBendDefaults");
            this.groupBox_PipeBendDefaults.Name = "groupBox_PipeBendDefaults";
            this.groupBox_PipeBendDefaults.TabStop = false;
            // 
            // panel_Right
            // 
            resources.ApplyResources(this.panel_Right, "panel_Right");
            this.panel_Right.Controls.Add(this.dataGridView_Defaults);
            this.panel_Right.Controls.Add(this.label2);
            this.panel_Right.Name = "panel_Right";
            // 
            // dataGridView_Defaults
            // 
            this.dataGridView_Defaults.AllowUserToAddRows = false;
            this.dataGridView_Defaults.AllowUserToDeleteRows = false;
            this.dataGridView_Defaults.AllowUserToOrderColumns = true;
            this.dataGridView_Defaults.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView_Defaults.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            columnHeaderCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            columnHeaderCellStyle.BackColor = System.Drawing.SystemColors.Control;
            columnHeaderCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            columnHeaderCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            columnHeaderCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            columnHeaderCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            columnHeaderCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView_Defaults.ColumnHeadersDefaultCellStyle = columnHeaderCellStyle;
            this.dataGridView_Defaults.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_Defaults.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.ND,
                this.Radius,
                this.L1,
                this.L2});
            defaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
            defaultCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            defaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            defaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            defaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView_Defaults.DefaultCellStyle = defaultCellStyle;
            resources.ApplyResources(this.dataGridView_Defaults, "dataGridView_Defaults");
            this.dataGridView_Defaults.Name = "dataGridView_Defaults";
            this.dataGridView_Defaults.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            rowHeaderCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            rowHeaderCellStyle.BackColor = System.Drawing.SystemColors.Control;
            rowHeaderCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rowHeaderCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            rowHeaderCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            rowHeaderCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            rowHeaderCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView_Defaults.RowHeadersDefaultCellStyle = rowHeaderCellStyle;
            this.dataGridView_Defaults.RowHeadersVisible = false;
            // 
            // ND
            // 
            this.ND.DataPropertyName = "ND";
            ndCellStyle.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ND.DefaultCellStyle = ndCellStyle;
            resources.ApplyResources(this.ND, "ND");
            this.ND.Name = "ND";
            this.ND.ReadOnly = true;
            // 
            // Radius
            // 
            this.Radius.DataPropertyName = "Radius";
            resources.ApplyResources(this.Radius, "Radius");
            this.Radius.Name = "Radius";
            // 
            // L1
            // 
            this.L1.DataPropertyName = "L1";
            resources.ApplyResources(this.L1, "L1");
            this.L1.Name = "L1";
            // 
            // L2
            // 
            this.L2.DataPropertyName = "L2";
            resources.ApplyResources(this.L2, "L2");
            this.L2.Name = "L2";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // panel_Left
            // 
            resources.ApplyResources(this.panel_Left, "panel_Left");
            this.panel_Left.Controls.Add(this.pictureBox_DimImage);
            this.panel_Left.Controls.Add(this.label_Dummy1);
            this.panel_Left.Controls.Add(this.checkBox_RadiusBasedOnDiameter);
            this.panel_Left.Controls.Add(this.comboBox_RadiusBasedOnDiameter);
            this.panel_Left.Controls.Add(this.label_TangentLengths);
            this.panel_Left.Controls.Add(this.checkBox_TangentsAreEqual);
            this.panel_Left.Name = "panel_Left";
            // 
            // pictureBox_DimImage
            // 
            resources.ApplyResources(this.pictureBox_DimImage, "pictureBox_DimImage");
            this.pictureBox_DimImage.Name = "pictureBox_DimImage";
            this.pictureBox_DimImage.TabStop = false;
            // 
            // label_Dummy1
            // 
            resources.ApplyResources(this.label_Dummy1, "label_Dummy1");
            this.label_Dummy1.Name = "label_Dummy1";
            // 
            // checkBox_RadiusBasedOnDiameter
            // 
            resources.ApplyResources(this.checkBox_RadiusBasedOnDiameter, "checkBox_RadiusBasedOnDiameter");
            this.checkBox_RadiusBasedOnDiameter.Name = "checkBox_RadiusBasedOnDiameter";
            this.checkBox_RadiusBasedOnDiameter.UseVisualStyleBackColor = true;
            this.checkBox_RadiusBasedOnDiameter.CheckedChanged += new System.EventHandler(this.checkBox_RadiusBasedOnDiameter_CheckedChanged);
            // 
            // comboBox_RadiusBasedOnDiameter
            // 
            this.comboBox_RadiusBasedOnDiameter.DisplayMember = "FactorDisplay";
            resources.ApplyResources(this.comboBox_RadiusBasedOnDiameter, "comboBox_RadiusBasedOnDiameter");
            this.comboBox_RadiusBasedOnDiameter.FormattingEnabled = true;
            this.comboBox_RadiusBasedOnDiameter.Name = "comboBox_RadiusBasedOnDiameter";
            this.comboBox_RadiusBasedOnDiameter.ValueMember = "Factor";
            this.comboBox_RadiusBasedOnDiameter.SelectedIndexChanged += new System.EventHandler(this.comboBox_RadiusBasedOnDiameter_SelectedIndexChanged);
            this.comboBox_RadiusBasedOnDiameter.Validating += new System.ComponentModel.CancelEventHandler(this.comboBox_RadiusBasedOnDiameter_Validating);
            // 
            // label_TangentLengths
            // 
            this.label_TangentLengths.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(this.label_TangentLengths, "label_TangentLengths");
            this.label_TangentLengths.Name = "label_TangentLengths";
            // 
            // checkBox_TangentsAreEqual
            // 
            resources.ApplyResources(this.checkBox_TangentsAreEqual, "checkBox_TangentsAreEqual");
            this.checkBox_TangentsAreEqual.Name = "checkBox_TangentsAreEqual";
            this.checkBox_TangentsAreEqual.UseVisualStyleBackColor = true;
            this.checkBox_TangentsAreEqual.CheckedChanged += new System.EventHandler(this.checkBox_TangentsAreEqual_CheckedChanged);
            // 
            // panel_Top
            // 
            resources.ApplyResources(this.panel_Top, "panel_Top");
            this.panel_Top.Controls.Add(this.radioButton_TreatAsFittings);
            this.panel_Top.Controls.Add(this.label_TreatAsPipe);
            this.panel_Top.Controls.Add(this.radioButton_TreatAsPipe);
            this.panel_Top.Controls.Add(this.label_TreatAsFittings);
            this.panel_Top.Name = "panel_Top";
            // 
            // radioButton_TreatAsFittings
            // 
            resources.ApplyResources(this.radioButton_TreatAsFittings, "radioButton_TreatAsFittings");
            this.radioButton_TreatAsFittings.Name = "radioButton_TreatAsFittings";
            this.radioButton_TreatAsFittings.UseVisualStyleBackColor = true;
            // 
            // label_TreatAsPipe
            // 
            resources.ApplyResources(this.label_TreatAsPipe, "label_TreatAsPipe");
            this.label_TreatAsPipe.Name = "label_TreatAsPipe";
            // 
            // radioButton_TreatAsPipe
            // 
            resources.ApplyResources(this.radioButton_TreatAsPipe, "radioButton_TreatAsPipe");
            this.radioButton_TreatAsPipe.Checked = true;
            this.radioButton_TreatAsPipe.Name = "radioButton_TreatAsPipe";
            this.radioButton_TreatAsPipe.TabStop = true;
            this.radioButton_TreatAsPipe.UseVisualStyleBackColor = true;
            // 
            // label_TreatAsFittings
            // 
            resources.ApplyResources(this.label_TreatAsFittings, "label_TreatAsFittings");
            this.label_TreatAsFittings.Name = "label_TreatAsFittings";
            // 
            // PipeBendSettingsUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox_PipeBendSettings);
            this.Name = "PipeBendSettingsUserControl";
            this.groupBox_PipeBendSettings.ResumeLayout(false);
            this.groupBox_PipeBendDefaults.ResumeLayout(false);
            this.groupBox_PipeBendDefaults.PerformLayout();
            this.panel_Right.ResumeLayout(false);
            this.panel_Right.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_Defaults)).EndInit();
            this.panel_Left.ResumeLayout(false);
            this.panel_Left.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_DimImage)).EndInit();
            this.panel_Top.ResumeLayout(false);
            this.panel_Top.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }

    /// <summary>
    /// A combo entry; FactorDisplay appends 'D' using the current culture, so 1.5 shows as "1.5D",
    /// and any negative factor such as the -1 sentinel shows as blank.
    /// </summary>
    internal class RadiusBasedOnDiameterFactor
    {
        public double Factor { get; set; }
        public string FactorDisplay
        {
            get
            {
                if (Factor < 0.0)
                    return string.Empty;
                return Factor.ToString() + 'D';
            }
        }
        public RadiusBasedOnDiameterFactor(double factor)
        {
            Factor = factor;
        }
    }

    /// <summary>
    /// One grid row. Instance setters validate values and raise change notifications, while the
    /// static settings are shared by every row and set by the control's handlers.
    /// </summary>
    internal class BendValueItem : System.ComponentModel.INotifyPropertyChanged
    {
        private double _dND;
        private double _dRadius;
        private double _dL1;
        private double _dL2;

        public static bool RadiusBasedOnND { get; set; }
        public static bool TangentsAreEqual { get; set; }
        public static double RadiusFactor { get; set; }
        public static PnPUnits PrjUnits { get; set; }
        /// <summary>
        /// English project units give fractional display and parsing; every other unit gives
        /// decimal.
        /// </summary>
        public static DistanceUnitFormat UnitFormat
        {
            get
            {
                if (PrjUnits == PnPUnits.ENGLISH)
                    return DistanceUnitFormat.Fractional;
                return DistanceUnitFormat.Decimal;
            }
        }
        /// <summary>
        /// Formats with precision 4 and appends an inch mark for fractional output; a converter
        /// exception yields an empty string.
        /// </summary>
        public static string ConvertDoubleToDisplay(double val, DistanceUnitFormat unitFormat)
        {
            string displayText = string.Empty;
            try
            {
                string inch = AutoCADConverter.DistanceToString(val, unitFormat, 4);
                if (unitFormat == DistanceUnitFormat.Fractional)
                { displayText = $"{inch}\""; }
                else { displayText = inch; }
            }
            catch
            { }
            return displayText;
        }
        /// <summary>
        /// Strips inch marks, parses the text and rounds it the same way the radius handler does. A
        /// failure returns -1, which the Radius, L1 and L2 setters reject, so invalid text leaves
        /// those values unchanged.
        /// </summary>
        public static double ConvertDisplayToDouble(string val, DistanceUnitFormat unitFormat)
        {
            double dbl = -1.0;
            try
            {
                if (unitFormat == DistanceUnitFormat.Fractional)
                {
                    val = val.Replace("\"", string.Empty);
                }
                dbl = AutoCADConverter.StringToDistance(val, unitFormat);
                if (PrjUnits == PnPUnits.ENGLISH)
                    dbl = PipeBendSettingsUserControl.RoundToNearestSixteenth(dbl);
                else
                    dbl = PipeBendSettingsUserControl.RoundToNearestFourPoints(dbl);
            }
            catch
            { }
            return dbl;
        }
        public string ND
        {
            get { return ConvertDoubleToDisplay(dND, UnitFormat); }
            set { dND = ConvertDisplayToDouble(value, UnitFormat); }
        }
        public string Radius
        {
            get { return ConvertDoubleToDisplay(dRadius, UnitFormat); }
            set { dRadius = ConvertDisplayToDouble(value, UnitFormat); }
        }
        public string L1
        {
            get { return ConvertDoubleToDisplay(dL1, UnitFormat); }
            set { dL1 = ConvertDisplayToDouble(value, UnitFormat); }
        }
        public string L2
        {
            get { return ConvertDoubleToDisplay(dL2, UnitFormat); }
            set { dL2 = ConvertDisplayToDouble(value, UnitFormat); }
        }
        /// <summary>
        /// When radius follows diameter with a positive factor, a new ND recomputes radius as ND ×
        /// factor without the sixteenth or four-decimal rounding.
        /// </summary>
        [Browsable(false)]
        public double dND
        {
            get { return _dND; }
            set
            {
                _dND = value;
                NotifyPropertyChanged("dND");
                NotifyPropertyChanged("ND");
                if (RadiusBasedOnND && RadiusFactor > 0.0)
                    dRadius = (_dND * RadiusFactor);
            }
        }
        /// <summary>
        /// Rejects any value below the current ND, which keeps the radius from ever being smaller
        /// than the diameter.
        /// </summary>
        [Browsable(false)]
        public double dRadius
        {
            get { return _dRadius; }
            set
            {
                if (value < dND)
                    return;
                _dRadius = value;
                NotifyPropertyChanged("dRadius");
                NotifyPropertyChanged("Radius");
            }
        }
        /// <summary>
        /// Negative lengths are ignored; with TangentsAreEqual on, each accepted L1 is also pushed
        /// into L2.
        /// </summary>
        [Browsable(false)]
        public double dL1
        {
            get { return _dL1; }
            set
            {
                if (value < 0.0)
                    return;
                _dL1 = value;
                NotifyPropertyChanged("dL1");
                NotifyPropertyChanged("L1");
                if (TangentsAreEqual)
                    dL2 = value;
            }
        }
        [Browsable(false)]
        public double dL2
        {
            get { return _dL2; }
            set
            {
                if (value < 0.0)
                    return;
                _dL2 = value;
                NotifyPropertyChanged("dL2");
                NotifyPropertyChanged("L2");
            }
        }
        /// <summary>
        /// ND is set first so the radius check compares against the new diameter. The explicit l2
        /// is set last, so it overrides any copy made from L1 or any radius derived from ND.
        /// </summary>
        public BendValueItem(double nd, double radius, double l1, double l2)
        {
           dND = nd; dRadius = radius; dL1 = l1; dL2 = l2;
        }
        /// <summary>
        /// The empty default delegate lets NotifyPropertyChanged raise the event without a null
        /// check.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = delegate { };
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
