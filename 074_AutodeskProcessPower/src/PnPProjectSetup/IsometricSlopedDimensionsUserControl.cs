/*
 * A settings page for isometric sloped-dimension options. It lists the available iso styles, and
 * when one is selected it loads that style through PnPIsoSettingsAccess and copies its fall, skew,
 * hatch and angle-suffix values into the controls. Each control's handler writes the user's change
 * straight back to PnPIsoSettingsAccess.IsoSettingsInteractor. The shared flag m_bInitializing is
 * raised while RefreshForm fills the controls, so those handlers don't write back the values they
 * are only being shown. The host must call InitializeForm after construction: when the style list
 * gives a valid switch index, selecting that style is what first fills the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.HIGControls;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class IsometricSlopedDimensionsUserControl : UserControl
    {
        /// <summary>
        /// Set only while RefreshForm runs. Every handler that writes an IsoSettingsInteractor
        /// property returns early while it is true, so updates made by code don't echo back into
        /// the settings.
        /// </summary>
        private bool m_bInitializing = false;
        private IContainer components;
        private GroupBox groupBox_Falls;
        private Label label_Show_Falls_As;
        private ComboBox comboBox_ShowFallsAs;
        private Label label_Show_FALL_Up;
        private NumericUpDown numericUpDown_ShowAsFallUpTo;
        private GroupBox groupBox_Skews;
        private RadioButton radioButton_SkewBox;
        private Label label_Show_2D_Skews_As;
        private RadioButton radioButton_SkewTriangleWithNormal;
        private RadioButton radioButton_SkewTriangleWithAlternate;
        private PictureBox pictureBox_2DSkew;
        private RadioButton radioButton_3DBox2D;
        private RadioButton radioButton_2DTriangleWithFall;
        private PictureBox pictureBox_2DHorizontalSkew;
        private Label label_2DHorizontalSkew;
        private Label label_unit;
        private Panel panel_SlopedDimensions;
        private GroupBox groupBox2;
        private ComboBox comboBox_HatchPercentage;
        private Label label_Percentage;
        private PictureBox pictureBox_3DSkew;
        private RadioButton radioButton_TwoSkewTriangles2D;
        private RadioButton radioButton_3DBox3D;
        private RadioButton radioButton_TwoSkewTriangles3D;
        private Label label_3DSkew;
        private CheckBox checkBox_DisplaySkewAngle;
        private ComboBox comboBox_IsoStyle;
        private Panel panel_2DSkews;
        private Panel panel_2DHorizontalSkews;
        private Panel panel_3DSkews;
        private ToolTip toolTip_Main;
        private ToolTip toolTip_XMLEditor;
        private TextBox textBox_Vertical;
        private TextBox textBox_Horizontal;
        private Label label_Vertical;
        private Label label_Horizontal;
        private Button button_NewIsoStyle;
        private Button XMLEditor_button;

        /// <summary>
        /// InitializeComponent must run first, because ExtraInitializeComponent assigns images to
        /// buttons that it creates. No settings are read here; that happens through InitializeForm.
        /// </summary>
        public IsometricSlopedDimensionsUserControl()
        {
            this.InitializeComponent();
            this.ExtraInitializeComponent();
        }

        /// <summary>
        /// Images set here at run time replace whatever the designer resources gave these two
        /// buttons.
        /// </summary>
        private void ExtraInitializeComponent()
        {
            this.XMLEditor_button.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_XML_EDITOR");
            this.button_NewIsoStyle.Image = PnP3dUtils.GetNewIsoStyleButtonImage();
        }

        /// <summary>
        /// Entry point for the host. It fills the style list, and through the selection handler
        /// this loads the settings and fills the controls.
        /// </summary>
        public void InitializeForm()
        {
            this.InitIsoTypeComboBox();
        }

        private void InitIsoTypeComboBox()
        {
            // Clearing first means a second call rebuilds the list instead of adding duplicates.
            // It also drops the selection to -1, so the later SelectedIndex assignment counts as a
            // change and raises comboBox_IsoStyle_SelectedIndexChanged.
            this.comboBox_IsoStyle.Items.Clear();
            int switchIndex;
            List<AvailableIsoType> isoStyles = IsometricPaths.FetchIsoStyleItems(out switchIndex);
            // A null list leaves the combo box empty, with nothing loaded or refreshed.
            if (isoStyles == null)
                return;
            foreach (AvailableIsoType isoStyle in isoStyles)
                this.comboBox_IsoStyle.Items.Add(isoStyle);
            // switchIndex is used only if it names an existing item. For example, with 3 styles an
            // index of 3 or -1 leaves no style selected.
            if (this.comboBox_IsoStyle.Items.Count <= switchIndex || switchIndex < 0)
                return;
            this.comboBox_IsoStyle.SelectedIndex = switchIndex;
        }

        /// <summary>
        /// Reads every value from the current IsoSettingsInteractor into the controls. It is called
        /// after a style is loaded, and after the XML editor reports a change.
        /// </summary>
        private void RefreshForm()
        {
            this.m_bInitializing = true;
            // A value the converter doesn't map gives -1, which leaves the drop-down with no
            // selection.
            this.comboBox_ShowFallsAs.SelectedIndex = this.ConvertShowFallsUIToIndex(PnPIsoSettingsAccess.IsoSettingsInteractor.ShowFallsAs);
            // The designer range is 0.01 to 89.99 with two decimal places. A stored value outside
            // it is shown clamped to that range.
            this.numericUpDown_ShowAsFallUpTo.Value = Math.Max(this.numericUpDown_ShowAsFallUpTo.Minimum, Math.Min(this.numericUpDown_ShowAsFallUpTo.Maximum, (Decimal)PnPIsoSettingsAccess.IsoSettingsInteractor.ShowFallsUpto));
            // Assigning the opposite value first makes CheckedChanged fire even when the box
            // already shows the stored value. The handler returns at once because m_bInitializing
            // is set.
            this.checkBox_DisplaySkewAngle.Checked = !PnPIsoSettingsAccess.IsoSettingsInteractor.DisplaySkewAngle;
            this.checkBox_DisplaySkewAngle.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.DisplaySkewAngle;
            this.comboBox_HatchPercentage.Text = PnPIsoSettingsAccess.IsoSettingsInteractor.HatchPercentage.ToString();
            string horizontal = string.Empty;
            string vertical = string.Empty;
            PnPIsoSettingsAccess.IsoSettingsInteractor.GetHVAngleSuffix(ref horizontal, ref vertical);
            this.textBox_Horizontal.Text = horizontal;
            this.textBox_Vertical.Text = vertical;
            // A stored value not listed falls back to the box option. The chosen button is cleared
            // and then checked again so that its CheckedChanged handler runs and shows its preview
            // picture, even if the button was already checked.
            RadioButton radioButton1;
            switch (PnPIsoSettingsAccess.IsoSettingsInteractor.Show2DSkewsAs)
            {
                case IsoSettingsInteractor.ShowSkewsUI.Box:
                    radioButton1 = this.radioButton_SkewBox;
                    break;
                case IsoSettingsInteractor.ShowSkewsUI.TriangleWithNormal:
                    radioButton1 = this.radioButton_SkewTriangleWithNormal;
                    break;
                case IsoSettingsInteractor.ShowSkewsUI.TriangleWithAlternate:
                    radioButton1 = this.radioButton_SkewTriangleWithAlternate;
                    break;
                default:
                    radioButton1 = this.radioButton_SkewBox;
                    break;
            }
            radioButton1.Checked = false;
            radioButton1.Checked = true;
            // Same clear-and-check step as above; an unlisted value falls back to
            // triangle-with-fall.
            RadioButton radioButton2;
            switch (PnPIsoSettingsAccess.IsoSettingsInteractor.Show2DHorizontalSkewsAs)
            {
                case IsoSettingsInteractor.ShowSkewsUI.TriangleWithFall:
                    radioButton2 = this.radioButton_2DTriangleWithFall;
                    break;
                case IsoSettingsInteractor.ShowSkewsUI.Box3D:
                    radioButton2 = this.radioButton_3DBox2D;
                    break;
                case IsoSettingsInteractor.ShowSkewsUI.TwoTriangles:
                    radioButton2 = this.radioButton_TwoSkewTriangles2D;
                    break;
                default:
                    radioButton2 = this.radioButton_2DTriangleWithFall;
                    break;
            }
            radioButton2.Checked = false;
            radioButton2.Checked = true;
            // Same step again; an unlisted value falls back to the 3D box.
            RadioButton radioButton3;
            switch (PnPIsoSettingsAccess.IsoSettingsInteractor.Show3DSkewsAs)
            {
                case IsoSettingsInteractor.ShowSkewsUI.Box3D:
                    radioButton3 = this.radioButton_3DBox3D;
                    break;
                case IsoSettingsInteractor.ShowSkewsUI.TwoTriangles:
                    radioButton3 = this.radioButton_TwoSkewTriangles3D;
                    break;
                default:
                    radioButton3 = this.radioButton_3DBox3D;
                    break;
            }
            radioButton3.Checked = false;
            radioButton3.Checked = true;
            this.m_bInitializing = false;
        }

        /// <summary>
        /// Maps a position in comboBox_ShowFallsAs to the enum, in order 0 to 6. This assumes the
        /// seven items filled into the drop-down stay in that order. Any other index, including -1
        /// for no selection, gives NoViewport.
        /// </summary>
        private IsoSettingsInteractor.ShowFallsUI ConvertIndexToShowFallsUI(
          int iIndex)
        {
            switch (iIndex)
            {
                case 0:
                    return IsoSettingsInteractor.ShowFallsUI.NoViewport;
                case 1:
                    return IsoSettingsInteractor.ShowFallsUI.MinViewport;
                case 2:
                    return IsoSettingsInteractor.ShowFallsUI.TopViewport;
                case 3:
                    return IsoSettingsInteractor.ShowFallsUI.SideViewport;
                case 4:
                    return IsoSettingsInteractor.ShowFallsUI.ViewportThree;
                case 5:
                    return IsoSettingsInteractor.ShowFallsUI.ViewportFour;
                case 6:
                    return IsoSettingsInteractor.ShowFallsUI.MaxViewport;
                default:
                    return IsoSettingsInteractor.ShowFallsUI.NoViewport;
            }
        }

        /// <summary>
        /// Inverse of ConvertIndexToShowFallsUI. A value not listed returns -1.
        /// </summary>
        private int ConvertShowFallsUIToIndex(
          IsoSettingsInteractor.ShowFallsUI ShowFallsAs)
        {
            int index = -1;
            switch (ShowFallsAs)
            {
                case IsoSettingsInteractor.ShowFallsUI.NoViewport:
                    index = 0;
                    break;
                case IsoSettingsInteractor.ShowFallsUI.MinViewport:
                    index = 1;
                    break;
                case IsoSettingsInteractor.ShowFallsUI.TopViewport:
                    index = 2;
                    break;
                case IsoSettingsInteractor.ShowFallsUI.SideViewport:
                    index = 3;
                    break;
                case IsoSettingsInteractor.ShowFallsUI.ViewportThree:
                    index = 4;
                    break;
                case IsoSettingsInteractor.ShowFallsUI.ViewportFour:
                    index = 5;
                    break;
                case IsoSettingsInteractor.ShowFallsUI.MaxViewport:
                    index = 6;
                    break;
            }
            return index;
        }

        private void comboBox_IsoStyle_SelectedIndexChanged(
          object sender,
          EventArgs e)
        {
            // The pattern match skips a null selection, as after Items.Clear, and any item that
            // isn't an AvailableIsoType.
            if (!(this.comboBox_IsoStyle.SelectedItem is AvailableIsoType selectedItem))
                return;
            // Load must come before RefreshForm, which reads its values back from
            // IsoSettingsInteractor.
            PnPIsoSettingsAccess.Load(selectedItem.IsoStyleName);
            this.RefreshForm();
        }

        private void radioButton_2DSkew_CheckedChanged(object sender, EventArgs e)
        {
            // Guard: explicit as-check
            RadioButton radioButton = sender as RadioButton;
            if (radioButton == null)
                return;
            // The preview picture follows whichever button raised the event, whether it was
            // checked or unchecked. The setting is written only for the button that became
            // checked, and never during RefreshForm.
            if (radioButton == this.radioButton_SkewBox)
                this.pictureBox_2DSkew.Image = (Image)LocalResources.skew_box;
            else if (radioButton == this.radioButton_SkewTriangleWithNormal)
                this.pictureBox_2DSkew.Image = (Image)LocalResources.skew_tri_nor;
            else if (radioButton == this.radioButton_SkewTriangleWithAlternate)
                this.pictureBox_2DSkew.Image = (Image)LocalResources.skew_tri_alt;
            if (this.m_bInitializing || !radioButton.Checked)
                return;
            if (radioButton == this.radioButton_SkewBox)
                PnPIsoSettingsAccess.IsoSettingsInteractor.Show2DSkewsAs = IsoSettingsInteractor.ShowSkewsUI.Box;
            else if (radioButton == this.radioButton_SkewTriangleWithNormal)
                PnPIsoSettingsAccess.IsoSettingsInteractor.Show2DSkewsAs = IsoSettingsInteractor.ShowSkewsUI.TriangleWithNormal;
            else if (radioButton == this.radioButton_SkewTriangleWithAlternate)
                PnPIsoSettingsAccess.IsoSettingsInteractor.Show2DSkewsAs = IsoSettingsInteractor.ShowSkewsUI.TriangleWithAlternate;
        }

        private void radioButton_2DHorizontalSkew_CheckedChanged(
          object sender,
          EventArgs e)
        {
            // Guard: explicit as-check
            RadioButton radioButton = sender as RadioButton;
            if (radioButton == null)
                return;
            // Same pattern as the 2D skew handler, for the horizontal-skew group and its picture.
            if (radioButton == this.radioButton_2DTriangleWithFall)
                this.pictureBox_2DHorizontalSkew.Image = (Image)LocalResources.skew_2d_fall;
            else if (radioButton == this.radioButton_3DBox2D)
                this.pictureBox_2DHorizontalSkew.Image = (Image)LocalResources.skew_3d_box;
            else if (radioButton == this.radioButton_TwoSkewTriangles2D)
                this.pictureBox_2DHorizontalSkew.Image = (Image)LocalResources.skew_3d_triangles;
            if (this.m_bInitializing || !radioButton.Checked)
                return;
            if (radioButton == this.radioButton_2DTriangleWithFall)
                PnPIsoSettingsAccess.IsoSettingsInteractor.Show2DHorizontalSkewsAs = IsoSettingsInteractor.ShowSkewsUI.TriangleWithFall;
            else if (radioButton == this.radioButton_3DBox2D)
                PnPIsoSettingsAccess.IsoSettingsInteractor.Show2DHorizontalSkewsAs = IsoSettingsInteractor.ShowSkewsUI.Box3D;
            else if (radioButton == this.radioButton_TwoSkewTriangles2D)
                PnPIsoSettingsAccess.IsoSettingsInteractor.Show2DHorizontalSkewsAs = IsoSettingsInteractor.ShowSkewsUI.TwoTriangles;
        }

        private void radioButton_3DSkew_CheckedChanged(object sender, EventArgs e)
        {
            // Guard: explicit as-check
            RadioButton radioButton = sender as RadioButton;
            if (radioButton == null)
                return;
            // Same pattern again, for the 3D skew group's two buttons.
            if (radioButton == this.radioButton_3DBox3D)
                this.pictureBox_3DSkew.Image = (Image)LocalResources.skew_3d_box;
            else if (radioButton == this.radioButton_TwoSkewTriangles3D)
                this.pictureBox_3DSkew.Image = (Image)LocalResources.skew_3d_triangles;
            if (this.m_bInitializing || !radioButton.Checked)
                return;
            if (radioButton == this.radioButton_3DBox3D)
                PnPIsoSettingsAccess.IsoSettingsInteractor.Show3DSkewsAs = IsoSettingsInteractor.ShowSkewsUI.Box3D;
            else if (radioButton == this.radioButton_TwoSkewTriangles3D)
                PnPIsoSettingsAccess.IsoSettingsInteractor.Show3DSkewsAs = IsoSettingsInteractor.ShowSkewsUI.TwoTriangles;
        }

        private void numericUpDown_ShowAsFallUpTo_ValueChanged(object sender, EventArgs e)
        {
            if (this.m_bInitializing)
                return;
            // Converts the control's decimal to the stored double; for example, 10.00 is stored as
            // 10.0.
            PnPIsoSettingsAccess.IsoSettingsInteractor.ShowFallsUpto = (double)this.numericUpDown_ShowAsFallUpTo.Value;
        }

        private void checkBox_DisplaySkewAngle_CheckedChanged(object sender, EventArgs e)
        {
            if (this.m_bInitializing)
                return;
            PnPIsoSettingsAccess.IsoSettingsInteractor.DisplaySkewAngle = this.checkBox_DisplaySkewAngle.Checked;
        }

        /// <summary>
        /// Validated runs once focus leaves the combo box, so both typed text and list picks are
        /// stored at that point.
        /// </summary>
        private void comboBox_HatchPercentage_Validated(object sender, EventArgs e)
        {
            if (this.m_bInitializing)
                return;
            double result = double.NegativeInfinity;
            // Text that doesn't parse as a double in the current culture, such as "abc", is
            // ignored. The stored value stays as it was, and the text is not reset to it. Text of
            // "25" stores 25.0.
            if (!double.TryParse(this.comboBox_HatchPercentage.Text, out result))
                return;
            PnPIsoSettingsAccess.IsoSettingsInteractor.HatchPercentage = result;
        }

        private void comboBox_ShowFallsAs_SelectedIndexChanged(
          object sender,
          EventArgs e)
        {
            if (this.m_bInitializing)
                return;
            // An index of -1 is mapped to NoViewport by the converter.
            PnPIsoSettingsAccess.IsoSettingsInteractor.ShowFallsAs = this.ConvertIndexToShowFallsUI(this.comboBox_ShowFallsAs.SelectedIndex);
        }

        /// <summary>
        /// The combo box is OwnerDrawFixed, so its items appear only through this handler. The
        /// drawing is handed to IsometricPaths.DrawIsoStyleItems.
        /// </summary>
        private void comboBox_IsoStyle_DrawItem(object sender, DrawItemEventArgs e)
        {
            IsometricPaths.DrawIsoStyleItems(sender, e, this.comboBox_IsoStyle);
        }

        /// <summary>
        /// Both text boxes share this handler, so leaving either one stores the horizontal and
        /// vertical suffixes together.
        /// </summary>
        private void textBox_HorizontalVertical_Validated(object sender, EventArgs e)
        {
            if (this.m_bInitializing)
                return;
            string horizontal = this.textBox_Horizontal.Text;
            string vertical = this.textBox_Vertical.Text;
            PnPIsoSettingsAccess.IsoSettingsInteractor.SetHVAngleSuffix(horizontal, vertical);
        }

        private void button_NewIsoStyle_Click(object sender, EventArgs e)
        {
            // Any answer other than OK to the save prompt cancels before the new-style dialog
            // opens.
            if (PnP3dUtils.TaskDialogResult.OK != PnP3dUtils.SaveChangesToIsoStyleTaskDlg())
                return;
            CreateNewIsoType createNewIsoType = new CreateNewIsoType();
            // Shown modally through AutoCAD with this control as owner. Cancelling leaves the list
            // and the settings unchanged.
            if (DialogResult.OK != Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog((IWin32Window)this, (Form)createNewIsoType))
                return;
            PnPIsoSettingsAccess.Load(createNewIsoType.GetNewIsoType());
            // Rebuilding the list makes the new style appear. InitIsoTypeComboBox may itself
            // select and load the style at the switch index. Assigning Text afterwards selects the
            // item whose shown text equals the new style's name.
            this.InitIsoTypeComboBox();
            this.comboBox_IsoStyle.Text = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName;
        }

        private void XMLEditor_button_Click(object sender, EventArgs e)
        {
            // The button is disabled while the editor runs, so it can't be started twice. The page
            // is refreshed only when EnableXMLEditor returns true.
            this.XMLEditor_button.Enabled = false;
            if (PnP3dUtils.EnableXMLEditor(this.Handle))
                this.RefreshForm();
            this.XMLEditor_button.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the two tooltips created in InitializeComponent.
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Each default Checked or Value is set before its handler is attached, so
        /// those defaults raise no handler here. m_bInitializing is not set during this method.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(IsometricSlopedDimensionsUserControl));
            this.groupBox_Falls = new GroupBox();
            this.label_unit = new Label();
            this.numericUpDown_ShowAsFallUpTo = new NumericUpDown();
            this.label_Show_FALL_Up = new Label();
            this.comboBox_ShowFallsAs = new ComboBox();
            this.label_Show_Falls_As = new Label();
            this.groupBox_Skews = new GroupBox();
            this.label_3DSkew = new Label();
            this.pictureBox_3DSkew = new PictureBox();
            this.label_2DHorizontalSkew = new Label();
            this.pictureBox_2DHorizontalSkew = new PictureBox();
            this.pictureBox_2DSkew = new PictureBox();
            this.label_Show_2D_Skews_As = new Label();
            this.panel_2DHorizontalSkews = new Panel();
            this.radioButton_3DBox2D = new RadioButton();
            this.radioButton_2DTriangleWithFall = new RadioButton();
            this.radioButton_TwoSkewTriangles2D = new RadioButton();
            this.panel_2DSkews = new Panel();
            this.radioButton_SkewBox = new RadioButton();
            this.radioButton_SkewTriangleWithNormal = new RadioButton();
            this.radioButton_SkewTriangleWithAlternate = new RadioButton();
            this.panel_3DSkews = new Panel();
            this.radioButton_3DBox3D = new RadioButton();
            this.radioButton_TwoSkewTriangles3D = new RadioButton();
            this.panel_SlopedDimensions = new Panel();
            this.XMLEditor_button = new Button();
            this.button_NewIsoStyle = new Button();
            this.comboBox_IsoStyle = new ComboBox();
            this.groupBox2 = new GroupBox();
            this.textBox_Vertical = new TextBox();
            this.textBox_Horizontal = new TextBox();
            this.label_Vertical = new Label();
            this.label_Horizontal = new Label();
            this.checkBox_DisplaySkewAngle = new CheckBox();
            this.comboBox_HatchPercentage = new ComboBox();
            this.label_Percentage = new Label();
            this.toolTip_Main = new ToolTip(this.components);
            this.toolTip_XMLEditor = new ToolTip(this.components);
            this.groupBox_Falls.SuspendLayout();
            ((ISupportInitialize)this.numericUpDown_ShowAsFallUpTo).BeginInit();
            this.groupBox_Skews.SuspendLayout();
            ((ISupportInitialize)this.pictureBox_3DSkew).BeginInit();
            ((ISupportInitialize)this.pictureBox_2DHorizontalSkew).BeginInit();
            ((ISupportInitialize)this.pictureBox_2DSkew).BeginInit();
            this.panel_2DHorizontalSkews.SuspendLayout();
            this.panel_2DSkews.SuspendLayout();
            this.panel_3DSkews.SuspendLayout();
            this.panel_SlopedDimensions.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_Falls
            // 
            this.groupBox_Falls.Controls.Add(this.label_unit);
            this.groupBox_Falls.Controls.Add(this.numericUpDown_ShowAsFallUpTo);
            this.groupBox_Falls.Controls.Add(this.label_Show_FALL_Up);
            this.groupBox_Falls.Controls.Add(this.comboBox_ShowFallsAs);
            this.groupBox_Falls.Controls.Add(this.label_Show_Falls_As);
            resources.ApplyResources(this.groupBox_Falls, "groupBox_Falls");
            this.groupBox_Falls.Name = "groupBox_Falls";
            this.groupBox_Falls.TabStop = false;
            // 
            // label_unit
            // 
            resources.ApplyResources(this.label_unit, "label_unit");
            this.label_unit.Name = "label_unit";
            // 
            // numericUpDown_ShowAsFallUpTo
            // 
            this.numericUpDown_ShowAsFallUpTo.BackColor = SystemColors.Window;
            this.numericUpDown_ShowAsFallUpTo.DecimalPlaces = 2;
            resources.ApplyResources(this.numericUpDown_ShowAsFallUpTo, "numericUpDown_ShowAsFallUpTo");
            this.numericUpDown_ShowAsFallUpTo.Maximum = new decimal(new int[] { 8999, 0, 0, 131072 });
            this.numericUpDown_ShowAsFallUpTo.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
            this.numericUpDown_ShowAsFallUpTo.Name = "numericUpDown_ShowAsFallUpTo";
            this.numericUpDown_ShowAsFallUpTo.Value = new decimal(new int[] { 10, 0, 0, 0 });
            this.numericUpDown_ShowAsFallUpTo.ValueChanged += new EventHandler(this.numericUpDown_ShowAsFallUpTo_ValueChanged);
            // 
            // label_Show_FALL_Up
            // 
            resources.ApplyResources(this.label_Show_FALL_Up, "label_Show_FALL_Up");
            this.label_Show_FALL_Up.Name = "label_Show_FALL_Up";
            // 
            // comboBox_ShowFallsAs
            // 
            this.comboBox_ShowFallsAs.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_ShowFallsAs.DropDownWidth = 200;
            this.comboBox_ShowFallsAs.FormattingEnabled = true;
            this.comboBox_ShowFallsAs.Items.AddRange(new object[] {
                resources.GetString("comboBox_ShowFallsAs.Items"),
                resources.GetString("comboBox_ShowFallsAs.Items1"),
                resources.GetString("comboBox_ShowFallsAs.Items2"),
                resources.GetString("comboBox_ShowFallsAs.Items3"),
                resources.GetString("comboBox_ShowFallsAs.Items4"),
                resources.GetString("comboBox_ShowFallsAs.Items5"),
                resources.GetString("comboBox_ShowFallsAs.Items6")});
            resources.ApplyResources(this.comboBox_ShowFallsAs, "comboBox_ShowFallsAs");
            this.comboBox_ShowFallsAs.Name = "comboBox_ShowFallsAs";
            this.comboBox_ShowFallsAs.SelectedIndexChanged += new EventHandler(this.comboBox_ShowFallsAs_SelectedIndexChanged);
            // 
            // label_Show_Falls_As
            // 
            resources.ApplyResources(this.label_Show_Falls_As, "label_Show_Falls_As");
            this.label_Show_Falls_As.Name = "label_Show_Falls_As";
            // 
            // groupBox_Skews
            // 
            resources.ApplyResources(this.groupBox_Skews, "groupBox_Skews");
            this.groupBox_Skews.Controls.Add(this.label_3DSkew);
            this.groupBox_Skews.Controls.Add(this.pictureBox_3DSkew);
            this.groupBox_Skews.Controls.Add(this.label_2DHorizontalSkew);
            this.groupBox_Skews.Controls.Add(this.pictureBox_2DHorizontalSkew);
            this.groupBox_Skews.Controls.Add(this.pictureBox_2DSkew);
            this.groupBox_Skews.Controls.Add(this.label_Show_2D_Skews_As);
            this.groupBox_Skews.Controls.Add(this.panel_2DHorizontalSkews);
            this.groupBox_Skews.Controls.Add(this.panel_2DSkews);
            this.groupBox_Skews.Controls.Add(this.panel_3DSkews);
            this.groupBox_Skews.Name = "groupBox_Skews";
            this.groupBox_Skews.TabStop = false;
            // 
            // label_3DSkew
            // 
            resources.ApplyResources(this.label_3DSkew, "label_3DSkew");
            this.label_3DSkew.Name = "label_3DSkew";
            // 
            // pictureBox_3DSkew
            // 
            resources.ApplyResources(this.pictureBox_3DSkew, "pictureBox_3DSkew");
            this.pictureBox_3DSkew.Name = "pictureBox_3DSkew";
            this.pictureBox_3DSkew.TabStop = false;
            // 
            // label_2DHorizontalSkew
            // 
            resources.ApplyResources(this.label_2DHorizontalSkew, "label_2DHorizontalSkew");
            this.label_2DHorizontalSkew.Name = "label_2DHorizontalSkew";
            // 
            // pictureBox_2DHorizontalSkew
            // 
            resources.ApplyResources(this.pictureBox_2DHorizontalSkew, "pictureBox_2DHorizontalSkew");
            this.pictureBox_2DHorizontalSkew.Name = "pictureBox_2DHorizontalSkew";
            this.pictureBox_2DHorizontalSkew.TabStop = false;
            // 
            // pictureBox_2DSkew
            // 
            resources.ApplyResources(this.pictureBox_2DSkew, "pictureBox_2DSkew");
            this.pictureBox_2DSkew.Name = "pictureBox_2DSkew";
            this.pictureBox_2DSkew.TabStop = false;
            // 
            // label_Show_2D_Skews_As
            // 
            resources.ApplyResources(this.label_Show_2D_Skews_As, "label_Show_2D_Skews_As");
            this.label_Show_2D_Skews_As.Name = "label_Show_2D_Skews_As";
            // 
            // panel_2DHorizontalSkews
            // 
            this.panel_2DHorizontalSkews.Controls.Add(this.radioButton_3DBox2D);
            this.panel_2DHorizontalSkews.Controls.Add(this.radioButton_2DTriangleWithFall);
            this.panel_2DHorizontalSkews.Controls.Add(this.radioButton_TwoSkewTriangles2D);
            resources.ApplyResources(this.panel_2DHorizontalSkews, "panel_2DHorizontalSkews");
            this.panel_2DHorizontalSkews.Name = "panel_2DHorizontalSkews";
            // 
            // radioButton_3DBox2D
            // 
            resources.ApplyResources(this.radioButton_3DBox2D, "radioButton_3DBox2D");
            this.radioButton_3DBox2D.Name = "radioButton_3DBox2D";
            this.radioButton_3DBox2D.UseVisualStyleBackColor = true;
            this.radioButton_3DBox2D.CheckedChanged += new EventHandler(this.radioButton_2DHorizontalSkew_CheckedChanged);
            // 
            // radioButton_2DTriangleWithFall
            // 
            resources.ApplyResources(this.radioButton_2DTriangleWithFall, "radioButton_2DTriangleWithFall");
            this.radioButton_2DTriangleWithFall.Checked = true;
            this.radioButton_2DTriangleWithFall.Name = "radioButton_2DTriangleWithFall";
            this.radioButton_2DTriangleWithFall.TabStop = true;
            this.radioButton_2DTriangleWithFall.UseVisualStyleBackColor = true;
            this.radioButton_2DTriangleWithFall.CheckedChanged += new EventHandler(this.radioButton_2DHorizontalSkew_CheckedChanged);
            // 
            // radioButton_TwoSkewTriangles2D
            // 
            resources.ApplyResources(this.radioButton_TwoSkewTriangles2D, "radioButton_TwoSkewTriangles2D");
            this.radioButton_TwoSkewTriangles2D.Name = "radioButton_TwoSkewTriangles2D";
            this.radioButton_TwoSkewTriangles2D.UseVisualStyleBackColor = true;
            this.radioButton_TwoSkewTriangles2D.CheckedChanged += new EventHandler(this.radioButton_2DHorizontalSkew_CheckedChanged);
            // 
            // panel_2DSkews
            // 
            this.panel_2DSkews.Controls.Add(this.radioButton_SkewBox);
            this.panel_2DSkews.Controls.Add(this.radioButton_SkewTriangleWithNormal);
            this.panel_2DSkews.Controls.Add(this.radioButton_SkewTriangleWithAlternate);
            resources.ApplyResources(this.panel_2DSkews, "panel_2DSkews");
            this.panel_2DSkews.Name = "panel_2DSkews";
            // 
            // radioButton_SkewBox
            // 
            resources.ApplyResources(this.radioButton_SkewBox, "radioButton_SkewBox");
            this.radioButton_SkewBox.Name = "radioButton_SkewBox";
            this.radioButton_SkewBox.UseVisualStyleBackColor = true;
            this.radioButton_SkewBox.CheckedChanged += new EventHandler(this.radioButton_2DSkew_CheckedChanged);
            // 
            // radioButton_SkewTriangleWithNormal
            // 
            resources.ApplyResources(this.radioButton_SkewTriangleWithNormal, "radioButton_SkewTriangleWithNormal");
            this.radioButton_SkewTriangleWithNormal.Checked = true;
            this.radioButton_SkewTriangleWithNormal.Name = "radioButton_SkewTriangleWithNormal";
            this.radioButton_SkewTriangleWithNormal.TabStop = true;
            this.radioButton_SkewTriangleWithNormal.UseVisualStyleBackColor = true;
            this.radioButton_SkewTriangleWithNormal.CheckedChanged += new EventHandler(this.radioButton_2DSkew_CheckedChanged);
            // 
            // radioButton_SkewTriangleWithAlternate
            // 
            resources.ApplyResources(this.radioButton_SkewTriangleWithAlternate, "radioButton_SkewTriangleWithAlternate");
            this.radioButton_SkewTriangleWithAlternate.Name = "radioButton_SkewTriangleWithAlternate";
            this.radioButton_SkewTriangleWithAlternate.UseVisualStyleBackColor = true;
            this.radioButton_SkewTriangleWithAlternate.CheckedChanged += new EventHandler(this.radioButton_2DSkew_CheckedChanged);
            // 
            // panel_3DSkews
            // 
            this.panel_3DSkews.Controls.Add(this.radioButton_3DBox3D);
            this.panel_3DSkews.Controls.Add(this.radioButton_TwoSkewTriangles3D);
            resources.ApplyResources(this.panel_3DSkews, "panel_3DSkews");
            this.panel_3DSkews.Name = "panel_3DSkews";
            // 
            // radioButton_3DBox3D
            // 
            resources.ApplyResources(this.radioButton_3DBox3D, "radioButton_3DBox3D");
            this.radioButton_3DBox3D.Checked = true;
            this.radioButton_3DBox3D.Name = "radioButton_3DBox3D";
            this.radioButton_3DBox3D.TabStop = true;
            this.radioButton_3DBox3D.UseVisualStyleBackColor = true;
            this.radioButton_3DBox3D.CheckedChanged += new EventHandler(this.radioButton_3DSkew_CheckedChanged);
            // 
            // radioButton_TwoSkewTriangles3D
            // 
            resources.ApplyResources(this.radioButton_TwoSkewTriangles3D, "radioButton_TwoSkewTriangles3D");
            this.radioButton_TwoSkewTriangles3D.Name = "radioButton_TwoSkewTriangles3D";
            this.radioButton_TwoSkewTriangles3D.UseVisualStyleBackColor = true;
            this.radioButton_TwoSkewTriangles3D.CheckedChanged += new EventHandler(this.radioButton_3DSkew_CheckedChanged);
            // 
            // panel_SlopedDimensions
            // 
            this.panel_SlopedDimensions.Controls.Add(this.XMLEditor_button);
            this.panel_SlopedDimensions.Controls.Add(this.button_NewIsoStyle);
            this.panel_SlopedDimensions.Controls.Add(this.comboBox_IsoStyle);
            this.panel_SlopedDimensions.Controls.Add(this.groupBox2);
            this.panel_SlopedDimensions.Controls.Add(this.groupBox_Skews);
            this.panel_SlopedDimensions.Controls.Add(this.groupBox_Falls);
            resources.ApplyResources(this.panel_SlopedDimensions, "panel_SlopedDimensions");
            this.panel_SlopedDimensions.Name = "panel_SlopedDimensions";
            // 
            // XMLEditor_button
            // 
            resources.ApplyResources(this.XMLEditor_button, "XMLEditor_button");
            this.XMLEditor_button.BackColor = Color.White;
            this.XMLEditor_button.Name = "XMLEditor_button";
            this.toolTip_XMLEditor.ToolTipTitle = resources.GetString("XMLEditor_button.ToolTipTitle");
            this.toolTip_XMLEditor.SetToolTip(this.XMLEditor_button, resources.GetString("XMLEditor_button.ToolTip"));
            this.XMLEditor_button.UseVisualStyleBackColor = false;
            this.XMLEditor_button.Click += new EventHandler(this.XMLEditor_button_Click);
            // 
            // button_NewIsoStyle
            // 
            resources.ApplyResources(this.button_NewIsoStyle, "button_NewIsoStyle");
            this.button_NewIsoStyle.Name = "button_NewIsoStyle";
            this.toolTip_Main.SetToolTip(this.button_NewIsoStyle, resources.GetString("button_NewIsoStyle.ToolTip"));
            this.button_NewIsoStyle.UseVisualStyleBackColor = false;
            this.button_NewIsoStyle.Click += new EventHandler(this.button_NewIsoStyle_Click);
            // 
            // comboBox_IsoStyle
            // 
            this.comboBox_IsoStyle.DisplayMember = "IsoDisplayName";
            this.comboBox_IsoStyle.DrawMode = DrawMode.OwnerDrawFixed;
            this.comboBox_IsoStyle.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_IsoStyle.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_IsoStyle, "comboBox_IsoStyle");
            this.comboBox_IsoStyle.Name = "comboBox_IsoStyle";
            this.comboBox_IsoStyle.ValueMember = "IsoStyleName";
            this.comboBox_IsoStyle.DrawItem += new DrawItemEventHandler(this.comboBox_IsoStyle_DrawItem);
            this.comboBox_IsoStyle.SelectedIndexChanged += new EventHandler(this.comboBox_IsoStyle_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.textBox_Vertical);
            this.groupBox2.Controls.Add(this.textBox_Horizontal);
            this.groupBox2.Controls.Add(this.label_Vertical);
            this.groupBox2.Controls.Add(this.label_Horizontal);
            this.groupBox2.Controls.Add(this.checkBox_DisplaySkewAngle);
            this.groupBox2.Controls.Add(this.comboBox_HatchPercentage);
            this.groupBox2.Controls.Add(this.label_Percentage);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // textBox_Vertical
            // 
            resources.ApplyResources(this.textBox_Vertical, "textBox_Vertical");
            this.textBox_Vertical.Name = "textBox_Vertical";
            this.textBox_Vertical.Validated += new EventHandler(this.textBox_HorizontalVertical_Validated);
            // 
            // textBox_Horizontal
            // 
            resources.ApplyResources(this.textBox_Horizontal, "textBox_Horizontal");
            this.textBox_Horizontal.Name = "textBox_Horizontal";
            this.textBox_Horizontal.Validated += new EventHandler(this.textBox_HorizontalVertical_Validated);
            // 
            // label_Vertical
            // 
            resources.ApplyResources(this.label_Vertical, "label_Vertical");
            this.label_Vertical.Name = "label_Vertical";
            // 
            // label_Horizontal
            // 
            resources.ApplyResources(this.label_Horizontal, "label_Horizontal");
            this.label_Horizontal.Name = "label_Horizontal";
            // 
            // checkBox_DisplaySkewAngle
            // 
            resources.ApplyResources(this.checkBox_DisplaySkewAngle, "checkBox_DisplaySkewAngle");
            this.checkBox_DisplaySkewAngle.Checked = true;
            this.checkBox_DisplaySkewAngle.CheckState = CheckState.Checked;
            this.checkBox_DisplaySkewAngle.Name = "checkBox_DisplaySkewAngle";
            this.toolTip_Main.SetToolTip(this.checkBox_DisplaySkewAngle, resources.GetString("checkBox_DisplaySkewAngle.ToolTip"));
            this.checkBox_DisplaySkewAngle.UseVisualStyleBackColor = true;
            this.checkBox_DisplaySkewAngle.CheckedChanged += new EventHandler(this.checkBox_DisplaySkewAngle_CheckedChanged);
            // 
            // comboBox_HatchPercentage
            // 
            resources.ApplyResources(this.comboBox_HatchPercentage, "comboBox_HatchPercentage");
            this.comboBox_HatchPercentage.FormattingEnabled = true;
            this.comboBox_HatchPercentage.Items.AddRange(new object[] {
                resources.GetString("comboBox_HatchPercentage.Items"),
                resources.GetString("comboBox_HatchPercentage.Items1"),
                resources.GetString("comboBox_HatchPercentage.Items2"),
                resources.GetString("comboBox_HatchPercentage.Items3"),
                resources.GetString("comboBox_HatchPercentage.Items4")});
            this.comboBox_HatchPercentage.Name = "comboBox_HatchPercentage";
            this.comboBox_HatchPercentage.Validated += new EventHandler(this.comboBox_HatchPercentage_Validated);
            // 
            // label_Percentage
            // 
            resources.ApplyResources(this.label_Percentage, "label_Percentage");
            this.label_Percentage.Name = "label_Percentage";
            // 
            // IsometricSlopedDimensionsUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel_SlopedDimensions);
            this.Name = "IsometricSlopedDimensionsUserControl";
            this.groupBox_Falls.ResumeLayout(false);
            this.groupBox_Falls.PerformLayout();
            ((ISupportInitialize)this.numericUpDown_ShowAsFallUpTo).EndInit();
            this.groupBox_Skews.ResumeLayout(false);
            this.groupBox_Skews.PerformLayout();
            ((ISupportInitialize)this.pictureBox_3DSkew).EndInit();
            ((ISupportInitialize)this.pictureBox_2DHorizontalSkew).EndInit();
            ((ISupportInitialize)this.pictureBox_2DSkew).EndInit();
            this.panel_2DHorizontalSkews.ResumeLayout(false);
            this.panel_2DHorizontalSkews.PerformLayout();
            this.panel_2DSkews.ResumeLayout(false);
            this.panel_2DSkews.PerformLayout();
            this.panel_3DSkews.ResumeLayout(false);
            this.panel_3DSkews.PerformLayout();
            this.panel_SlopedDimensions.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
