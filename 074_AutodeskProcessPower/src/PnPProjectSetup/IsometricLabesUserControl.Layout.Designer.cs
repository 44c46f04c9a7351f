namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class IsometricLabesUserControl : System.Windows.Forms.UserControl
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IsometricLabesUserControl));
            groupBox3 = new System.Windows.Forms.GroupBox();
            label1 = new System.Windows.Forms.Label();
            m_tbAnnoText = new System.Windows.Forms.TextBox();
            groupBox_SpoolAnnotations = new System.Windows.Forms.GroupBox();
            label_Spool_LeaderLine = new System.Windows.Forms.Label();
            checkBox_Spools = new System.Windows.Forms.CheckBox();
            checkBox_Spool_XEnclosure = new System.Windows.Forms.CheckBox();
            checkBox_Spool_ShowInIsoPlane = new System.Windows.Forms.CheckBox();
            comboBox_Spool_Numbering = new System.Windows.Forms.ComboBox();
            comboBox_Spool_EnclosureType = new System.Windows.Forms.ComboBox();
            comboBox_Spool_LeaderLineStyles = new System.Windows.Forms.ComboBox();
            label_Spool_EnclosureType = new System.Windows.Forms.Label();
            groupBox_BOMAnnotations = new System.Windows.Forms.GroupBox();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            label_BOM_B = new System.Windows.Forms.Label();
            label_BOM_G = new System.Windows.Forms.Label();
            textBox_BOM_F = new System.Windows.Forms.TextBox();
            textBox_BOM_G = new System.Windows.Forms.TextBox();
            textBox_BOM_B = new System.Windows.Forms.TextBox();
            label_BOM_F = new System.Windows.Forms.Label();
            label_FlangedPrefixes = new System.Windows.Forms.Label();
            label_BOM_LeaderLine = new System.Windows.Forms.Label();
            checkBox_BOM_XEnclosure = new System.Windows.Forms.CheckBox();
            checkBox_BOM = new System.Windows.Forms.CheckBox();
            checkBox_BOM_ShowInIsoPlane = new System.Windows.Forms.CheckBox();
            label_BOM_Numbering = new System.Windows.Forms.Label();
            comboBox_BOM_Numbering = new System.Windows.Forms.ComboBox();
            comboBox_BOM_EnclosureType = new System.Windows.Forms.ComboBox();
            comboBox_BOM_LeaderLineStyles = new System.Windows.Forms.ComboBox();
            label_BOM_EnclosureType = new System.Windows.Forms.Label();
            groupBox_CutPieceAnnotations = new System.Windows.Forms.GroupBox();
            label_Cut_LeaderLine = new System.Windows.Forms.Label();
            checkBox_Cut_XEnclosure = new System.Windows.Forms.CheckBox();
            checkBox_CutPiece = new System.Windows.Forms.CheckBox();
            checkBox_Cut_ShowInIsoPlane = new System.Windows.Forms.CheckBox();
            label_Cut_Numbering = new System.Windows.Forms.Label();
            comboBox_Cut_Numbering = new System.Windows.Forms.ComboBox();
            comboBox_Cut_EnclosureType = new System.Windows.Forms.ComboBox();
            comboBox_Cut_LeaderLineStyles = new System.Windows.Forms.ComboBox();
            label_Cut_EnclosureType = new System.Windows.Forms.Label();
            groupBox_WeldAnnotations = new System.Windows.Forms.GroupBox();
            groupBox2 = new System.Windows.Forms.GroupBox();
            label_Weld_EnclosureTypeField = new System.Windows.Forms.Label();
            label_Weld_EnclosureTypeShop = new System.Windows.Forms.Label();
            checkBox_Weld_Field_XEnclosure = new System.Windows.Forms.CheckBox();
            checkBox_Weld_Shop_XEnclosure = new System.Windows.Forms.CheckBox();
            comboBox_Weld_EnclosureTypeShop = new System.Windows.Forms.ComboBox();
            comboBox_Weld_EnclosureTypeField = new System.Windows.Forms.ComboBox();
            label_Weld_LeaderLine = new System.Windows.Forms.Label();
            checkBox_Welds = new System.Windows.Forms.CheckBox();
            checkBox_Weld_ShowInIsoPlane = new System.Windows.Forms.CheckBox();
            label_Weld_Numbering = new System.Windows.Forms.Label();
            comboBox_Weld_Numbering = new System.Windows.Forms.ComboBox();
            comboBox_Weld_LeaderLineStyle = new System.Windows.Forms.ComboBox();
            groupBox_EndConAnno = new System.Windows.Forms.GroupBox();
            m_btnClassProperty = new System.Windows.Forms.Button();
            cb_Vents = new System.Windows.Forms.CheckBox();
            cb_OpenPipeEnd = new System.Windows.Forms.CheckBox();
            cb_Drains = new System.Windows.Forms.CheckBox();
            cb_PipeLines = new System.Windows.Forms.CheckBox();
            cb_To = new System.Windows.Forms.CheckBox();
            cb_Nozzles = new System.Windows.Forms.CheckBox();
            cb_From = new System.Windows.Forms.CheckBox();
            cb_ClosedPipeEnd = new System.Windows.Forms.CheckBox();
            linkLabel_PropertyNames = new System.Windows.Forms.LinkLabel();
            label_Z = new System.Windows.Forms.Label();
            textBox_ConnectionTextPrefix = new System.Windows.Forms.TextBox();
            textBox_Z = new System.Windows.Forms.TextBox();
            checkBox_AppendCoordinates = new System.Windows.Forms.CheckBox();
            label_Y = new System.Windows.Forms.Label();
            label_ConnectionTextPrefix = new System.Windows.Forms.Label();
            textBox_Y = new System.Windows.Forms.TextBox();
            listBox_EndConnAnno = new System.Windows.Forms.ListBox();
            label_X = new System.Windows.Forms.Label();
            label_ConnectionText = new System.Windows.Forms.Label();
            textBox_X = new System.Windows.Forms.TextBox();
            textBox_ConnectionText = new System.Windows.Forms.TextBox();
            groupBox_ValveAnnotations = new System.Windows.Forms.GroupBox();
            label_Valves_NonControlValves = new System.Windows.Forms.Label();
            label_Valve_ControlValves = new System.Windows.Forms.Label();
            checkBox_Valve_NCV_XEnclosure = new System.Windows.Forms.CheckBox();
            checkBox_Valve_NCV_ShowIsIsoPlane = new System.Windows.Forms.CheckBox();
            checkBox_Valve_CV_XEnclosure = new System.Windows.Forms.CheckBox();
            checkBox_Valve_CV_ShowIsIsoPlane = new System.Windows.Forms.CheckBox();
            comboBox_NonControlValvesStyle = new System.Windows.Forms.ComboBox();
            comboBox_ControlValvesStyle = new System.Windows.Forms.ComboBox();
            panel_Annotations = new System.Windows.Forms.Panel();
            XMLEditor_button = new System.Windows.Forms.Button();
            button_NewIsoStyle = new System.Windows.Forms.Button();
            comboBox_IsoStyle = new System.Windows.Forms.ComboBox();
            toolTip_Main = new System.Windows.Forms.ToolTip(components);
            toolTip_XMLEditor = new System.Windows.Forms.ToolTip(components);
            groupBox3.SuspendLayout();
            groupBox_SpoolAnnotations.SuspendLayout();
            groupBox_BOMAnnotations.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            groupBox_CutPieceAnnotations.SuspendLayout();
            groupBox_WeldAnnotations.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox_EndConAnno.SuspendLayout();
            groupBox_ValveAnnotations.SuspendLayout();
            panel_Annotations.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(label1);
            groupBox3.Controls.Add(m_tbAnnoText);
            resources.ApplyResources(groupBox3, "groupBox3");
            groupBox3.Name = "groupBox3";
            groupBox3.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // m_tbAnnoText
            // 
            resources.ApplyResources(m_tbAnnoText, "m_tbAnnoText");
            m_tbAnnoText.Name = "m_tbAnnoText";
            m_tbAnnoText.Leave += new System.EventHandler(txtSymbolScale_Leave);
            // 
            // groupBox_SpoolAnnotations
            // 
            groupBox_SpoolAnnotations.Controls.Add(label_Spool_LeaderLine);
            groupBox_SpoolAnnotations.Controls.Add(checkBox_Spools);
            groupBox_SpoolAnnotations.Controls.Add(checkBox_Spool_XEnclosure);
            groupBox_SpoolAnnotations.Controls.Add(checkBox_Spool_ShowInIsoPlane);
            groupBox_SpoolAnnotations.Controls.Add(comboBox_Spool_Numbering);
            groupBox_SpoolAnnotations.Controls.Add(comboBox_Spool_EnclosureType);
            groupBox_SpoolAnnotations.Controls.Add(comboBox_Spool_LeaderLineStyles);
            groupBox_SpoolAnnotations.Controls.Add(label_Spool_EnclosureType);
            resources.ApplyResources(groupBox_SpoolAnnotations, "groupBox_SpoolAnnotations");
            groupBox_SpoolAnnotations.Name = "groupBox_SpoolAnnotations";
            groupBox_SpoolAnnotations.TabStop = false;
            // 
            // label_Spool_LeaderLine
            // 
            resources.ApplyResources(label_Spool_LeaderLine, "label_Spool_LeaderLine");
            label_Spool_LeaderLine.Name = "label_Spool_LeaderLine";
            toolTip_Main.SetToolTip(label_Spool_LeaderLine, resources.GetString("label_Spool_LeaderLine.ToolTip"));
            // 
            // checkBox_Spools
            // 
            resources.ApplyResources(checkBox_Spools, "checkBox_Spools");
            checkBox_Spools.Name = "checkBox_Spools";
            toolTip_Main.SetToolTip(checkBox_Spools, resources.GetString("checkBox_Spools.ToolTip"));
            checkBox_Spools.UseVisualStyleBackColor = true;
            checkBox_Spools.CheckedChanged += new System.EventHandler(checkBox_Spools_CheckedChanged);
            // 
            // checkBox_Spool_XEnclosure
            // 
            resources.ApplyResources(checkBox_Spool_XEnclosure, "checkBox_Spool_XEnclosure");
            checkBox_Spool_XEnclosure.Name = "checkBox_Spool_XEnclosure";
            toolTip_Main.SetToolTip(checkBox_Spool_XEnclosure, resources.GetString("checkBox_Spool_XEnclosure.ToolTip"));
            checkBox_Spool_XEnclosure.UseVisualStyleBackColor = true;
            checkBox_Spool_XEnclosure.CheckedChanged += new System.EventHandler(checkBox_Spool_XEnclosure_CheckedChanged);
            // 
            // checkBox_Spool_ShowInIsoPlane
            // 
            checkBox_Spool_ShowInIsoPlane.Checked = true;
            checkBox_Spool_ShowInIsoPlane.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(checkBox_Spool_ShowInIsoPlane, "checkBox_Spool_ShowInIsoPlane");
            checkBox_Spool_ShowInIsoPlane.Name = "checkBox_Spool_ShowInIsoPlane";
            toolTip_Main.SetToolTip(checkBox_Spool_ShowInIsoPlane, resources.GetString("checkBox_Spool_ShowInIsoPlane.ToolTip"));
            checkBox_Spool_ShowInIsoPlane.UseVisualStyleBackColor = true;
            checkBox_Spool_ShowInIsoPlane.CheckedChanged += new System.EventHandler(checkBox_Spool_ShowInIsoPlane_CheckedChanged);
            // 
            // comboBox_Spool_Numbering
            // 
            resources.ApplyResources(comboBox_Spool_Numbering, "comboBox_Spool_Numbering");
            comboBox_Spool_Numbering.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_Spool_Numbering.FormattingEnabled = true;
            comboBox_Spool_Numbering.Items.AddRange(new object[] { resources.GetString("comboBox_Spool_Numbering.Items"), resources.GetString("comboBox_Spool_Numbering.Items1"), resources.GetString("comboBox_Spool_Numbering.Items2"), resources.GetString("comboBox_Spool_Numbering.Items3"), resources.GetString("comboBox_Spool_Numbering.Items4") });
            comboBox_Spool_Numbering.Name = "comboBox_Spool_Numbering";
            comboBox_Spool_Numbering.SelectedIndexChanged += new System.EventHandler(comboBox_Spool_Numbering_SelectedIndexChanged);
            // 
            // comboBox_Spool_EnclosureType
            // 
            resources.ApplyResources(comboBox_Spool_EnclosureType, "comboBox_Spool_EnclosureType");
            comboBox_Spool_EnclosureType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_Spool_EnclosureType.FormattingEnabled = true;
            comboBox_Spool_EnclosureType.Items.AddRange(new object[] { resources.GetString("comboBox_Spool_EnclosureType.Items"), resources.GetString("comboBox_Spool_EnclosureType.Items1"), resources.GetString("comboBox_Spool_EnclosureType.Items2"), resources.GetString("comboBox_Spool_EnclosureType.Items3"), resources.GetString("comboBox_Spool_EnclosureType.Items4"), resources.GetString("comboBox_Spool_EnclosureType.Items5"), resources.GetString("comboBox_Spool_EnclosureType.Items6"), resources.GetString("comboBox_Spool_EnclosureType.Items7"), resources.GetString("comboBox_Spool_EnclosureType.Items8") });
            comboBox_Spool_EnclosureType.Name = "comboBox_Spool_EnclosureType";
            comboBox_Spool_EnclosureType.DrawItem += EnclosureComboBox_DrawItem;
            comboBox_Spool_EnclosureType.DropDown += comboBox_DropDown;
            comboBox_Spool_EnclosureType.SelectedIndexChanged += comboBox_Spool_EnclosureType_SelectedIndexChanged;
            comboBox_Spool_EnclosureType.DropDownClosed += comboBox_DropDownClosed;
            // 
            // comboBox_Spool_LeaderLineStyles
            // 
            resources.ApplyResources(comboBox_Spool_LeaderLineStyles, "comboBox_Spool_LeaderLineStyles");
            comboBox_Spool_LeaderLineStyles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_Spool_LeaderLineStyles.FormattingEnabled = true;
            comboBox_Spool_LeaderLineStyles.Items.AddRange(new object[] { resources.GetString("comboBox_Spool_LeaderLineStyles.Items"), resources.GetString("comboBox_Spool_LeaderLineStyles.Items1"), resources.GetString("comboBox_Spool_LeaderLineStyles.Items2") });
            comboBox_Spool_LeaderLineStyles.Name = "comboBox_Spool_LeaderLineStyles";
            toolTip_Main.SetToolTip(comboBox_Spool_LeaderLineStyles, resources.GetString("comboBox_Spool_LeaderLineStyles.ToolTip"));
            comboBox_Spool_LeaderLineStyles.DrawItem += LeaderComboBox_DrawItem;
            comboBox_Spool_LeaderLineStyles.DropDown += comboBox_DropDown;
            comboBox_Spool_LeaderLineStyles.SelectedIndexChanged += comboBox_Spool_LeaderLineStyles_SelectedIndexChanged;
            comboBox_Spool_LeaderLineStyles.DropDownClosed += comboBox_DropDownClosed;
            // 
            // label_Spool_EnclosureType
            // 
            resources.ApplyResources(label_Spool_EnclosureType, "label_Spool_EnclosureType");
            label_Spool_EnclosureType.Name = "label_Spool_EnclosureType";
            // 
            // groupBox_BOMAnnotations
            // 
            groupBox_BOMAnnotations.Controls.Add(tableLayoutPanel1);
            groupBox_BOMAnnotations.Controls.Add(label_FlangedPrefixes);
            groupBox_BOMAnnotations.Controls.Add(label_BOM_LeaderLine);
            groupBox_BOMAnnotations.Controls.Add(checkBox_BOM_XEnclosure);
            groupBox_BOMAnnotations.Controls.Add(checkBox_BOM);
            groupBox_BOMAnnotations.Controls.Add(checkBox_BOM_ShowInIsoPlane);
            groupBox_BOMAnnotations.Controls.Add(label_BOM_Numbering);
            groupBox_BOMAnnotations.Controls.Add(comboBox_BOM_Numbering);
            groupBox_BOMAnnotations.Controls.Add(comboBox_BOM_EnclosureType);
            groupBox_BOMAnnotations.Controls.Add(comboBox_BOM_LeaderLineStyles);
            groupBox_BOMAnnotations.Controls.Add(label_BOM_EnclosureType);
            resources.ApplyResources(groupBox_BOMAnnotations, "groupBox_BOMAnnotations");
            groupBox_BOMAnnotations.Name = "groupBox_BOMAnnotations";
            groupBox_BOMAnnotations.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(label_BOM_B, 4, 0);
            tableLayoutPanel1.Controls.Add(label_BOM_G, 2, 0);
            tableLayoutPanel1.Controls.Add(textBox_BOM_F, 1, 0);
            tableLayoutPanel1.Controls.Add(textBox_BOM_G, 3, 0);
            tableLayoutPanel1.Controls.Add(textBox_BOM_B, 5, 0);
            tableLayoutPanel1.Controls.Add(label_BOM_F, 0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label_BOM_B
            // 
            resources.ApplyResources(label_BOM_B, "label_BOM_B");
            label_BOM_B.Name = "label_BOM_B";
            toolTip_Main.SetToolTip(label_BOM_B, resources.GetString("label_BOM_B.ToolTip"));
            // 
            // label_BOM_G
            // 
            resources.ApplyResources(label_BOM_G, "label_BOM_G");
            label_BOM_G.Name = "label_BOM_G";
            toolTip_Main.SetToolTip(label_BOM_G, resources.GetString("label_BOM_G.ToolTip"));
            // 
            // textBox_BOM_F
            // 
            resources.ApplyResources(textBox_BOM_F, "textBox_BOM_F");
            textBox_BOM_F.Name = "textBox_BOM_F";
            toolTip_Main.SetToolTip(textBox_BOM_F, resources.GetString("textBox_BOM_F.ToolTip"));
            textBox_BOM_F.Validated += textBox_BOM_FGB_Validated;
            // 
            // textBox_BOM_G
            // 
            resources.ApplyResources(textBox_BOM_G, "textBox_BOM_G");
            textBox_BOM_G.Name = "textBox_BOM_G";
            toolTip_Main.SetToolTip(textBox_BOM_G, resources.GetString("textBox_BOM_G.ToolTip"));
            textBox_BOM_G.Validated += textBox_BOM_FGB_Validated;
            // 
            // textBox_BOM_B
            // 
            resources.ApplyResources(textBox_BOM_B, "textBox_BOM_B");
            textBox_BOM_B.Name = "textBox_BOM_B";
            toolTip_Main.SetToolTip(textBox_BOM_B, resources.GetString("textBox_BOM_B.ToolTip"));
            textBox_BOM_B.Validated += textBox_BOM_FGB_Validated;
            // 
            // label_BOM_F
            // 
            resources.ApplyResources(label_BOM_F, "label_BOM_F");
            label_BOM_F.Name = "label_BOM_F";
            toolTip_Main.SetToolTip(label_BOM_F, resources.GetString("label_BOM_F.ToolTip"));
            // 
            // label_FlangedPrefixes
            // 
            resources.ApplyResources(label_FlangedPrefixes, "label_FlangedPrefixes");
            label_FlangedPrefixes.Name = "label_FlangedPrefixes";
            toolTip_Main.SetToolTip(label_FlangedPrefixes, resources.GetString("label_FlangedPrefixes.ToolTip"));
            // 
            // label_BOM_LeaderLine
            // 
            resources.ApplyResources(label_BOM_LeaderLine, "label_BOM_LeaderLine");
            label_BOM_LeaderLine.Name = "label_BOM_LeaderLine";
            toolTip_Main.SetToolTip(label_BOM_LeaderLine, resources.GetString("label_BOM_LeaderLine.ToolTip"));
            // 
            // checkBox_BOM_XEnclosure
            // 
            resources.ApplyResources(checkBox_BOM_XEnclosure, "checkBox_BOM_XEnclosure");
            checkBox_BOM_XEnclosure.Name = "checkBox_BOM_XEnclosure";
            toolTip_Main.SetToolTip(checkBox_BOM_XEnclosure, resources.GetString("checkBox_BOM_XEnclosure.ToolTip"));
            checkBox_BOM_XEnclosure.UseVisualStyleBackColor = true;
            checkBox_BOM_XEnclosure.CheckedChanged += new System.EventHandler(checkBox_BOM_XEnclosure_CheckedChanged);
            // 
            // checkBox_BOM
            // 
            resources.ApplyResources(checkBox_BOM, "checkBox_BOM");
            checkBox_BOM.Name = "checkBox_BOM";
            toolTip_Main.SetToolTip(checkBox_BOM, resources.GetString("checkBox_BOM.ToolTip"));
            checkBox_BOM.UseVisualStyleBackColor = true;
            checkBox_BOM.CheckedChanged += new System.EventHandler(checkBox_BOM_CheckedChanged);
            // 
            // checkBox_BOM_ShowInIsoPlane
            // 
            checkBox_BOM_ShowInIsoPlane.Checked = true;
            checkBox_BOM_ShowInIsoPlane.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(checkBox_BOM_ShowInIsoPlane, "checkBox_BOM_ShowInIsoPlane");
            checkBox_BOM_ShowInIsoPlane.Name = "checkBox_BOM_ShowInIsoPlane";
            toolTip_Main.SetToolTip(checkBox_BOM_ShowInIsoPlane, resources.GetString("checkBox_BOM_ShowInIsoPlane.ToolTip"));
            checkBox_BOM_ShowInIsoPlane.UseVisualStyleBackColor = true;
            checkBox_BOM_ShowInIsoPlane.CheckedChanged += new System.EventHandler(checkBox_BOM_ShowInIsoPlane_CheckedChanged);
            // 
            // label_BOM_Numbering
            // 
            resources.ApplyResources(label_BOM_Numbering, "label_BOM_Numbering");
            label_BOM_Numbering.Name = "label_BOM_Numbering";
            // 
            // comboBox_BOM_Numbering
            // 
            resources.ApplyResources(comboBox_BOM_Numbering, "comboBox_BOM_Numbering");
            comboBox_BOM_Numbering.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_BOM_Numbering.FormattingEnabled = true;
            comboBox_BOM_Numbering.Items.AddRange(new object[] { resources.GetString("comboBox_BOM_Numbering.Items"), resources.GetString("comboBox_BOM_Numbering.Items1") });
            comboBox_BOM_Numbering.Name = "comboBox_BOM_Numbering";
            comboBox_BOM_Numbering.SelectedIndexChanged += new System.EventHandler(comboBox_BOM_Numbering_SelectedIndexChanged);
            // 
            // comboBox_BOM_EnclosureType
            // 
            resources.ApplyResources(comboBox_BOM_EnclosureType, "comboBox_BOM_EnclosureType");
            comboBox_BOM_EnclosureType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_BOM_EnclosureType.FormattingEnabled = true;
            comboBox_BOM_EnclosureType.Items.AddRange(new object[] { resources.GetString("comboBox_BOM_EnclosureType.Items"), resources.GetString("comboBox_BOM_EnclosureType.Items1"), resources.GetString("comboBox_BOM_EnclosureType.Items2"), resources.GetString("comboBox_BOM_EnclosureType.Items3"), resources.GetString("comboBox_BOM_EnclosureType.Items4"), resources.GetString("comboBox_BOM_EnclosureType.Items5") });
            comboBox_BOM_EnclosureType.Name = "comboBox_BOM_EnclosureType";
            comboBox_BOM_EnclosureType.DrawItem += EnclosureComboBox_DrawItem;
            comboBox_BOM_EnclosureType.DropDown += comboBox_DropDown;
            comboBox_BOM_EnclosureType.SelectedIndexChanged += comboBox_BOM_EnclosureType_SelectedIndexChanged;
            comboBox_BOM_EnclosureType.DropDownClosed += comboBox_DropDownClosed;
            // 
            // comboBox_BOM_LeaderLineStyles
            // 
            resources.ApplyResources(comboBox_BOM_LeaderLineStyles, "comboBox_BOM_LeaderLineStyles");
            comboBox_BOM_LeaderLineStyles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_BOM_LeaderLineStyles.FormattingEnabled = true;
            comboBox_BOM_LeaderLineStyles.Items.AddRange(new object[] { resources.GetString("comboBox_BOM_LeaderLineStyles.Items"), resources.GetString("comboBox_BOM_LeaderLineStyles.Items1"), resources.GetString("comboBox_BOM_LeaderLineStyles.Items2") });
            comboBox_BOM_LeaderLineStyles.Name = "comboBox_BOM_LeaderLineStyles";
            toolTip_Main.SetToolTip(comboBox_BOM_LeaderLineStyles, resources.GetString("comboBox_BOM_LeaderLineStyles.ToolTip"));
            comboBox_BOM_LeaderLineStyles.DrawItem += LeaderComboBox_DrawItem;
            comboBox_BOM_LeaderLineStyles.DropDown += comboBox_DropDown;
            comboBox_BOM_LeaderLineStyles.SelectedIndexChanged += comboBox_BOM_LeaderLineStyles_SelectedIndexChanged;
            comboBox_BOM_LeaderLineStyles.DropDownClosed += comboBox_DropDownClosed;
            // 
            // label_BOM_EnclosureType
            // 
            resources.ApplyResources(label_BOM_EnclosureType, "label_BOM_EnclosureType");
            label_BOM_EnclosureType.Name = "label_BOM_EnclosureType";
            // 
            // groupBox_CutPieceAnnotations
            // 
            groupBox_CutPieceAnnotations.Controls.Add(label_Cut_LeaderLine);
            groupBox_CutPieceAnnotations.Controls.Add(checkBox_Cut_XEnclosure);
            groupBox_CutPieceAnnotations.Controls.Add(checkBox_CutPiece);
            groupBox_CutPieceAnnotations.Controls.Add(checkBox_Cut_ShowInIsoPlane);
            groupBox_CutPieceAnnotations.Controls.Add(label_Cut_Numbering);
            groupBox_CutPieceAnnotations.Controls.Add(comboBox_Cut_Numbering);
            groupBox_CutPieceAnnotations.Controls.Add(comboBox_Cut_EnclosureType);
            groupBox_CutPieceAnnotations.Controls.Add(comboBox_Cut_LeaderLineStyles);
            groupBox_CutPieceAnnotations.Controls.Add(label_Cut_EnclosureType);
            resources.ApplyResources(groupBox_CutPieceAnnotations, "groupBox_CutPieceAnnotations");
            groupBox_CutPieceAnnotations.Name = "groupBox_CutPieceAnnotations";
            groupBox_CutPieceAnnotations.TabStop = false;
            // 
            // label_Cut_LeaderLine
            // 
            resources.ApplyResources(label_Cut_LeaderLine, "label_Cut_LeaderLine");
            label_Cut_LeaderLine.Name = "label_Cut_LeaderLine";
            toolTip_Main.SetToolTip(label_Cut_LeaderLine, resources.GetString("label_Cut_LeaderLine.ToolTip"));
            // 
            // checkBox_Cut_XEnclosure
            // 
            resources.ApplyResources(checkBox_Cut_XEnclosure, "checkBox_Cut_XEnclosure");
            checkBox_Cut_XEnclosure.Name = "checkBox_Cut_XEnclosure";
            toolTip_Main.SetToolTip(checkBox_Cut_XEnclosure, resources.GetString("checkBox_Cut_XEnclosure.ToolTip"));
            checkBox_Cut_XEnclosure.UseVisualStyleBackColor = true;
            checkBox_Cut_XEnclosure.CheckedChanged += new System.EventHandler(checkBox_Cut_XEnclosure_CheckedChanged);
            // 
            // checkBox_CutPiece
            // 
            resources.ApplyResources(checkBox_CutPiece, "checkBox_CutPiece");
            checkBox_CutPiece.Name = "checkBox_CutPiece";
            toolTip_Main.SetToolTip(checkBox_CutPiece, resources.GetString("checkBox_CutPiece.ToolTip"));
            checkBox_CutPiece.UseVisualStyleBackColor = true;
            checkBox_CutPiece.CheckedChanged += new System.EventHandler(checkBox_CutPiece_CheckedChanged);
            // 
            // checkBox_Cut_ShowInIsoPlane
            // 
            checkBox_Cut_ShowInIsoPlane.Checked = true;
            checkBox_Cut_ShowInIsoPlane.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(checkBox_Cut_ShowInIsoPlane, "checkBox_Cut_ShowInIsoPlane");
            checkBox_Cut_ShowInIsoPlane.Name = "checkBox_Cut_ShowInIsoPlane";
            toolTip_Main.SetToolTip(checkBox_Cut_ShowInIsoPlane, resources.GetString("checkBox_Cut_ShowInIsoPlane.ToolTip"));
            checkBox_Cut_ShowInIsoPlane.UseVisualStyleBackColor = true;
            checkBox_Cut_ShowInIsoPlane.CheckedChanged += new System.EventHandler(checkBox_Cut_ShowInIsoPlane_CheckedChanged);
            // 
            // label_Cut_Numbering
            // 
            resources.ApplyResources(label_Cut_Numbering, "label_Cut_Numbering");
            label_Cut_Numbering.Name = "label_Cut_Numbering";
            // 
            // comboBox_Cut_Numbering
            // 
            resources.ApplyResources(comboBox_Cut_Numbering, "comboBox_Cut_Numbering");
            comboBox_Cut_Numbering.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_Cut_Numbering.FormattingEnabled = true;
            comboBox_Cut_Numbering.Items.AddRange(new object[] { resources.GetString("comboBox_Cut_Numbering.Items"), resources.GetString("comboBox_Cut_Numbering.Items1") });
            comboBox_Cut_Numbering.Name = "comboBox_Cut_Numbering";
            comboBox_Cut_Numbering.SelectedIndexChanged += new System.EventHandler(comboBox_Cut_Numbering_SelectedIndexChanged);
            // 
            // comboBox_Cut_EnclosureType
            // 
            resources.ApplyResources(comboBox_Cut_EnclosureType, "comboBox_Cut_EnclosureType");
            comboBox_Cut_EnclosureType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_Cut_EnclosureType.FormattingEnabled = true;
            comboBox_Cut_EnclosureType.Items.AddRange(new object[] { resources.GetString("comboBox_Cut_EnclosureType.Items"), resources.GetString("comboBox_Cut_EnclosureType.Items1"), resources.GetString("comboBox_Cut_EnclosureType.Items2"), resources.GetString("comboBox_Cut_EnclosureType.Items3"), resources.GetString("comboBox_Cut_EnclosureType.Items4"), resources.GetString("comboBox_Cut_EnclosureType.Items5"), resources.GetString("comboBox_Cut_EnclosureType.Items6"), resources.GetString("comboBox_Cut_EnclosureType.Items7"), resources.GetString("comboBox_Cut_EnclosureType.Items8") });
            comboBox_Cut_EnclosureType.Name = "comboBox_Cut_EnclosureType";
            comboBox_Cut_EnclosureType.DrawItem += EnclosureComboBox_DrawItem;
            comboBox_Cut_EnclosureType.DropDown += comboBox_DropDown;
            comboBox_Cut_EnclosureType.SelectedIndexChanged += comboBox_Cut_EnclosureType_SelectedIndexChanged;
            comboBox_Cut_EnclosureType.DropDownClosed += comboBox_DropDownClosed;
            // 
            // comboBox_Cut_LeaderLineStyles
            // 
            resources.ApplyResources(comboBox_Cut_LeaderLineStyles, "comboBox_Cut_LeaderLineStyles");
            comboBox_Cut_LeaderLineStyles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_Cut_LeaderLineStyles.FormattingEnabled = true;
            comboBox_Cut_LeaderLineStyles.Items.AddRange(new object[] { resources.GetString("comboBox_Cut_LeaderLineStyles.Items"), resources.GetString("comboBox_Cut_LeaderLineStyles.Items1"), resources.GetString("comboBox_Cut_LeaderLineStyles.Items2") });
            comboBox_Cut_LeaderLineStyles.Name = "comboBox_Cut_LeaderLineStyles";
            toolTip_Main.SetToolTip(comboBox_Cut_LeaderLineStyles, resources.GetString("comboBox_Cut_LeaderLineStyles.ToolTip"));
            comboBox_Cut_LeaderLineStyles.DrawItem += LeaderComboBox_DrawItem;
            comboBox_Cut_LeaderLineStyles.DropDown += comboBox_DropDown;
            comboBox_Cut_LeaderLineStyles.SelectedIndexChanged += comboBox_Cut_LeaderLineStyles_SelectedIndexChanged;
            comboBox_Cut_LeaderLineStyles.DropDownClosed += comboBox_DropDownClosed;
            // 
            // label_Cut_EnclosureType
            // 
            resources.ApplyResources(label_Cut_EnclosureType, "label_Cut_EnclosureType");
            label_Cut_EnclosureType.Name = "label_Cut_EnclosureType";
            // 
            // groupBox_WeldAnnotations
            // 
            resources.ApplyResources(groupBox_WeldAnnotations, "groupBox_WeldAnnotations");
            groupBox_WeldAnnotations.Controls.Add(groupBox2);
            groupBox_WeldAnnotations.Controls.Add(label_Weld_LeaderLine);
            groupBox_WeldAnnotations.Controls.Add(checkBox_Welds);
            groupBox_WeldAnnotations.Controls.Add(checkBox_Weld_ShowInIsoPlane);
            groupBox_WeldAnnotations.Controls.Add(label_Weld_Numbering);
            groupBox_WeldAnnotations.Controls.Add(comboBox_Weld_Numbering);
            groupBox_WeldAnnotations.Controls.Add(comboBox_Weld_LeaderLineStyle);
            groupBox_WeldAnnotations.Name = "groupBox_WeldAnnotations";
            groupBox_WeldAnnotations.TabStop = false;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(label_Weld_EnclosureTypeField);
            groupBox2.Controls.Add(label_Weld_EnclosureTypeShop);
            groupBox2.Controls.Add(checkBox_Weld_Field_XEnclosure);
            groupBox2.Controls.Add(checkBox_Weld_Shop_XEnclosure);
            groupBox2.Controls.Add(comboBox_Weld_EnclosureTypeShop);
            groupBox2.Controls.Add(comboBox_Weld_EnclosureTypeField);
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // 
            // label_Weld_EnclosureTypeField
            // 
            resources.ApplyResources(label_Weld_EnclosureTypeField, "label_Weld_EnclosureTypeField");
            label_Weld_EnclosureTypeField.Name = "label_Weld_EnclosureTypeField";
            toolTip_Main.SetToolTip(label_Weld_EnclosureTypeField, resources.GetString("label_Weld_EnclosureTypeField.ToolTip"));
            // 
            // label_Weld_EnclosureTypeShop
            // 
            resources.ApplyResources(label_Weld_EnclosureTypeShop, "label_Weld_EnclosureTypeShop");
            label_Weld_EnclosureTypeShop.Name = "label_Weld_EnclosureTypeShop";
            toolTip_Main.SetToolTip(label_Weld_EnclosureTypeShop, resources.GetString("label_Weld_EnclosureTypeShop.ToolTip"));
            // 
            // checkBox_Weld_Field_XEnclosure
            // 
            resources.ApplyResources(checkBox_Weld_Field_XEnclosure, "checkBox_Weld_Field_XEnclosure");
            checkBox_Weld_Field_XEnclosure.Name = "checkBox_Weld_Field_XEnclosure";
            toolTip_Main.SetToolTip(checkBox_Weld_Field_XEnclosure, resources.GetString("checkBox_Weld_Field_XEnclosure.ToolTip"));
            checkBox_Weld_Field_XEnclosure.UseVisualStyleBackColor = true;
            checkBox_Weld_Field_XEnclosure.CheckedChanged += new System.EventHandler(checkBox_Weld_Field_XEnclosure_CheckedChanged);
            // 
            // checkBox_Weld_Shop_XEnclosure
            // 
            resources.ApplyResources(checkBox_Weld_Shop_XEnclosure, "checkBox_Weld_Shop_XEnclosure");
            checkBox_Weld_Shop_XEnclosure.Name = "checkBox_Weld_Shop_XEnclosure";
            toolTip_Main.SetToolTip(checkBox_Weld_Shop_XEnclosure, resources.GetString("checkBox_Weld_Shop_XEnclosure.ToolTip"));
            checkBox_Weld_Shop_XEnclosure.UseVisualStyleBackColor = true;
            checkBox_Weld_Shop_XEnclosure.CheckedChanged += new System.EventHandler(checkBox_Weld_Shop_XEnclosure_CheckedChanged);
            // 
            // comboBox_Weld_EnclosureTypeShop
            // 
            resources.ApplyResources(comboBox_Weld_EnclosureTypeShop, "comboBox_Weld_EnclosureTypeShop");
            comboBox_Weld_EnclosureTypeShop.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_Weld_EnclosureTypeShop.FormattingEnabled = true;
            comboBox_Weld_EnclosureTypeShop.Items.AddRange(new object[] { resources.GetString("comboBox_Weld_EnclosureTypeShop.Items"), resources.GetString("comboBox_Weld_EnclosureTypeShop.Items1"), resources.GetString("comboBox_Weld_EnclosureTypeShop.Items2"), resources.GetString("comboBox_Weld_EnclosureTypeShop.Items3"), resources.GetString("comboBox_Weld_EnclosureTypeShop.Items4"), resources.GetString("comboBox_Weld_EnclosureTypeShop.Items5"), resources.GetString("comboBox_Weld_EnclosureTypeShop.Items6"), resources.GetString("comboBox_Weld_EnclosureTypeShop.Items7"), resources.GetString("comboBox_Weld_EnclosureTypeShop.Items8"), resources.GetString("comboBox_Weld_EnclosureTypeShop.Items9") });
            comboBox_Weld_EnclosureTypeShop.Name = "comboBox_Weld_EnclosureTypeShop";
            comboBox_Weld_EnclosureTypeShop.Tag = "Welds";
            toolTip_Main.SetToolTip(comboBox_Weld_EnclosureTypeShop, resources.GetString("comboBox_Weld_EnclosureTypeShop.ToolTip"));
            comboBox_Weld_EnclosureTypeShop.DrawItem += EnclosureComboBox_DrawItem;
            comboBox_Weld_EnclosureTypeShop.DropDown += comboBox_DropDown;
            comboBox_Weld_EnclosureTypeShop.SelectedIndexChanged += comboBox_Weld_EnclosureTypeShop_SelectedIndexChanged;
            comboBox_Weld_EnclosureTypeShop.DropDownClosed += comboBox_DropDownClosed;
            // 
            // comboBox_Weld_EnclosureTypeField
            // 
            resources.ApplyResources(comboBox_Weld_EnclosureTypeField, "comboBox_Weld_EnclosureTypeField");
            comboBox_Weld_EnclosureTypeField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_Weld_EnclosureTypeField.FormattingEnabled = true;
            comboBox_Weld_EnclosureTypeField.Items.AddRange(new object[] { resources.GetString("comboBox_Weld_EnclosureTypeField.Items"), resources.GetString("comboBox_Weld_EnclosureTypeField.Items1"), resources.GetString("comboBox_Weld_EnclosureTypeField.Items2"), resources.GetString("comboBox_Weld_EnclosureTypeField.Items3"), resources.GetString("comboBox_Weld_EnclosureTypeField.Items4"), resources.GetString("comboBox_Weld_EnclosureTypeField.Items5"), resources.GetString("comboBox_Weld_EnclosureTypeField.Items6"), resources.GetString("comboBox_Weld_EnclosureTypeField.Items7"), resources.GetString("comboBox_Weld_EnclosureTypeField.Items8"), resources.GetString("comboBox_Weld_EnclosureTypeField.Items9") });
            comboBox_Weld_EnclosureTypeField.Name = "comboBox_Weld_EnclosureTypeField";
            comboBox_Weld_EnclosureTypeField.Tag = "Welds";
            toolTip_Main.SetToolTip(comboBox_Weld_EnclosureTypeField, resources.GetString("comboBox_Weld_EnclosureTypeField.ToolTip"));
            comboBox_Weld_EnclosureTypeField.DrawItem += EnclosureComboBox_DrawItem;
            comboBox_Weld_EnclosureTypeField.DropDown += comboBox_DropDown;
            comboBox_Weld_EnclosureTypeField.SelectedIndexChanged += comboBox_Weld_EnclosureTypeField_SelectedIndexChanged;
            comboBox_Weld_EnclosureTypeField.DropDownClosed += comboBox_DropDownClosed;
            // 
            // label_Weld_LeaderLine
            // 
            resources.ApplyResources(label_Weld_LeaderLine, "label_Weld_LeaderLine");
            label_Weld_LeaderLine.Name = "label_Weld_LeaderLine";
            toolTip_Main.SetToolTip(label_Weld_LeaderLine, resources.GetString("label_Weld_LeaderLine.ToolTip"));
            // 
            // checkBox_Welds
            // 
            resources.ApplyResources(checkBox_Welds, "checkBox_Welds");
            checkBox_Welds.Name = "checkBox_Welds";
            toolTip_Main.SetToolTip(checkBox_Welds, resources.GetString("checkBox_Welds.ToolTip"));
            checkBox_Welds.UseVisualStyleBackColor = true;
            checkBox_Welds.CheckedChanged += new System.EventHandler(checkBox_Welds_CheckedChanged);
            // 
            // checkBox_Weld_ShowInIsoPlane
            // 
            resources.ApplyResources(checkBox_Weld_ShowInIsoPlane, "checkBox_Weld_ShowInIsoPlane");
            checkBox_Weld_ShowInIsoPlane.Checked = true;
            checkBox_Weld_ShowInIsoPlane.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBox_Weld_ShowInIsoPlane.Name = "checkBox_Weld_ShowInIsoPlane";
            toolTip_Main.SetToolTip(checkBox_Weld_ShowInIsoPlane, resources.GetString("checkBox_Weld_ShowInIsoPlane.ToolTip"));
            checkBox_Weld_ShowInIsoPlane.UseVisualStyleBackColor = true;
            checkBox_Weld_ShowInIsoPlane.CheckedChanged += new System.EventHandler(checkBox_Weld_ShowInIsoPlane_CheckedChanged);
            // 
            // label_Weld_Numbering
            // 
            resources.ApplyResources(label_Weld_Numbering, "label_Weld_Numbering");
            label_Weld_Numbering.Name = "label_Weld_Numbering";
            // 
            // comboBox_Weld_Numbering
            // 
            comboBox_Weld_Numbering.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_Weld_Numbering.DropDownWidth = 120;
            comboBox_Weld_Numbering.FormattingEnabled = true;
            comboBox_Weld_Numbering.Items.AddRange(new object[] { resources.GetString("comboBox_Weld_Numbering.Items"), resources.GetString("comboBox_Weld_Numbering.Items1"), resources.GetString("comboBox_Weld_Numbering.Items2") });
            resources.ApplyResources(comboBox_Weld_Numbering, "comboBox_Weld_Numbering");
            comboBox_Weld_Numbering.Name = "comboBox_Weld_Numbering";
            comboBox_Weld_Numbering.SelectedIndexChanged += comboBox_Weld_Numbering_SelectedIndexChanged;
            // 
            // comboBox_Weld_LeaderLineStyle
            // 
            comboBox_Weld_LeaderLineStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_Weld_LeaderLineStyle.FormattingEnabled = true;
            comboBox_Weld_LeaderLineStyle.Items.AddRange(new object[] { resources.GetString("comboBox_Weld_LeaderLineStyle.Items"), resources.GetString("comboBox_Weld_LeaderLineStyle.Items1"), resources.GetString("comboBox_Weld_LeaderLineStyle.Items2") });
            resources.ApplyResources(comboBox_Weld_LeaderLineStyle, "comboBox_Weld_LeaderLineStyle");
            comboBox_Weld_LeaderLineStyle.Name = "comboBox_Weld_LeaderLineStyle";
            toolTip_Main.SetToolTip(comboBox_Weld_LeaderLineStyle, resources.GetString("comboBox_Weld_LeaderLineStyle.ToolTip"));
            comboBox_Weld_LeaderLineStyle.DrawItem += LeaderComboBox_DrawItem;
            comboBox_Weld_LeaderLineStyle.DropDown += comboBox_DropDown;
            comboBox_Weld_LeaderLineStyle.SelectedIndexChanged += comboBox_Weld_LeaderLineStyle_SelectedIndexChanged;
            comboBox_Weld_LeaderLineStyle.DropDownClosed += comboBox_DropDownClosed;
            // 
            // groupBox_EndConAnno
            // 
            resources.ApplyResources(groupBox_EndConAnno, "groupBox_EndConAnno");
            groupBox_EndConAnno.Controls.Add(m_btnClassProperty);
            groupBox_EndConAnno.Controls.Add(cb_Vents);
            groupBox_EndConAnno.Controls.Add(cb_OpenPipeEnd);
            groupBox_EndConAnno.Controls.Add(cb_Drains);
            groupBox_EndConAnno.Controls.Add(cb_PipeLines);
            groupBox_EndConAnno.Controls.Add(cb_To);
            groupBox_EndConAnno.Controls.Add(cb_Nozzles);
            groupBox_EndConAnno.Controls.Add(cb_From);
            groupBox_EndConAnno.Controls.Add(cb_ClosedPipeEnd);
            groupBox_EndConAnno.Controls.Add(linkLabel_PropertyNames);
            groupBox_EndConAnno.Controls.Add(label_Z);
            groupBox_EndConAnno.Controls.Add(textBox_ConnectionTextPrefix);
            groupBox_EndConAnno.Controls.Add(textBox_Z);
            groupBox_EndConAnno.Controls.Add(checkBox_AppendCoordinates);
            groupBox_EndConAnno.Controls.Add(label_Y);
            groupBox_EndConAnno.Controls.Add(label_ConnectionTextPrefix);
            groupBox_EndConAnno.Controls.Add(textBox_Y);
            groupBox_EndConAnno.Controls.Add(listBox_EndConnAnno);
            groupBox_EndConAnno.Controls.Add(label_X);
            groupBox_EndConAnno.Controls.Add(label_ConnectionText);
            groupBox_EndConAnno.Controls.Add(textBox_X);
            groupBox_EndConAnno.Controls.Add(textBox_ConnectionText);
            groupBox_EndConAnno.Name = "groupBox_EndConAnno";
            groupBox_EndConAnno.TabStop = false;
            // 
            // m_btnClassProperty
            // 
            resources.ApplyResources(m_btnClassProperty, "m_btnClassProperty");
            m_btnClassProperty.Name = "m_btnClassProperty";
            m_btnClassProperty.UseVisualStyleBackColor = true;
            m_btnClassProperty.Click += m_btnClassProperty_Click;
            // 
            // cb_Vents
            // 
            resources.ApplyResources(cb_Vents, "cb_Vents");
            cb_Vents.Name = "cb_Vents";
            cb_Vents.Tag = "7";
            toolTip_Main.SetToolTip(cb_Vents, resources.GetString("cb_Vents.ToolTip"));
            cb_Vents.UseVisualStyleBackColor = true;
            cb_Vents.CheckedChanged += checkBox_ShowEndConnection_CheckedChanged;
            // 
            // cb_OpenPipeEnd
            // 
            resources.ApplyResources(cb_OpenPipeEnd, "cb_OpenPipeEnd");
            cb_OpenPipeEnd.Name = "cb_OpenPipeEnd";
            cb_OpenPipeEnd.Tag = "5";
            toolTip_Main.SetToolTip(cb_OpenPipeEnd, resources.GetString("cb_OpenPipeEnd.ToolTip"));
            cb_OpenPipeEnd.UseVisualStyleBackColor = true;
            cb_OpenPipeEnd.CheckedChanged += checkBox_ShowEndConnection_CheckedChanged;
            // 
            // cb_Drains
            // 
            resources.ApplyResources(cb_Drains, "cb_Drains");
            cb_Drains.Name = "cb_Drains";
            cb_Drains.Tag = "2";
            toolTip_Main.SetToolTip(cb_Drains, resources.GetString("cb_Drains.ToolTip"));
            cb_Drains.UseVisualStyleBackColor = true;
            cb_Drains.CheckedChanged += checkBox_ShowEndConnection_CheckedChanged;
            // 
            // cb_PipeLines
            // 
            resources.ApplyResources(cb_PipeLines, "cb_PipeLines");
            cb_PipeLines.Name = "cb_PipeLines";
            cb_PipeLines.Tag = "6";
            toolTip_Main.SetToolTip(cb_PipeLines, resources.GetString("cb_PipeLines.ToolTip"));
            cb_PipeLines.UseVisualStyleBackColor = true;
            cb_PipeLines.CheckedChanged += checkBox_ShowEndConnection_CheckedChanged;
            // 
            // cb_To
            // 
            resources.ApplyResources(cb_To, "cb_To");
            cb_To.Name = "cb_To";
            cb_To.Tag = "4";
            toolTip_Main.SetToolTip(cb_To, resources.GetString("cb_To.ToolTip"));
            cb_To.UseVisualStyleBackColor = true;
            cb_To.CheckedChanged += checkBox_ShowEndConnection_CheckedChanged;
            // 
            // cb_Nozzles
            // 
            resources.ApplyResources(cb_Nozzles, "cb_Nozzles");
            cb_Nozzles.Name = "cb_Nozzles";
            cb_Nozzles.Tag = "1";
            toolTip_Main.SetToolTip(cb_Nozzles, resources.GetString("cb_Nozzles.ToolTip"));
            cb_Nozzles.UseVisualStyleBackColor = true;
            cb_Nozzles.CheckedChanged += checkBox_ShowEndConnection_CheckedChanged;
            // 
            // cb_From
            // 
            resources.ApplyResources(cb_From, "cb_From");
            cb_From.Name = "cb_From";
            cb_From.Tag = "3";
            toolTip_Main.SetToolTip(cb_From, resources.GetString("cb_From.ToolTip"));
            cb_From.UseVisualStyleBackColor = true;
            cb_From.CheckedChanged += checkBox_ShowEndConnection_CheckedChanged;
            // 
            // cb_ClosedPipeEnd
            // 
            resources.ApplyResources(cb_ClosedPipeEnd, "cb_ClosedPipeEnd");
            cb_ClosedPipeEnd.Name = "cb_ClosedPipeEnd";
            cb_ClosedPipeEnd.Tag = "0";
            toolTip_Main.SetToolTip(cb_ClosedPipeEnd, resources.GetString("cb_ClosedPipeEnd.ToolTip"));
            cb_ClosedPipeEnd.UseVisualStyleBackColor = true;
            cb_ClosedPipeEnd.CheckedChanged += checkBox_ShowEndConnection_CheckedChanged;
            // 
            // linkLabel_PropertyNames
            // 
            resources.ApplyResources(linkLabel_PropertyNames, "linkLabel_PropertyNames");
            linkLabel_PropertyNames.Name = "linkLabel_PropertyNames";
            linkLabel_PropertyNames.TabStop = true;
            linkLabel_PropertyNames.UseCompatibleTextRendering = true;
            linkLabel_PropertyNames.LinkClicked += linkLabel_AvailPropertyNames_LinkClicked;
            // 
            // label_Z
            // 
            resources.ApplyResources(label_Z, "label_Z");
            label_Z.Name = "label_Z";
            // 
            // textBox_ConnectionTextPrefix
            // 
            textBox_ConnectionTextPrefix.AcceptsReturn = true;
            resources.ApplyResources(textBox_ConnectionTextPrefix, "textBox_ConnectionTextPrefix");
            textBox_ConnectionTextPrefix.Name = "textBox_ConnectionTextPrefix";
            textBox_ConnectionTextPrefix.Validated += textBox_ConnectionTextPrefix_Validated;
            // 
            // textBox_Z
            // 
            resources.ApplyResources(textBox_Z, "textBox_Z");
            textBox_Z.Name = "textBox_Z";
            textBox_Z.Validated += textBox_XYZ_Validated;
            // 
            // checkBox_AppendCoordinates
            // 
            resources.ApplyResources(checkBox_AppendCoordinates, "checkBox_AppendCoordinates");
            checkBox_AppendCoordinates.Name = "checkBox_AppendCoordinates";
            checkBox_AppendCoordinates.UseVisualStyleBackColor = true;
            checkBox_AppendCoordinates.CheckedChanged += checkBox_AppendCoordinates_CheckedChanged;
            // 
            // label_Y
            // 
            resources.ApplyResources(label_Y, "label_Y");
            label_Y.Name = "label_Y";
            // 
            // label_ConnectionTextPrefix
            // 
            resources.ApplyResources(label_ConnectionTextPrefix, "label_ConnectionTextPrefix");
            label_ConnectionTextPrefix.Name = "label_ConnectionTextPrefix";
            // 
            // textBox_Y
            // 
            resources.ApplyResources(textBox_Y, "textBox_Y");
            textBox_Y.Name = "textBox_Y";
            textBox_Y.Validated += textBox_XYZ_Validated;
            // 
            // listBox_EndConnAnno
            // 
            listBox_EndConnAnno.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(listBox_EndConnAnno, "listBox_EndConnAnno");
            listBox_EndConnAnno.FormattingEnabled = true;
            listBox_EndConnAnno.Items.AddRange(new object[] { resources.GetString("listBox_EndConnAnno.Items"), resources.GetString("listBox_EndConnAnno.Items1"), resources.GetString("listBox_EndConnAnno.Items2"), resources.GetString("listBox_EndConnAnno.Items3"), resources.GetString("listBox_EndConnAnno.Items4"), resources.GetString("listBox_EndConnAnno.Items5"), resources.GetString("listBox_EndConnAnno.Items6"), resources.GetString("listBox_EndConnAnno.Items7") });
            listBox_EndConnAnno.Name = "listBox_EndConnAnno";
            listBox_EndConnAnno.DrawItem += listBox_EndConnAnno_DrawItem;
            listBox_EndConnAnno.SelectedIndexChanged += listBox_EndConnAnno_SelectedIndexChanged;
            // 
            // label_X
            // 
            resources.ApplyResources(label_X, "label_X");
            label_X.Name = "label_X";
            // 
            // label_ConnectionText
            // 
            resources.ApplyResources(label_ConnectionText, "label_ConnectionText");
            label_ConnectionText.Name = "label_ConnectionText";
            toolTip_Main.SetToolTip(label_ConnectionText, resources.GetString("label_ConnectionText.ToolTip"));
            // 
            // textBox_X
            // 
            resources.ApplyResources(textBox_X, "textBox_X");
            textBox_X.Name = "textBox_X";
            textBox_X.Validated += textBox_XYZ_Validated;
            // 
            // textBox_ConnectionText
            // 
            textBox_ConnectionText.AcceptsReturn = true;
            resources.ApplyResources(textBox_ConnectionText, "textBox_ConnectionText");
            textBox_ConnectionText.Name = "textBox_ConnectionText";
            textBox_ConnectionText.Validated += textBox_ConnectionText_Validated;
            // 
            // groupBox_ValveAnnotations
            // 
            resources.ApplyResources(groupBox_ValveAnnotations, "groupBox_ValveAnnotations");
            groupBox_ValveAnnotations.Controls.Add(label_Valves_NonControlValves);
            groupBox_ValveAnnotations.Controls.Add(label_Valve_ControlValves);
            groupBox_ValveAnnotations.Controls.Add(checkBox_Valve_NCV_XEnclosure);
            groupBox_ValveAnnotations.Controls.Add(checkBox_Valve_NCV_ShowIsIsoPlane);
            groupBox_ValveAnnotations.Controls.Add(checkBox_Valve_CV_XEnclosure);
            groupBox_ValveAnnotations.Controls.Add(checkBox_Valve_CV_ShowIsIsoPlane);
            groupBox_ValveAnnotations.Controls.Add(comboBox_NonControlValvesStyle);
            groupBox_ValveAnnotations.Controls.Add(comboBox_ControlValvesStyle);
            groupBox_ValveAnnotations.Name = "groupBox_ValveAnnotations";
            groupBox_ValveAnnotations.TabStop = false;
            // 
            // label_Valves_NonControlValves
            // 
            resources.ApplyResources(label_Valves_NonControlValves, "label_Valves_NonControlValves");
            label_Valves_NonControlValves.Name = "label_Valves_NonControlValves";
            toolTip_Main.SetToolTip(label_Valves_NonControlValves, resources.GetString("label_Valves_NonControlValves.ToolTip"));
            // 
            // label_Valve_ControlValves
            // 
            resources.ApplyResources(label_Valve_ControlValves, "label_Valve_ControlValves");
            label_Valve_ControlValves.Name = "label_Valve_ControlValves";
            toolTip_Main.SetToolTip(label_Valve_ControlValves, resources.GetString("label_Valve_ControlValves.ToolTip"));
            // 
            // checkBox_Valve_NCV_XEnclosure
            // 
            resources.ApplyResources(checkBox_Valve_NCV_XEnclosure, "checkBox_Valve_NCV_XEnclosure");
            checkBox_Valve_NCV_XEnclosure.Name = "checkBox_Valve_NCV_XEnclosure";
            toolTip_Main.SetToolTip(checkBox_Valve_NCV_XEnclosure, resources.GetString("checkBox_Valve_NCV_XEnclosure.ToolTip"));
            checkBox_Valve_NCV_XEnclosure.UseVisualStyleBackColor = true;
            checkBox_Valve_NCV_XEnclosure.CheckedChanged += checkBox_Valve_NCV_XEnclosure_CheckedChanged;
            // 
            // checkBox_Valve_NCV_ShowIsIsoPlane
            // 
            checkBox_Valve_NCV_ShowIsIsoPlane.Checked = true;
            checkBox_Valve_NCV_ShowIsIsoPlane.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(checkBox_Valve_NCV_ShowIsIsoPlane, "checkBox_Valve_NCV_ShowIsIsoPlane");
            checkBox_Valve_NCV_ShowIsIsoPlane.Name = "checkBox_Valve_NCV_ShowIsIsoPlane";
            toolTip_Main.SetToolTip(checkBox_Valve_NCV_ShowIsIsoPlane, resources.GetString("checkBox_Valve_NCV_ShowIsIsoPlane.ToolTip"));
            checkBox_Valve_NCV_ShowIsIsoPlane.UseVisualStyleBackColor = true;
            checkBox_Valve_NCV_ShowIsIsoPlane.CheckedChanged += checkBox_Valve_NCV_ShowIsIsoPlane_CheckedChanged;
            // 
            // checkBox_Valve_CV_XEnclosure
            // 
            resources.ApplyResources(checkBox_Valve_CV_XEnclosure, "checkBox_Valve_CV_XEnclosure");
            checkBox_Valve_CV_XEnclosure.Name = "checkBox_Valve_CV_XEnclosure";
            toolTip_Main.SetToolTip(checkBox_Valve_CV_XEnclosure, resources.GetString("checkBox_Valve_CV_XEnclosure.ToolTip"));
            checkBox_Valve_CV_XEnclosure.UseVisualStyleBackColor = true;
            checkBox_Valve_CV_XEnclosure.CheckedChanged += checkBox_Valve_CV_XEnclosure_CheckedChanged;
            // 
            // checkBox_Valve_CV_ShowIsIsoPlane
            // 
            checkBox_Valve_CV_ShowIsIsoPlane.Checked = true;
            checkBox_Valve_CV_ShowIsIsoPlane.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(checkBox_Valve_CV_ShowIsIsoPlane, "checkBox_Valve_CV_ShowIsIsoPlane");
            checkBox_Valve_CV_ShowIsIsoPlane.Name = "checkBox_Valve_CV_ShowIsIsoPlane";
            toolTip_Main.SetToolTip(checkBox_Valve_CV_ShowIsIsoPlane, resources.GetString("checkBox_Valve_CV_ShowIsIsoPlane.ToolTip"));
            checkBox_Valve_CV_ShowIsIsoPlane.UseVisualStyleBackColor = true;
            checkBox_Valve_CV_ShowIsIsoPlane.CheckedChanged += checkBox_Valve_CV_ShowIsIsoPlane_CheckedChanged;
            // 
            // comboBox_NonControlValvesStyle
            // 
            comboBox_NonControlValvesStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_NonControlValvesStyle.FormattingEnabled = true;
            comboBox_NonControlValvesStyle.Items.AddRange(new object[] { resources.GetString("comboBox_NonControlValvesStyle.Items"), resources.GetString("comboBox_NonControlValvesStyle.Items1"), resources.GetString("comboBox_NonControlValvesStyle.Items2"), resources.GetString("comboBox_NonControlValvesStyle.Items3"), resources.GetString("comboBox_NonControlValvesStyle.Items4") });
            resources.ApplyResources(comboBox_NonControlValvesStyle, "comboBox_NonControlValvesStyle");
            comboBox_NonControlValvesStyle.Name = "comboBox_NonControlValvesStyle";
            comboBox_NonControlValvesStyle.DrawItem += ValveComboBox_DrawItem;
            comboBox_NonControlValvesStyle.DropDown += comboBox_DropDown;
            comboBox_NonControlValvesStyle.SelectedIndexChanged += comboBox_NonControlValvesStyle_SelectedIndexChanged;
            comboBox_NonControlValvesStyle.DropDownClosed += comboBox_DropDownClosed;
            // 
            // comboBox_ControlValvesStyle
            // 
            comboBox_ControlValvesStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_ControlValvesStyle.DropDownWidth = 78;
            comboBox_ControlValvesStyle.FormattingEnabled = true;
            resources.ApplyResources(comboBox_ControlValvesStyle, "comboBox_ControlValvesStyle");
            comboBox_ControlValvesStyle.Items.AddRange(new object[] { resources.GetString("comboBox_ControlValvesStyle.Items"), resources.GetString("comboBox_ControlValvesStyle.Items1"), resources.GetString("comboBox_ControlValvesStyle.Items2"), resources.GetString("comboBox_ControlValvesStyle.Items3"), resources.GetString("comboBox_ControlValvesStyle.Items4") });
            comboBox_ControlValvesStyle.Name = "comboBox_ControlValvesStyle";
            comboBox_ControlValvesStyle.DrawItem += ValveComboBox_DrawItem;
            comboBox_ControlValvesStyle.DropDown += comboBox_DropDown;
            comboBox_ControlValvesStyle.SelectedIndexChanged += comboBox_ControlValvesStyle_SelectedIndexChanged;
            comboBox_ControlValvesStyle.DropDownClosed += comboBox_DropDownClosed;
            // 
            // panel_Annotations
            // 
            resources.ApplyResources(panel_Annotations, "panel_Annotations");
            panel_Annotations.Controls.Add(XMLEditor_button);
            panel_Annotations.Controls.Add(groupBox3);
            panel_Annotations.Controls.Add(groupBox_EndConAnno);
            panel_Annotations.Controls.Add(groupBox_CutPieceAnnotations);
            panel_Annotations.Controls.Add(groupBox_SpoolAnnotations);
            panel_Annotations.Controls.Add(groupBox_WeldAnnotations);
            panel_Annotations.Controls.Add(groupBox_BOMAnnotations);
            panel_Annotations.Controls.Add(groupBox_ValveAnnotations);
            panel_Annotations.Controls.Add(button_NewIsoStyle);
            panel_Annotations.Controls.Add(comboBox_IsoStyle);
            panel_Annotations.Name = "panel_Annotations";
            // 
            // XMLEditor_button
            // 
            resources.ApplyResources(XMLEditor_button, "XMLEditor_button");
            XMLEditor_button.BackColor = System.Drawing.Color.White;
            XMLEditor_button.Name = "XMLEditor_button";
            toolTip_XMLEditor.ToolTipTitle = resources.GetString("XMLEditor_button.ToolTipTitle");
            toolTip_XMLEditor.SetToolTip(XMLEditor_button, resources.GetString("XMLEditor_button.ToolTip"));
            XMLEditor_button.UseVisualStyleBackColor = false;
            XMLEditor_button.Click += XMLEditor_button_Click;
            // 
            // button_NewIsoStyle
            // 
            resources.ApplyResources(button_NewIsoStyle, "button_NewIsoStyle");
            button_NewIsoStyle.Name = "button_NewIsoStyle";
            toolTip_Main.SetToolTip(button_NewIsoStyle, resources.GetString("button_NewIsoStyle.ToolTip"));
            button_NewIsoStyle.UseVisualStyleBackColor = false;
            button_NewIsoStyle.Click += button_NewIsoStyle_Click;
            // 
            // comboBox_IsoStyle
            // 
            comboBox_IsoStyle.DisplayMember = "IsoDisplayName";
            comboBox_IsoStyle.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            comboBox_IsoStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_IsoStyle.FormattingEnabled = true;
            resources.ApplyResources(comboBox_IsoStyle, "comboBox_IsoStyle");
            comboBox_IsoStyle.Name = "comboBox_IsoStyle";
            comboBox_IsoStyle.ValueMember = "IsoStyleName";
            comboBox_IsoStyle.DrawItem += comboBox_IsoStyle_DrawItem;
            comboBox_IsoStyle.SelectedIndexChanged += comboBox_IsoStyle_SelectedIndexChanged;
            // 
            // toolTip_Main
            // 
            toolTip_Main.ToolTipTitle = "Open Iso Style Editor";
            // 
            // IsometricLabesUserControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(panel_Annotations);
            Name = "IsometricLabesUserControl";
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupBox_SpoolAnnotations.ResumeLayout(false);
            groupBox_SpoolAnnotations.PerformLayout();
            groupBox_BOMAnnotations.ResumeLayout(false);
            groupBox_BOMAnnotations.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            groupBox_CutPieceAnnotations.ResumeLayout(false);
            groupBox_CutPieceAnnotations.PerformLayout();
            groupBox_WeldAnnotations.ResumeLayout(false);
            groupBox_WeldAnnotations.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox_EndConAnno.ResumeLayout(false);
            groupBox_EndConAnno.PerformLayout();
            groupBox_ValveAnnotations.ResumeLayout(false);
            groupBox_ValveAnnotations.PerformLayout();
            panel_Annotations.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
