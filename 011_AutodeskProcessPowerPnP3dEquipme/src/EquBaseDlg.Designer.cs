using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnP3dEquipmentUI.Properties;
using Autodesk.Windows.Themes;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public partial class EquBaseDlg : System.Windows.Forms.Form
    {
        public const string PNP3D_EQ_PARAMETER_A = "A";
        public const string PNP3D_EQ_PARAMETER_A1 = "A1";
        public const string PNP3D_EQ_PARAMETER_A2 = "A2";
        public const string PNP3D_EQ_PARAMETER_A3 = "A3";
        public const string PNP3D_EQ_PARAMETER_A4 = "A4";
        public const string PNP3D_EQ_PARAMETER_B = "B";
        public const string PNP3D_EQ_PARAMETER_D = "D";
        public const string PNP3D_EQ_PARAMETER_D0 = "D0";
        public const string PNP3D_EQ_PARAMETER_D1 = "D1";
        public const string PNP3D_EQ_PARAMETER_D2 = "D2";
        public const string PNP3D_EQ_PARAMETER_D3 = "D3";
        public const string PNP3D_EQ_PARAMETER_E = "E";
        public const string PNP3D_EQ_PARAMETER_G = "G";
        public const string PNP3D_EQ_PARAMETER_G1 = "G1";
        public const string PNP3D_EQ_PARAMETER_H = "H";
        public const string PNP3D_EQ_PARAMETER_H1 = "H1";
        public const string PNP3D_EQ_PARAMETER_H2 = "H2";
        public const string PNP3D_EQ_PARAMETER_H3 = "H3";
        public const string PNP3D_EQ_PARAMETER_L = "L";
        public const string PNP3D_EQ_PARAMETER_L1 = "L1";
        public const string PNP3D_EQ_PARAMETER_L2 = "L2";
        public const string PNP3D_EQ_PARAMETER_L3 = "L3";
        public const string PNP3D_EQ_PARAMETER_O = "O";
        public const string PNP3D_EQ_PARAMETER_R = "R";
        public const string PNP3D_EQ_PARAMETER_SF = "SF";
        public const string PNP3D_EQ_PARAMETER_T = "T";
        public const string PNP3D_EQ_PARAMETER_T1 = "T1";
        public const string PNP3D_EQ_PARAMETER_T2 = "T2";
        public const string PNP3D_EQ_PARAMETER_T3 = "T3";
        public const string PNP3D_EQ_PARAMETER_W = "W";
        public const string PNP3D_EQ_PARAMETER_W1 = "W1";
        public const string PNP3D_EQ_PARAMETER_W2 = "W2";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_T = "UPDOWN_T";
        public const string PNP3D_EQ_PARAMETER_NoS = "NoS";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_T = "UPDOWN_SKIRT_T";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_BOLTCOUNT = "UPDOWN_SKIRT_BOLTCOUNT";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_LUG_TYPE = "UPDOWN_LUG_TYPE";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_LUG_BOLTCOUNT = "UPDOWN_LUG_BOLTCOUNT";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_BODYFLANGE = "UPDOWN_BF";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_RAILING_SETTING = "UPDOWN_RAILING";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_SUPPORT_SETTING = "UPDOWN_MEMBER";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_LADDER = "UPDOWN_LD";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_LADDERALIGNTO = "UPDOWN_LAT";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_LADDERCONFIG = "UPDOWN_LC";
        public const string PNP3D_EQ_PARAMETER_LADDERSETTING = "LadderSetting";
        public const string PNP3D_EQ_PARAMETER_MEMBERSETTING = "MemberSetting";
        public const string PNP3D_EQ_PARAMETER_EXCEED_TOP_HEAD_SF = "EXCEEDS_TOP_HEAD_SF";
        public const string PNP3D_EQ_PARAMETER_HEIGHT_ON_HEAD = "HEIGHT_ON_HEAD";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_LEG_TYPE = "UPDOWN_LEG_TYPE";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_LEG_COUNT = "UPDOWN_LEG_COUNT";
        public const string PNP3D_EQ_PARAMETER_UPDOWN_SADDLE_ORIENTATION = "UPDOWN_SADDLE_ORIENTATION";

        private System.ComponentModel.IContainer components = null;
        protected static EquipmentPrimitives m_Primitives = null;
        private int m_Refreshing = 1;

        public const string PNP3D_EQ_SHAPE_EQROUNDRECT = "EQROUNDRECT";
        public const string PNP3D_EQ_SHAPE_EQCONE = "EQCONE";
        public const string PNP3D_EQ_SHAPE_EQBOX = "EQBOX";
        public const string PNP3D_EQ_SHAPE_EQPYRAMID = "EQPYRAMID";
        public const string PNP3D_EQ_SHAPE_EQTORISPHERICHEAD = "EQTORISPHERICHEAD";
        public const string PNP3D_EQ_SHAPE_EQTORISPHERICHEAD2 = "EQTORISPHERICHEAD2";
        public const string PNP3D_EQ_SHAPE_EQELLIPSOIDHEAD = "EQELLIPSOIDHEAD";
        public const string PNP3D_EQ_SHAPE_EQELLIPSOIDHEAD2 = "EQELLIPSOIDHEAD2";
        public const string PNP3D_EQ_SHAPE_EQTORISPHERICHEAD2TO1 = "EQTORISPHERICHEAD2TO1";
        public const string PNP3D_EQ_SHAPE_EQELLIPSOIDHEAD2TO1 = "EQELLIPSOIDHEAD2TO1";
        public const string PNP3D_EQ_SHAPE_EQSEMIELLIPSOIDHEAD = "EQSEMIELLIPSOIDHEAD";
        public const string PNP3D_EQ_SHAPE_EQFLATHEAD = "EQFLATHEAD";
        public const string PNP3D_EQ_SHAPE_EQHALFSPHERE = "EQHALFSPHERE";
        public const string PNP3D_EQ_ACC_PLATFORM = "EQ_ACC_PLATFORM";
        public const string PNP3D_EQ_ACC_BODYFLANGE = "EQ_ACC_BODYFLANGE";
        public const string PNP3D_EQ_ACC_STIFFENINGRING = "EQ_ACC_STIFFENINGRING";
        public const string PNP3D_EQ_ACC_LUG = "EQ_ACC_LUG";
        public const string PNP3D_EQ_ACC_SKIRT = "EQ_ACC_SKIRT";
        public const string PNP3D_EQ_ACC_LEG = "EQ_ACC_LEG";
        public const string PNP3D_EQ_ACC_SADDLE = "EQ_ACC_SADDLE";

        protected ContextMenuStrip m_SnapshotMenu;
        private P3dToolStripMenuTitle m_SnapshotTitle;
        private PnPThemeToolStripMenuItem m_MoreSnapshots;
        private PnPThemeToolStripMenuItem m_SaveSnapshot;
        private PnP3dDataGridViewComboBoxCell m_CurrentNozzleTag;
        private DataGridViewTextBoxCell m_CurrentNozzleSize;
        private DataGridViewTextBoxCell m_CurrentNozzlePressureClass;
        private DataGridViewTextBoxCell m_CurrentNozzleDescription;
        private DataGridViewTextBoxCell m_CurrentNozzleType;
        private DataGridViewTextBoxCell m_CurrentNozzleLocation;
        private DataGridViewTextBoxCell m_CurrentNozzleElevation;
        private Autodesk.Internal.Windows.ControlToolTip m_EquPrimitiveUpToolTip;
        private Autodesk.Internal.Windows.ControlToolTip m_EquPrimitiveDownToolTip;
        private Autodesk.Internal.Windows.ControlToolTip m_TypeSelToolTip;

        private bool m_WarningPanelShown;
        private HashSet<string> m_HeadSet = null;
        protected bool m_CheckErrors = false;
        protected bool m_HasErrors = false;
        protected bool m_Dirty = false;

        private System.Drawing.Size m_ShapeSize = new System.Drawing.Size(200, 200);
        private System.Drawing.Image m_ImgNozzlePreview;
        private System.Drawing.Image m_ImgEquipmentPreview;
        private bool m_HasImgEquipmentPreview;

        private Dictionary<int, bool> m_CurrentPrimitiveListMark;
        private bool m_bEnableATD;

        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        protected PnPThemeButton m_BtnHelp;
        protected System.Windows.Forms.Button m_BtnSnapshot;
        protected System.Windows.Forms.PictureBox m_Preview;
        protected System.Windows.Forms.PictureBox m_Shapes_Preview;
        protected System.Windows.Forms.TabControl m_Tabs;
        protected System.Windows.Forms.TabPage m_TabEquipment;
        protected PnP3dEquipmentMenuButton m_TypeSel;
        protected PropDataGridView m_EquPartProperties;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        protected PropDataGridView m_EquParameters;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
        protected System.Windows.Forms.TabPage m_TabData;
        protected System.Windows.Forms.ListBox m_EquPrimitiveList;
        protected System.Windows.Forms.Button m_EquPrimitiveAdd;
        protected PnPThemeButton m_EquPrimitiveDown;
        protected System.Windows.Forms.Button m_EquPrimitiveRemove;
        protected PnPThemeButton m_EquPrimitiveUp;
        protected System.Windows.Forms.Panel m_EquPrimitiveListPanel;
        protected System.Windows.Forms.Panel m_EquPartPropertiesPanel;
        protected System.Windows.Forms.Panel m_EquParametersPanel;
        protected System.Windows.Forms.TableLayoutPanel m_EquTableLayout;
        protected System.Windows.Forms.ContextMenuStrip m_EquPrimitivesMenu;
        protected System.Windows.Forms.Panel m_WorkPanel;
        protected System.Windows.Forms.TableLayoutPanel m_MainTableLayout;
        protected System.Windows.Forms.Label m_WarningLabel;
        protected PnPThemeButton m_BtnModApply;
        protected PnPThemeButton m_BtnModCancel;
        protected PnPThemeButton m_BtnModOK;
        protected PnPThemeButton m_BtnCreCancel;
        protected PnPThemeButton m_BtnCreCreate;
        protected System.Windows.Forms.Panel m_WarningPanel;
        protected PropDataGridView m_DatProperties;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
        private System.Windows.Forms.TextBox m_ErrorText;
        protected PropDataGridView m_NzlProperties;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        protected System.Windows.Forms.Button m_EquPrimitiveAccessory;
        protected System.Windows.Forms.ContextMenuStrip m_EquPrimitivesAccessoryMenu;

        private void acadApp_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            if (0 == string.Compare(e.Name, "ColorTheme", StringComparison.OrdinalIgnoreCase))
            {
                UpdateColorTheme();
                UpdateThemeImage();
                UpdateTSMenuItemColor();
            }
        }

        private void UpdateThemeImage()
        {
            if (ThemeManager.PaletteSettings.CurrentTheme.IsDark)
            {
                this.m_BtnSnapshot.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_SNAPSHOTS_16");
                m_EquPrimitiveAccessory.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ADDTRIM_16");
                m_EquPrimitiveDown.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_DOWN_ARROW_16");
                m_EquPrimitiveUp.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_UP_ARROW_16");
                m_EquPrimitiveRemove.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_REMOVE_16");
                m_EquPrimitiveAdd.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ADDSHAPE_16");
            }
            else
            {
                this.m_BtnSnapshot.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_SNAPSHOTS_16");
                m_EquPrimitiveAccessory.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ADDTRIM_16");
                m_EquPrimitiveDown.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_DOWN_ARROW_16");
                m_EquPrimitiveUp.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_UP_ARROW_16");
                m_EquPrimitiveRemove.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_REMOVE_16");
                m_EquPrimitiveAdd.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ADDSHAPE_16");
            }
        }

        private void UpdateColorTheme()
        {
            var currentTheme = ThemeManager.PaletteSettings.CurrentTheme;
            BackColor = PnPCommonUtilClass.FromMediaColor(currentTheme.MenuBackgroundColor);

            m_TabEquipment.BackColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PaletteTabBackgroundColor);
            m_TabData.BackColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PaletteTabBackgroundColor);

            label1.BackColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PaletteContainerBackgroundColor);
            label2.BackColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PaletteContainerBackgroundColor);
            label5.BackColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PaletteContainerBackgroundColor);
            label6.BackColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PaletteContainerBackgroundColor);
            label7.BackColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PaletteContainerBackgroundColor);

            label1.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);
            label2.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);
            label5.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);
            label6.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);
            label7.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);

            m_EquPrimitiveList.BackColor = PnPCommonUtilClass.FromMediaColor(currentTheme.MenuBackgroundColor);
            m_EquPrimitiveList.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);

            m_EquPartProperties.BackgroundColor = PnPCommonUtilClass.FromMediaColor(currentTheme.MenuBackgroundColor);
            m_EquPartProperties.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);

            m_EquParameters.BackgroundColor = PnPCommonUtilClass.FromMediaColor(currentTheme.MenuBackgroundColor);
            m_EquParameters.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);

            m_NzlProperties.BackgroundColor = PnPCommonUtilClass.FromMediaColor(currentTheme.MenuBackgroundColor);
            m_NzlProperties.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);

            m_DatProperties.BackgroundColor = PnPCommonUtilClass.FromMediaColor(currentTheme.MenuBackgroundColor);
            m_DatProperties.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);

            m_EquPrimitiveRemove.BackColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PushButtonBackgroundTopColor);
            m_EquPrimitiveRemove.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);
            m_EquPrimitiveRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_EquPrimitiveRemove.FlatAppearance.BorderSize = 1;
            m_EquPrimitiveRemove.FlatAppearance.BorderColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PushButtonBorderColor);

            m_EquPrimitiveAdd.BackColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PushButtonBackgroundTopColor);
            m_EquPrimitiveAdd.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);
            m_EquPrimitiveAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_EquPrimitiveAdd.FlatAppearance.BorderSize = 1;
            m_EquPrimitiveAdd.FlatAppearance.BorderColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PushButtonBorderColor);

            m_EquPrimitiveAccessory.BackColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PushButtonBackgroundTopColor);
            m_EquPrimitiveAccessory.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);
            m_EquPrimitiveAccessory.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_EquPrimitiveAccessory.FlatAppearance.BorderSize = 1;
            m_EquPrimitiveAccessory.FlatAppearance.BorderColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PushButtonBorderColor);

            m_BtnSnapshot.BackColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PushButtonBackgroundTopColor);
            m_BtnSnapshot.ForeColor = PnPCommonUtilClass.FromMediaColor(currentTheme.ControlTextColor);
            m_BtnSnapshot.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_BtnSnapshot.FlatAppearance.BorderSize = 1;
            m_BtnSnapshot.FlatAppearance.BorderColor = PnPCommonUtilClass.FromMediaColor(currentTheme.PushButtonBorderColor);
        }

        protected void AddNzlDataRow(string label, DataGridViewCell cell1, bool bReadOnly)
        {
            DataGridViewRow row = m_NzlProperties.RowTemplate.Clone() as DataGridViewRow;
            row.DefaultCellStyle.BackColor = PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme.TextInputBackgroundColor);
            DataGridViewTextBoxCell cell0 = new DataGridViewTextBoxCell();
            cell0.Value = label;
            row.Cells.AddRange(new DataGridViewCell[] { cell0, cell1 });
            row.ReadOnly = bReadOnly;
            m_NzlProperties.Rows.Add(row);
        }

        public EquBaseDlg() : base()
        {
            InitializeComponent();
            m_CurrentNozzleTag = new PnP3dDataGridViewComboBoxCell();
            m_CurrentNozzleTag.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            m_NzlProperties.EditingControlShowing += m_NzlProperties_EditingControlShowing;
            m_NzlProperties.DataError += DataGridView_DataError;
            m_CurrentNozzleSize = new DataGridViewTextBoxCell();
            m_CurrentNozzlePressureClass = new DataGridViewTextBoxCell();
            m_CurrentNozzleDescription = new DataGridViewTextBoxCell();
            m_CurrentNozzleType = new DataGridViewTextBoxCell();
            m_CurrentNozzleLocation = new DataGridViewTextBoxCell();
            m_CurrentNozzleElevation = new DataGridViewTextBoxCell();

            m_CurrentPrimitiveListMark = new Dictionary<int, bool>();

            m_HeadSet = new HashSet<string>();
            m_HeadSet.Add(PNP3D_EQ_SHAPE_EQELLIPSOIDHEAD2TO1);
            m_HeadSet.Add(PNP3D_EQ_SHAPE_EQTORISPHERICHEAD2TO1);
            m_HeadSet.Add(PNP3D_EQ_SHAPE_EQELLIPSOIDHEAD2);
            m_HeadSet.Add(PNP3D_EQ_SHAPE_EQTORISPHERICHEAD2);
            m_HeadSet.Add(PNP3D_EQ_SHAPE_EQELLIPSOIDHEAD);
            m_HeadSet.Add(PNP3D_EQ_SHAPE_EQTORISPHERICHEAD);
            m_HeadSet.Add(PNP3D_EQ_SHAPE_EQFLATHEAD);
            m_HeadSet.Add(PNP3D_EQ_SHAPE_EQSEMIELLIPSOIDHEAD);
            m_HeadSet.Add(PNP3D_EQ_SHAPE_EQHALFSPHERE);

            AddNzlDataRow(Resources.IDS_PROP_TAG, m_CurrentNozzleTag, false);
            AddNzlDataRow(Resources.IDS_PROP_SIZE, m_CurrentNozzleSize, true);
            AddNzlDataRow(Resources.IDS_PROP_PRESSURECLASS, m_CurrentNozzlePressureClass, true);
            AddNzlDataRow(Resources.IDS_PROP_DESCRIPTION, m_CurrentNozzleDescription, true);
            AddNzlDataRow(Resources.IDS_PROP_NZLTYPE, m_CurrentNozzleType, true);
            AddNzlDataRow(Resources.IDS_PROP_LOCATION, m_CurrentNozzleLocation, true);
            AddNzlDataRow(Resources.IDS_PROP_ELEVATION, m_CurrentNozzleElevation, true);

            HippiScaleControls();
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new SystemVariableChangedEventHandler(acadApp_SystemVariableChanged);
            UpdateColorTheme();
            UpdateThemeImage();
            m_WarningPanelShown = true;
            m_CheckErrors = false;
            m_HasErrors = false;
            m_Refreshing = 0;
            HideWarning();
        }
    }
}
