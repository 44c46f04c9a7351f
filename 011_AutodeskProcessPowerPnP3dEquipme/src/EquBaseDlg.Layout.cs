/*
 * Lays out the equipment dialog's controls in code and wires their events to handlers in the
 * partial class. InitGrid gives each property grid a read-only Name column and a Value column that
 * fills the rest of the width. The snapshot handler asks for a file name in the snapshot folder,
 * writes the selected type there, and then rebuilds the snapshot menu.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnP3dEquipmentUI.Properties;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public partial class EquBaseDlg
    {
        /// <summary>
        /// The dialog's controls: the type selector and snapshot button above two tabs (Equipment: the shapes with
        /// their buttons, the parameters and part properties, the preview and nozzle properties; Data: the data
        /// properties), a warning panel, and the create/modify buttons.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            m_MainTableLayout = new TableLayoutPanel();
            m_WorkPanel = new Panel();
            m_WarningPanel = new Panel();
            m_WarningLabel = new Label();
            m_ErrorText = new TextBox();
            label1 = new Label();
            label2 = new Label();
            label5 = new Label();
            label6 = new Label();
            label7 = new Label();
            m_TypeSel = new PnP3dEquipmentMenuButton();
            m_BtnSnapshot = new Button();
            m_Tabs = new TabControl();
            m_TabEquipment = new TabPage();
            m_TabData = new TabPage();
            m_EquTableLayout = new TableLayoutPanel();
            m_EquPrimitiveListPanel = new Panel();
            m_EquParametersPanel = new Panel();
            m_EquPartPropertiesPanel = new Panel();
            m_EquPrimitiveList = new ListBox();
            m_EquPrimitiveAdd = new Button();
            m_EquPrimitiveRemove = new Button();
            m_EquPrimitiveAccessory = new Button();
            m_EquPrimitiveUp = new PnPThemeButton();
            m_EquPrimitiveDown = new PnPThemeButton();
            m_EquPrimitivesMenu = new ContextMenuStrip(components);
            m_EquPrimitivesAccessoryMenu = new ContextMenuStrip(components);
            m_Shapes_Preview = new PictureBox();
            m_Preview = new PictureBox();
            m_EquParameters = new PropDataGridView();
            m_EquPartProperties = new PropDataGridView();
            m_NzlProperties = new PropDataGridView();
            m_DatProperties = new PropDataGridView();
            dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn5 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn6 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn7 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn8 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn9 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn10 = new DataGridViewTextBoxColumn();
            m_BtnHelp = new PnPThemeButton();
            m_BtnCreCreate = new PnPThemeButton();
            m_BtnCreCancel = new PnPThemeButton();
            m_BtnModOK = new PnPThemeButton();
            m_BtnModCancel = new PnPThemeButton();
            m_BtnModApply = new PnPThemeButton();
            FlowLayoutPanel buttons = new FlowLayoutPanel();

            SuspendLayout();

            // Main layout: work area, warning (height 0 until ShowWarning), buttons.
            m_MainTableLayout.Dock = DockStyle.Fill;
            m_MainTableLayout.ColumnCount = 1;
            m_MainTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            m_MainTableLayout.RowCount = 3;
            m_MainTableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            m_MainTableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 0));
            m_MainTableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 36));
            m_MainTableLayout.Controls.Add(m_WorkPanel, 0, 0);
            m_MainTableLayout.Controls.Add(m_WarningPanel, 0, 1);
            m_MainTableLayout.Controls.Add(buttons, 0, 2);

            // Type selector and snapshot button above the tabs.
            m_WorkPanel.Dock = DockStyle.Fill;
            label1.Text = "Equipment type:";
            label1.AutoSize = true;
            label1.Location = new Point(6, 10);
            m_TypeSel.Location = new Point(110, 5);
            m_TypeSel.Size = new Size(330, 24);
            m_TypeSel.Name = "m_TypeSel";
            m_BtnSnapshot.Location = new Point(446, 5);
            m_BtnSnapshot.Size = new Size(90, 24);
            m_BtnSnapshot.Text = Resources.IDS_MNU_TITLE;
            m_BtnSnapshot.Click += m_BtnSnapshot_Click;
            m_Tabs.Location = new Point(3, 36);
            m_Tabs.Size = new Size(734, 420);
            m_Tabs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_Tabs.DrawMode = TabDrawMode.OwnerDrawFixed;
            m_Tabs.ItemSize = new Size(100, 20);
            m_Tabs.DrawItem += m_Tabs_DrawItem;
            m_Tabs.Selected += m_Tabs_Selected;
            m_Tabs.TabPages.Add(m_TabEquipment);
            m_Tabs.TabPages.Add(m_TabData);
            m_WorkPanel.Controls.Add(label1);
            m_WorkPanel.Controls.Add(m_TypeSel);
            m_WorkPanel.Controls.Add(m_BtnSnapshot);
            m_WorkPanel.Controls.Add(m_Tabs);

            // Equipment tab: shapes | parameters and part properties | preview and nozzle properties.
            m_TabEquipment.Text = "Equipment";
            m_EquTableLayout.Dock = DockStyle.Fill;
            m_EquTableLayout.ColumnCount = 3;
            m_EquTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            m_EquTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            m_EquTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 0));
            m_EquTableLayout.RowCount = 1;
            m_EquTableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            m_EquTableLayout.Controls.Add(m_EquPrimitiveListPanel, 0, 0);
            m_EquTableLayout.Controls.Add(m_EquParametersPanel, 1, 0);
            m_EquTableLayout.Controls.Add(m_EquPartPropertiesPanel, 2, 0);
            m_TabEquipment.Controls.Add(m_EquTableLayout);

            m_EquPrimitiveListPanel.Dock = DockStyle.Fill;
            label2.Text = "Shapes:";
            label2.AutoSize = true;
            label2.Dock = DockStyle.Top;
            m_EquPrimitiveList.Dock = DockStyle.Fill;
            m_EquPrimitiveList.DrawMode = DrawMode.OwnerDrawFixed;
            m_EquPrimitiveList.ItemHeight = 18;
            m_EquPrimitiveList.DrawItem += m_EquPrimitiveList_DrawItem;
            m_EquPrimitiveList.SelectedIndexChanged += m_EquPrimitiveList_SelectedIndexChanged;
            FlowLayoutPanel shapeButtons = new FlowLayoutPanel();
            shapeButtons.Dock = DockStyle.Bottom;
            shapeButtons.Height = 30;
            m_EquPrimitiveAdd.Text = "Add";
            m_EquPrimitiveAdd.Click += m_EquPrimitiveAdd_Click;
            m_EquPrimitiveRemove.Text = "Remove";
            m_EquPrimitiveRemove.Click += m_EquPrimitiveRemove_Click;
            m_EquPrimitiveAccessory.Text = "Accessory";
            m_EquPrimitiveAccessory.Click += m_EquPrimitiveAccessory_Click;
            m_EquPrimitiveUp.Text = "Up";
            m_EquPrimitiveUp.Click += m_EquPrimitiveUp_Click;
            m_EquPrimitiveDown.Text = "Down";
            m_EquPrimitiveDown.Click += m_EquPrimitiveDown_Click;
            shapeButtons.Controls.AddRange(new Control[] { m_EquPrimitiveAdd, m_EquPrimitiveRemove, m_EquPrimitiveAccessory, m_EquPrimitiveUp, m_EquPrimitiveDown });
            m_EquPrimitivesMenu.ItemClicked += m_EquPrimitivesMenu_ItemClicked;
            m_EquPrimitivesAccessoryMenu.ItemClicked += m_EquPrimitivesAccessoryMenu_ItemClicked;
            m_Shapes_Preview.Dock = DockStyle.Bottom;
            m_Shapes_Preview.Height = 120;
            m_Shapes_Preview.SizeMode = PictureBoxSizeMode.Zoom;
            m_EquPrimitiveListPanel.Controls.Add(m_EquPrimitiveList);
            m_EquPrimitiveListPanel.Controls.Add(label2);
            m_EquPrimitiveListPanel.Controls.Add(shapeButtons);
            m_EquPrimitiveListPanel.Controls.Add(m_Shapes_Preview);

            m_EquParametersPanel.Dock = DockStyle.Fill;
            label5.Text = "Dimensions:";
            label5.AutoSize = true;
            label5.Dock = DockStyle.Top;
            InitGrid(m_EquParameters, dataGridViewTextBoxColumn7, dataGridViewTextBoxColumn8);
            m_EquParameters.Dock = DockStyle.Fill;
            m_EquParameters.RowEnter += m_EquParameters_RowEnter;
            m_EquParameters.CellValueChanged += m_EquParameters_CellValueChanged;
            m_EquParameters.CellClick += m_EquParameters_CellClick;
            m_EquParameters.EditingControlShowing += m_EquParameters_EditingControlShowing;
            m_EquParameters.DataError += DataGridView_DataError;
            label6.Text = "Properties:";
            label6.AutoSize = true;
            label6.Dock = DockStyle.Bottom;
            InitGrid(m_EquPartProperties, dataGridViewTextBoxColumn5, dataGridViewTextBoxColumn6);
            m_EquPartProperties.Dock = DockStyle.Bottom;
            m_EquPartProperties.Height = 150;
            m_EquPartProperties.DataError += DataGridView_DataError;
            m_EquParametersPanel.Controls.Add(m_EquParameters);
            m_EquParametersPanel.Controls.Add(label5);
            m_EquParametersPanel.Controls.Add(label6);
            m_EquParametersPanel.Controls.Add(m_EquPartProperties);

            m_EquPartPropertiesPanel.Dock = DockStyle.Fill;
            m_Preview.Dock = DockStyle.Top;
            m_Preview.Height = 200;
            m_Preview.SizeMode = PictureBoxSizeMode.Zoom;
            label7.Text = "Nozzle:";
            label7.AutoSize = true;
            label7.Dock = DockStyle.Top;
            InitGrid(m_NzlProperties, dataGridViewTextBoxColumn1, dataGridViewTextBoxColumn2);
            m_NzlProperties.Dock = DockStyle.Fill;
            m_EquPartPropertiesPanel.Controls.Add(m_NzlProperties);
            m_EquPartPropertiesPanel.Controls.Add(label7);
            m_EquPartPropertiesPanel.Controls.Add(m_Preview);

            // Data tab.
            m_TabData.Text = "Data";
            InitGrid(m_DatProperties, dataGridViewTextBoxColumn9, dataGridViewTextBoxColumn10);
            m_DatProperties.Dock = DockStyle.Fill;
            m_DatProperties.CellBeginEdit += m_DatProperties_CellBeginEdit;
            m_DatProperties.CellMouseDown += m_DatProperties_CellMouseDown;
            m_DatProperties.DataError += DataGridView_DataError;
            m_TabData.Controls.Add(m_DatProperties);

            // Warning panel: the errors RefreshViews finds.
            m_WarningPanel.Dock = DockStyle.Fill;
            m_WarningPanel.Height = 60;
            m_WarningLabel.Text = "Correct the values marked:";
            m_WarningLabel.Dock = DockStyle.Top;
            m_ErrorText.Multiline = true;
            m_ErrorText.ReadOnly = true;
            m_ErrorText.Dock = DockStyle.Fill;
            m_WarningPanel.Controls.Add(m_ErrorText);
            m_WarningPanel.Controls.Add(m_WarningLabel);

            // Buttons: create (Create, Cancel) and modify (OK, Cancel, Apply); the dialogs hide the others.
            buttons.Dock = DockStyle.Fill;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            m_BtnHelp.Text = "Help";
            m_BtnHelp.Click += m_BtnHelp_Click;
            m_BtnCreCancel.Text = "Cancel";
            m_BtnCreCancel.DialogResult = DialogResult.Cancel;
            m_BtnCreCreate.Text = "Create";
            m_BtnCreCreate.Click += m_BtnOK_Click;
            m_BtnModApply.Text = "Apply";
            m_BtnModApply.Click += m_BtnApply_Click;
            m_BtnModCancel.Text = "Cancel";
            m_BtnModCancel.DialogResult = DialogResult.Cancel;
            m_BtnModOK.Text = "OK";
            m_BtnModOK.Click += m_BtnOK_Click;
            buttons.Controls.AddRange(new Control[] { m_BtnHelp, m_BtnCreCancel, m_BtnCreCreate, m_BtnModApply, m_BtnModCancel, m_BtnModOK });

            // The form.
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(740, 540);
            Controls.Add(m_MainTableLayout);
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            FormClosing += EquBaseDlg_FormClosing;
            HelpRequested += EquBaseDlg_HelpRequested;
            ResumeLayout(false);
        }

        /// <summary>
        /// Each grid gets its own pair of column objects, because a column can belong to only one
        /// grid. With adding and deleting turned off, rows come only from code.
        /// </summary>
        private static void InitGrid(DataGridView grid, DataGridViewTextBoxColumn name, DataGridViewTextBoxColumn value)
        {
            name.HeaderText = "Name";
            name.ReadOnly = true;
            value.HeaderText = "Value";
            value.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            grid.Columns.AddRange(new DataGridViewColumn[] { name, value });
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
        }

        /// <summary>Saves the selected type as a template (snapshot) in the snapshot folder, and lists it in the snapshot menu.</summary>
        private void m_SaveSnapshot_Click(object sender, EventArgs e)
        {
            string dir = UIWrapper.GetSnapshotDirectory();
            // Returns before any dialog when no type is selected or no snapshot folder is
            // configured.
            if (SelectedType == null || dir.Length == 0)
            {
                return;
            }
            using (SaveFileDialog fd = new SaveFileDialog())
            {
                fd.InitialDirectory = dir;
                fd.Filter = Resources.IDS_SFD_SAVEFILTER;
                fd.DefaultExt = UIWrapper.m_EquipmentHelper.EquipmentTemplateExtension;
                fd.FileName = SelectedType.DisplayName;
                if (fd.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // Makes sure the chosen file's folder exists before writing; this does nothing if
                // the folder is already there.
                Directory.CreateDirectory(Path.GetDirectoryName(fd.FileName));
                EquipmentHelper.Write(SelectedType, fd.FileName);
            }
            RefreshSnapshotMenu();
        }
    }
}
