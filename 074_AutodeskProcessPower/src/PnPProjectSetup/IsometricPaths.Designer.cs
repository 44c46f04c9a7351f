using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup;

public partial class IsometricPaths : UserControl
{
    private System.ComponentModel.IContainer components = null;

    private ComboBox comboBox_IsoType;
    private Button button_NewType;

    private GroupBox groupBox_Path;
    private Panel panel_IsoStyleSetup;

    private GroupBox groupBox_FieldWelds;
    private Label label4;
    private CheckBox checkBox_PlaceFieldWelds;
    private TextBox textBox_MaxPipeLength;
    private Label label_MakeupLength;
    private CheckBox checkBox_AddMakeupLength;
    private TextBox textBox_MakeupLength;

    private GroupBox groupBox_Spools;
    private TextBox textBox_Height;
    private Label label_SpoolSizing;
    private ComboBox comboBox_SpoolSizing;
    private TextBox textBox_Width;
    private Label label_Length;
    private Label label_Width;
    private TextBox textBox_Length;
    private Label label_Height;

    private ToolTip toolTip_Main;
    private ToolTip toolTip_XMLEditor;

    private Button button_ProdDir;
    private Label label_Template;
    private TextBox textBox_IsoStyleFilesDir;
    private Button button_QuickDir;
    private TextBox textBox_ProdIsoDir;
    private Label label_ProdIsoDir;
    private TextBox textBox_QuickIsoDir;
    private Label label_QuickIsoDir;

    private GroupBox groupBox_FileName;

    private ComboBox comboBox_spoolNaming;

    private GroupBox groupBox_DrawingType;
    private RadioButton radioButton_Spool;
    private RadioButton radioButton_Isometric;
    private GroupBox groupBox_TableOverflow;
    private RadioButton radioButton_SplitIso;
    private Label label_TableOverflow;
    private RadioButton radioButton_Overflow;
    private Label label7;
    private Label label_WeightMoreInfo;
    private Label label_WeightUnit;
    private Label label_Weight;
    private TextBox textBox_Weight;
    private Button XMLEditor_button;
    private CheckBox checkBox_AddMakeupLengthToSpools;
    System.Windows.Forms.Integration.ElementHost token_host;
    Panel token_panel;

    #region Component Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IsometricPaths));
        this.comboBox_IsoType = new System.Windows.Forms.ComboBox();
        this.button_NewType = new System.Windows.Forms.Button();
        this.groupBox_Path = new System.Windows.Forms.GroupBox();
        this.button_ProdDir = new System.Windows.Forms.Button();
        this.label_Template = new System.Windows.Forms.Label();
        this.textBox_IsoStyleFilesDir = new System.Windows.Forms.TextBox();
        this.button_QuickDir = new System.Windows.Forms.Button();
        this.textBox_ProdIsoDir = new System.Windows.Forms.TextBox();
        this.label_ProdIsoDir = new System.Windows.Forms.Label();
        this.textBox_QuickIsoDir = new System.Windows.Forms.TextBox();
        this.label_QuickIsoDir = new System.Windows.Forms.Label();
        this.panel_IsoStyleSetup = new System.Windows.Forms.Panel();
        this.XMLEditor_button = new System.Windows.Forms.Button();
        this.groupBox_DrawingType = new System.Windows.Forms.GroupBox();
        this.radioButton_Spool = new System.Windows.Forms.RadioButton();
        this.radioButton_Isometric = new System.Windows.Forms.RadioButton();
        this.groupBox_TableOverflow = new System.Windows.Forms.GroupBox();
        this.radioButton_SplitIso = new System.Windows.Forms.RadioButton();
        this.label_TableOverflow = new System.Windows.Forms.Label();
        this.radioButton_Overflow = new System.Windows.Forms.RadioButton();
        this.groupBox_FileName = new System.Windows.Forms.GroupBox();
        this.token_panel = new System.Windows.Forms.Panel();
        this.token_host = new System.Windows.Forms.Integration.ElementHost();
        this.groupBox_FieldWelds = new System.Windows.Forms.GroupBox();
        this.checkBox_AddMakeupLengthToSpools = new System.Windows.Forms.CheckBox();
        this.label4 = new System.Windows.Forms.Label();
        this.checkBox_PlaceFieldWelds = new System.Windows.Forms.CheckBox();
        this.textBox_MaxPipeLength = new System.Windows.Forms.TextBox();
        this.label_MakeupLength = new System.Windows.Forms.Label();
        this.checkBox_AddMakeupLength = new System.Windows.Forms.CheckBox();
        this.textBox_MakeupLength = new System.Windows.Forms.TextBox();
        this.groupBox_Spools = new System.Windows.Forms.GroupBox();
        this.label_WeightMoreInfo = new System.Windows.Forms.Label();
        this.label7 = new System.Windows.Forms.Label();
        this.label_WeightUnit = new System.Windows.Forms.Label();
        this.comboBox_spoolNaming = new System.Windows.Forms.ComboBox();
        this.label_Weight = new System.Windows.Forms.Label();
        this.textBox_Weight = new System.Windows.Forms.TextBox();
        this.textBox_Height = new System.Windows.Forms.TextBox();
        this.label_SpoolSizing = new System.Windows.Forms.Label();
        this.comboBox_SpoolSizing = new System.Windows.Forms.ComboBox();
        this.textBox_Width = new System.Windows.Forms.TextBox();
        this.label_Length = new System.Windows.Forms.Label();
        this.label_Width = new System.Windows.Forms.Label();
        this.textBox_Length = new System.Windows.Forms.TextBox();
        this.label_Height = new System.Windows.Forms.Label();
        this.toolTip_Main = new System.Windows.Forms.ToolTip(this.components);
        this.toolTip_XMLEditor = new System.Windows.Forms.ToolTip(this.components);
        this.groupBox_Path.SuspendLayout();
        this.panel_IsoStyleSetup.SuspendLayout();
        this.groupBox_DrawingType.SuspendLayout();
        this.groupBox_TableOverflow.SuspendLayout();
        this.groupBox_FileName.SuspendLayout();
        this.token_panel.SuspendLayout();
        this.groupBox_FieldWelds.SuspendLayout();
        this.groupBox_Spools.SuspendLayout();
        this.SuspendLayout();
        // 
        // comboBox_IsoType
        // 
        this.comboBox_IsoType.DisplayMember = "IsoDisplayName";
        this.comboBox_IsoType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        this.comboBox_IsoType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBox_IsoType.FormattingEnabled = true;
        resources.ApplyResources(this.comboBox_IsoType, "comboBox_IsoType");
        this.comboBox_IsoType.Name = "comboBox_IsoType";
        this.comboBox_IsoType.ValueMember = "IsoStyleName";
        this.comboBox_IsoType.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox_IsoType_DrawItem);
        this.comboBox_IsoType.SelectedIndexChanged += new System.EventHandler(this.comboBox_IsoType_SelectedIndexChanged);
        // 
        // button_NewType
        // 
        resources.ApplyResources(this.button_NewType, "button_NewType");
        this.button_NewType.Name = "button_NewType";
        this.toolTip_Main.SetToolTip(this.button_NewType, resources.GetString("button_NewType.ToolTip"));
        this.button_NewType.UseVisualStyleBackColor = false;
        this.button_NewType.Click += new System.EventHandler(this.click_buttonNewType);
        // 
        // groupBox_Path
        // 
        resources.ApplyResources(this.groupBox_Path, "groupBox_Path");
        this.groupBox_Path.Controls.Add(this.button_ProdDir);
        this.groupBox_Path.Controls.Add(this.label_Template);
        this.groupBox_Path.Controls.Add(this.textBox_IsoStyleFilesDir);
        this.groupBox_Path.Controls.Add(this.button_QuickDir);
        this.groupBox_Path.Controls.Add(this.textBox_ProdIsoDir);
        this.groupBox_Path.Controls.Add(this.label_ProdIsoDir);
        this.groupBox_Path.Controls.Add(this.textBox_QuickIsoDir);
        this.groupBox_Path.Controls.Add(this.label_QuickIsoDir);
        this.groupBox_Path.Name = "groupBox_Path";
        this.groupBox_Path.TabStop = false;
        // 
        // button_ProdDir
        // 
        resources.ApplyResources(this.button_ProdDir, "button_ProdDir");
        this.button_ProdDir.CausesValidation = false;
        this.button_ProdDir.Name = "button_ProdDir";
        this.button_ProdDir.UseVisualStyleBackColor = true;
        this.button_ProdDir.Click += new System.EventHandler(this.button_ProdDir_Click);
        // 
        // label_Template
        // 
        resources.ApplyResources(this.label_Template, "label_Template");
        this.label_Template.Name = "label_Template";
        // 
        // textBox_IsoStyleFilesDir
        // 
        resources.ApplyResources(this.textBox_IsoStyleFilesDir, "textBox_IsoStyleFilesDir");
        this.textBox_IsoStyleFilesDir.Name = "textBox_IsoStyleFilesDir";
        this.textBox_IsoStyleFilesDir.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_IsoStyleFilesDir_Validating);
        this.textBox_IsoStyleFilesDir.Validated += new System.EventHandler(this.textBox_IsoStyleFilesDir_Validated);
        // 
        // button_QuickDir
        // 
        resources.ApplyResources(this.button_QuickDir, "button_QuickDir");
        this.button_QuickDir.CausesValidation = false;
        this.button_QuickDir.Name = "button_QuickDir";
        this.button_QuickDir.UseVisualStyleBackColor = true;
        this.button_QuickDir.Click += new System.EventHandler(this.button_QuickDir_Click);
        // 
        // textBox_ProdIsoDir
        // 
        resources.ApplyResources(this.textBox_ProdIsoDir, "textBox_ProdIsoDir");
        this.textBox_ProdIsoDir.Name = "textBox_ProdIsoDir";
        this.textBox_ProdIsoDir.Leave += new System.EventHandler(this.textBox_ProdIsoDir_Leave);
        this.textBox_ProdIsoDir.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_ProdIsoDir_Validating);
        this.textBox_ProdIsoDir.Validated += new System.EventHandler(this.textBox_ProdIsoDir_Validated);
        // 
        // label_ProdIsoDir
        // 
        resources.ApplyResources(this.label_ProdIsoDir, "label_ProdIsoDir");
        this.label_ProdIsoDir.Name = "label_ProdIsoDir";
        // 
        // textBox_QuickIsoDir
        // 
        resources.ApplyResources(this.textBox_QuickIsoDir, "textBox_QuickIsoDir");
        this.textBox_QuickIsoDir.Name = "textBox_QuickIsoDir";
        this.textBox_QuickIsoDir.Leave += new System.EventHandler(this.textBox_QuickIsoDir_Leave);
        this.textBox_QuickIsoDir.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_QuickIsoDir_Validating);
        this.textBox_QuickIsoDir.Validated += new System.EventHandler(this.textBox_QuickIsoDir_Validated);
        // 
        // label_QuickIsoDir
        // 
        resources.ApplyResources(this.label_QuickIsoDir, "label_QuickIsoDir");
        this.label_QuickIsoDir.Name = "label_QuickIsoDir";
        // 
        // panel_IsoStyleSetup
        // 
        this.panel_IsoStyleSetup.Controls.Add(this.XMLEditor_button);
        this.panel_IsoStyleSetup.Controls.Add(this.groupBox_DrawingType);
        this.panel_IsoStyleSetup.Controls.Add(this.groupBox_TableOverflow);
        this.panel_IsoStyleSetup.Controls.Add(this.groupBox_FileName);
        this.panel_IsoStyleSetup.Controls.Add(this.groupBox_FieldWelds);
        this.panel_IsoStyleSetup.Controls.Add(this.groupBox_Spools);
        this.panel_IsoStyleSetup.Controls.Add(this.groupBox_Path);
        this.panel_IsoStyleSetup.Controls.Add(this.button_NewType);
        this.panel_IsoStyleSetup.Controls.Add(this.comboBox_IsoType);
        resources.ApplyResources(this.panel_IsoStyleSetup, "panel_IsoStyleSetup");
        this.panel_IsoStyleSetup.Name = "panel_IsoStyleSetup";
        // 
        // XMLEditor_button
        // 
        resources.ApplyResources(this.XMLEditor_button, "XMLEditor_button");
        this.XMLEditor_button.BackColor = System.Drawing.Color.White;
        this.XMLEditor_button.FlatAppearance.BorderSize = 0;
        this.XMLEditor_button.Name = "XMLEditor_button";
        this.toolTip_XMLEditor.SetToolTip(this.XMLEditor_button, resources.GetString("XMLEditor_button.ToolTip"));
        this.XMLEditor_button.UseVisualStyleBackColor = false;
        this.XMLEditor_button.Click += new System.EventHandler(this.XMLEditor_button_Click);
        // 
        // groupBox_DrawingType
        // 
        this.groupBox_DrawingType.Controls.Add(this.radioButton_Spool);
        this.groupBox_DrawingType.Controls.Add(this.radioButton_Isometric);
        resources.ApplyResources(this.groupBox_DrawingType, "groupBox_DrawingType");
        this.groupBox_DrawingType.Name = "groupBox_DrawingType";
        this.groupBox_DrawingType.TabStop = false;
        // 
        // radioButton_Spool
        // 
        resources.ApplyResources(this.radioButton_Spool, "radioButton_Spool");
        this.radioButton_Spool.Name = "radioButton_Spool";
        this.radioButton_Spool.UseVisualStyleBackColor = true;
        this.radioButton_Spool.CheckedChanged += new System.EventHandler(this.radioButton_Spool_CheckedChanged);
        // 
        // radioButton_Isometric
        // 
        resources.ApplyResources(this.radioButton_Isometric, "radioButton_Isometric");
        this.radioButton_Isometric.Checked = true;
        this.radioButton_Isometric.Name = "radioButton_Isometric";
        this.radioButton_Isometric.TabStop = true;
        this.radioButton_Isometric.UseVisualStyleBackColor = true;
        this.radioButton_Isometric.CheckedChanged += new System.EventHandler(this.radioButton_Isometric_CheckedChanged);
        // 
        // groupBox_TableOverflow
        // 
        this.groupBox_TableOverflow.Controls.Add(this.radioButton_SplitIso);
        this.groupBox_TableOverflow.Controls.Add(this.label_TableOverflow);
        this.groupBox_TableOverflow.Controls.Add(this.radioButton_Overflow);
        resources.ApplyResources(this.groupBox_TableOverflow, "groupBox_TableOverflow");
        this.groupBox_TableOverflow.Name = "groupBox_TableOverflow";
        this.groupBox_TableOverflow.TabStop = false;
        // 
        // radioButton_SplitIso
        // 
        resources.ApplyResources(this.radioButton_SplitIso, "radioButton_SplitIso");
        this.radioButton_SplitIso.Name = "radioButton_SplitIso";
        this.radioButton_SplitIso.UseVisualStyleBackColor = true;
        // 
        // label_TableOverflow
        // 
        resources.ApplyResources(this.label_TableOverflow, "label_TableOverflow");
        this.label_TableOverflow.Name = "label_TableOverflow";
        // 
        // radioButton_Overflow
        // 
        resources.ApplyResources(this.radioButton_Overflow, "radioButton_Overflow");
        this.radioButton_Overflow.Checked = true;
        this.radioButton_Overflow.Name = "radioButton_Overflow";
        this.radioButton_Overflow.TabStop = true;
        this.radioButton_Overflow.UseVisualStyleBackColor = true;
        this.radioButton_Overflow.CheckedChanged += new System.EventHandler(this.radioButton_Overflow_CheckedChanged);
        // 
        // groupBox_FileName
        // 
        resources.ApplyResources(this.groupBox_FileName, "groupBox_FileName");
        this.groupBox_FileName.Controls.Add(this.token_panel);
        this.groupBox_FileName.Name = "groupBox_FileName";
        this.groupBox_FileName.TabStop = false;
        // 
        // token_panel
        // 
        resources.ApplyResources(this.token_panel, "token_panel");
        this.token_panel.Controls.Add(this.token_host);
        this.token_panel.Name = "token_panel";
        // 
        // token_host
        // 
        resources.ApplyResources(this.token_host, "token_host");
        this.token_host.Name = "token_host";
        this.token_host.Child = null;
        // 
        // groupBox_FieldWelds
        // 
        resources.ApplyResources(this.groupBox_FieldWelds, "groupBox_FieldWelds");
        this.groupBox_FieldWelds.Controls.Add(this.checkBox_AddMakeupLengthToSpools);
        this.groupBox_FieldWelds.Controls.Add(this.label4);
        this.groupBox_FieldWelds.Controls.Add(this.checkBox_PlaceFieldWelds);
        this.groupBox_FieldWelds.Controls.Add(this.textBox_MaxPipeLength);
        this.groupBox_FieldWelds.Controls.Add(this.label_MakeupLength);
        this.groupBox_FieldWelds.Controls.Add(this.checkBox_AddMakeupLength);
        this.groupBox_FieldWelds.Controls.Add(this.textBox_MakeupLength);
        this.groupBox_FieldWelds.Name = "groupBox_FieldWelds";
        this.groupBox_FieldWelds.TabStop = false;
        // 
        // checkBox_AddMakeupLengthToSpools
        // 
        resources.ApplyResources(this.checkBox_AddMakeupLengthToSpools, "checkBox_AddMakeupLengthToSpools");
        this.checkBox_AddMakeupLengthToSpools.Name = "checkBox_AddMakeupLengthToSpools";
        this.toolTip_Main.SetToolTip(this.checkBox_AddMakeupLengthToSpools, resources.GetString("checkBox_AddMakeupLengthToSpools.ToolTip"));
        this.checkBox_AddMakeupLengthToSpools.UseVisualStyleBackColor = true;
        this.checkBox_AddMakeupLengthToSpools.CheckedChanged += new System.EventHandler(this.checkBox_AddMakeupLengthToSpools_CheckedChanged);
        // 
        // label4
        // 
        resources.ApplyResources(this.label4, "label4");
        this.label4.Name = "label4";
        // 
        // checkBox_PlaceFieldWelds
        // 
        resources.ApplyResources(this.checkBox_PlaceFieldWelds, "checkBox_PlaceFieldWelds");
        this.checkBox_PlaceFieldWelds.Name = "checkBox_PlaceFieldWelds";
        this.toolTip_Main.SetToolTip(this.checkBox_PlaceFieldWelds, resources.GetString("checkBox_PlaceFieldWelds.ToolTip"));
        this.checkBox_PlaceFieldWelds.UseVisualStyleBackColor = true;
        this.checkBox_PlaceFieldWelds.CheckedChanged += new System.EventHandler(this.checkBox_PlaceFieldWelds_CheckedChanged);
        // 
        // textBox_MaxPipeLength
        // 
        resources.ApplyResources(this.textBox_MaxPipeLength, "textBox_MaxPipeLength");
        this.textBox_MaxPipeLength.Name = "textBox_MaxPipeLength";
        this.textBox_MaxPipeLength.Enter += new System.EventHandler(this.textBox_MaxPipeLength_Enter);
        this.textBox_MaxPipeLength.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_MaxPipeLength_Validating);
        this.textBox_MaxPipeLength.Validated += new System.EventHandler(this.textBox_MaxPipeLength_Validated);
        // 
        // label_MakeupLength
        // 
        resources.ApplyResources(this.label_MakeupLength, "label_MakeupLength");
        this.label_MakeupLength.Name = "label_MakeupLength";
        // 
        // checkBox_AddMakeupLength
        // 
        resources.ApplyResources(this.checkBox_AddMakeupLength, "checkBox_AddMakeupLength");
        this.checkBox_AddMakeupLength.Name = "checkBox_AddMakeupLength";
        this.toolTip_Main.SetToolTip(this.checkBox_AddMakeupLength, resources.GetString("checkBox_AddMakeupLength.ToolTip"));
        this.checkBox_AddMakeupLength.UseVisualStyleBackColor = true;
        this.checkBox_AddMakeupLength.CheckedChanged += new System.EventHandler(this.checkBox_AddMakeupLength_CheckedChanged);
        // 
        // textBox_MakeupLength
        // 
        resources.ApplyResources(this.textBox_MakeupLength, "textBox_MakeupLength");
        this.textBox_MakeupLength.Name = "textBox_MakeupLength";
        this.textBox_MakeupLength.Enter += new System.EventHandler(this.textBox_MakeupLength_Enter);
        this.textBox_MakeupLength.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_MakeupLength_Validating);
        this.textBox_MakeupLength.Validated += new System.EventHandler(this.textBox_MakeupLength_Validated);
        // 
        // groupBox_Spools
        // 
        resources.ApplyResources(this.groupBox_Spools, "groupBox_Spools");
        this.groupBox_Spools.Controls.Add(this.label_WeightMoreInfo);
        this.groupBox_Spools.Controls.Add(this.label7);
        this.groupBox_Spools.Controls.Add(this.label_WeightUnit);
        this.groupBox_Spools.Controls.Add(this.comboBox_spoolNaming);
        this.groupBox_Spools.Controls.Add(this.label_Weight);
        this.groupBox_Spools.Controls.Add(this.textBox_Weight);
        this.groupBox_Spools.Controls.Add(this.textBox_Height);
        this.groupBox_Spools.Controls.Add(this.label_SpoolSizing);
        this.groupBox_Spools.Controls.Add(this.comboBox_SpoolSizing);
        this.groupBox_Spools.Controls.Add(this.textBox_Width);
        this.groupBox_Spools.Controls.Add(this.label_Length);
        this.groupBox_Spools.Controls.Add(this.label_Width);
        this.groupBox_Spools.Controls.Add(this.textBox_Length);
        this.groupBox_Spools.Controls.Add(this.label_Height);
        this.groupBox_Spools.Name = "groupBox_Spools";
        this.groupBox_Spools.TabStop = false;
        // 
        // label_WeightMoreInfo
        // 
        resources.ApplyResources(this.label_WeightMoreInfo, "label_WeightMoreInfo");
        this.label_WeightMoreInfo.Cursor = System.Windows.Forms.Cursors.Hand;
        this.label_WeightMoreInfo.ForeColor = System.Drawing.Color.Blue;
        this.label_WeightMoreInfo.Name = "label_WeightMoreInfo";
        this.toolTip_Main.SetToolTip(this.label_WeightMoreInfo, resources.GetString("label_WeightMoreInfo.ToolTip"));
        this.label_WeightMoreInfo.Click += new System.EventHandler(this.label_WeightMoreInfo_Click);
        // 
        // label7
        // 
        resources.ApplyResources(this.label7, "label7");
        this.label7.Name = "label7";
        // 
        // label_WeightUnit
        // 
        resources.ApplyResources(this.label_WeightUnit, "label_WeightUnit");
        this.label_WeightUnit.Name = "label_WeightUnit";
        // 
        // comboBox_spoolNaming
        // 
        this.comboBox_spoolNaming.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBox_spoolNaming.FormattingEnabled = true;
        this.comboBox_spoolNaming.Items.AddRange(new object[] {
            resources.GetString("comboBox_spoolNaming.Items"),
            resources.GetString("comboBox_spoolNaming.Items1"),
            resources.GetString("comboBox_spoolNaming.Items2"),
            resources.GetString("comboBox_spoolNaming.Items3"),
            resources.GetString("comboBox_spoolNaming.Items4")});
        resources.ApplyResources(this.comboBox_spoolNaming, "comboBox_spoolNaming");
        this.comboBox_spoolNaming.Name = "comboBox_spoolNaming";
        this.comboBox_spoolNaming.SelectedIndexChanged += new System.EventHandler(this.comboBox_spoolNaming_SelectedIndexChanged);
        // 
        // label_Weight
        // 
        resources.ApplyResources(this.label_Weight, "label_Weight");
        this.label_Weight.Name = "label_Weight";
        // 
        // textBox_Weight
        // 
        resources.ApplyResources(this.textBox_Weight, "textBox_Weight");
        this.textBox_Weight.Name = "textBox_Weight";
        this.textBox_Weight.Enter += new System.EventHandler(this.textBox_Weight_Enter);
        this.textBox_Weight.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Weight_Validating);
        this.textBox_Weight.Validated += new System.EventHandler(this.textBox_Weight_Validated);
        // 
        // textBox_Height
        // 
        resources.ApplyResources(this.textBox_Height, "textBox_Height");
        this.textBox_Height.Name = "textBox_Height";
        this.textBox_Height.Enter += new System.EventHandler(this.textBox_Size_Enter);
        this.textBox_Height.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Size_Validating);
        this.textBox_Height.Validated += new System.EventHandler(this.textBox_Size_Validated);
        // 
        // label_SpoolSizing
        // 
        resources.ApplyResources(this.label_SpoolSizing, "label_SpoolSizing");
        this.label_SpoolSizing.Name = "label_SpoolSizing";
        // 
        // comboBox_SpoolSizing
        // 
        this.comboBox_SpoolSizing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBox_SpoolSizing.FormattingEnabled = true;
        this.comboBox_SpoolSizing.Items.AddRange(new object[] {
            resources.GetString("comboBox_SpoolSizing.Items"),
            resources.GetString("comboBox_SpoolSizing.Items1"),
            resources.GetString("comboBox_SpoolSizing.Items2")});
        resources.ApplyResources(this.comboBox_SpoolSizing, "comboBox_SpoolSizing");
        this.comboBox_SpoolSizing.Name = "comboBox_SpoolSizing";
        this.comboBox_SpoolSizing.SelectedIndexChanged += new System.EventHandler(this.comboBox_SpoolSizing_SelectedIndexChanged);
        // 
        // textBox_Width
        // 
        resources.ApplyResources(this.textBox_Width, "textBox_Width");
        this.textBox_Width.Name = "textBox_Width";
        this.textBox_Width.Enter += new System.EventHandler(this.textBox_Size_Enter);
        this.textBox_Width.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Size_Validating);
        this.textBox_Width.Validated += new System.EventHandler(this.textBox_Size_Validated);
        // 
        // label_Length
        // 
        resources.ApplyResources(this.label_Length, "label_Length");
        this.label_Length.Name = "label_Length";
        // 
        // label_Width
        // 
        resources.ApplyResources(this.label_Width, "label_Width");
        this.label_Width.Name = "label_Width";
        // 
        // textBox_Length
        // 
        resources.ApplyResources(this.textBox_Length, "textBox_Length");
        this.textBox_Length.Name = "textBox_Length";
        this.textBox_Length.Enter += new System.EventHandler(this.textBox_Size_Enter);
        this.textBox_Length.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Size_Validating);
        this.textBox_Length.Validated += new System.EventHandler(this.textBox_Size_Validated);
        // 
        // label_Height
        // 
        resources.ApplyResources(this.label_Height, "label_Height");
        this.label_Height.Name = "label_Height";
        // 
        // toolTip_XMLEditor
        // 
        this.toolTip_XMLEditor.ToolTipTitle = "Open Iso Style Editor";
        // 
        // $this
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.panel_IsoStyleSetup);
        this.Name = "IsometricPaths";
        this.Load += new System.EventHandler(this.IsometricPaths_Load);
        this.groupBox_Path.ResumeLayout(false);
        this.groupBox_Path.PerformLayout();
        this.panel_IsoStyleSetup.ResumeLayout(false);
        this.groupBox_DrawingType.ResumeLayout(false);
        this.groupBox_DrawingType.PerformLayout();
        this.groupBox_TableOverflow.ResumeLayout(false);
        this.groupBox_TableOverflow.PerformLayout();
        this.groupBox_FileName.ResumeLayout(false);
        this.token_panel.ResumeLayout(false);
        this.groupBox_FieldWelds.ResumeLayout(false);
        this.groupBox_FieldWelds.PerformLayout();
        this.groupBox_Spools.ResumeLayout(false);
        this.groupBox_Spools.PerformLayout();
        this.ResumeLayout(false);

    }
    #endregion
}
