using Autodesk.ProcessPower.PnPCommonUIMgdCs;

namespace Autodesk.ProcessPower.PnIDGUIUtil;

using Properties;

partial class CreateConnectionDlg
{
    public const string kNodeName_Folder = "Folder"; // Do not localize
    public const string kNodeName_File = "File";     // Do not localize


    private System.ComponentModel.IContainer components;

    private Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeButton btnCancel;
    private Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeButton btnOk;
    private Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeButton btnHelp;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TreeView treePrjDwg;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Panel previewPanel;
    private System.Windows.Forms.Panel OPCListPanel;
    private System.Windows.Forms.DataGridView OPCDataGridView;
    private System.Windows.Forms.Label m_OPCPreviewLabel;
    private System.Windows.Forms.GroupBox groupBoxPreview;
    private System.Windows.Forms.Label dwgPreviewLabel;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.CheckBox cbShowAllDrawings;
    private System.Windows.Forms.SplitContainer splitHoriz;
    private System.Windows.Forms.SplitContainer splitVert;

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateConnectionDlg));
        this.btnCancel = new PnPThemeButton();
        this.btnOk = new PnPThemeButton();
        this.imageList1 = new System.Windows.Forms.ImageList(this.components);
        this.btnHelp = new PnPThemeButton();
        this.label1 = new System.Windows.Forms.Label();
        this.treePrjDwg = new System.Windows.Forms.TreeView();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.cbShowAllDrawings = new System.Windows.Forms.CheckBox();
        this.previewPanel = new System.Windows.Forms.Panel();
        this.m_OPCPreviewLabel = new System.Windows.Forms.Label();
        this.OPCListPanel = new System.Windows.Forms.Panel();
        this.dwgPreviewLabel = new System.Windows.Forms.Label();
        this.OPCDataGridView = new System.Windows.Forms.DataGridView();
        this.groupBoxPreview = new System.Windows.Forms.GroupBox();
        this.label2 = new System.Windows.Forms.Label();
        this.splitHoriz = new System.Windows.Forms.SplitContainer();
        this.splitVert = new System.Windows.Forms.SplitContainer();
        this.groupBox1.SuspendLayout();
        this.previewPanel.SuspendLayout();
        this.OPCListPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.OPCDataGridView)).BeginInit();
        this.groupBoxPreview.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitHoriz)).BeginInit();
        this.splitHoriz.Panel1.SuspendLayout();
        this.splitHoriz.Panel2.SuspendLayout();
        this.splitHoriz.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitVert)).BeginInit();
        this.splitVert.SuspendLayout();
        this.SuspendLayout();
        // 
        // btnCancel
        // 
        resources.ApplyResources(this.btnCancel, "btnCancel");
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Text = Resources.IDS_BTNCANCEL;
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // btnOk
        // 
        resources.ApplyResources(this.btnOk, "btnOk");
        this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.btnOk.Name = "btnOk";
        this.btnOk.Text = Resources.IDS_BTNOK;
        this.btnOk.UseVisualStyleBackColor = true;
        this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
        // 
        // btnHelp
        // 
        resources.ApplyResources(this.btnHelp, "btnHelp");
        this.btnHelp.Name = "btnHelp";
        this.btnHelp.Text = Resources.IDS_BTNHELP;
        this.btnHelp.UseVisualStyleBackColor = true;
        this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // treePrjDwg
        // 
        resources.ApplyResources(this.treePrjDwg, "treePrjDwg");
        this.treePrjDwg.HideSelection = false;
        this.treePrjDwg.Name = "treePrjDwg";
        this.treePrjDwg.ShowNodeToolTips = true;
        this.treePrjDwg.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnAfterSelect);
        // 
        // groupBox1
        // 
        resources.ApplyResources(this.groupBox1, "groupBox1");
        this.groupBox1.Controls.Add(this.cbShowAllDrawings);
        this.groupBox1.Controls.Add(this.treePrjDwg);
        this.groupBox1.Controls.Add(this.label1);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.TabStop = false;
        // 
        // cbShowAllDrawings
        // 
        resources.ApplyResources(this.cbShowAllDrawings, "cbShowAllDrawings");
        this.cbShowAllDrawings.Name = "cbShowAllDrawings";
        this.cbShowAllDrawings.UseVisualStyleBackColor = true;
        this.cbShowAllDrawings.CheckedChanged += new System.EventHandler(this.cbShowAllDrawings_CheckedChanged);
        // 
        // previewPanel
        // 
        resources.ApplyResources(this.previewPanel, "previewPanel");
        this.previewPanel.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
        this.previewPanel.Controls.Add(this.m_OPCPreviewLabel);
        this.previewPanel.Name = "previewPanel";
        // 
        // m_OPCPreviewLabel
        // 
        resources.ApplyResources(this.m_OPCPreviewLabel, "m_OPCPreviewLabel");
        this.m_OPCPreviewLabel.ForeColor = System.Drawing.SystemColors.Control;
        this.m_OPCPreviewLabel.Name = "m_OPCPreviewLabel";
        // 
        // OPCListPanel
        // 
        resources.ApplyResources(this.OPCListPanel, "OPCListPanel");
        this.OPCListPanel.BackColor = System.Drawing.SystemColors.Control;
        this.OPCListPanel.Controls.Add(this.dwgPreviewLabel);
        this.OPCListPanel.Name = "OPCListPanel";
        // 
        // dwgPreviewLabel
        // 
        resources.ApplyResources(this.dwgPreviewLabel, "dwgPreviewLabel");
        this.dwgPreviewLabel.Name = "dwgPreviewLabel";
        // 
        // OPCDataGridView
        // 
        this.OPCDataGridView.AllowUserToAddRows = false;
        this.OPCDataGridView.AllowUserToDeleteRows = false;
        resources.ApplyResources(this.OPCDataGridView, "OPCDataGridView");
        this.OPCDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
        this.OPCDataGridView.BackgroundColor = System.Drawing.SystemColors.InactiveBorder;
        this.OPCDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
        this.OPCDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.OPCDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
        this.OPCDataGridView.MultiSelect = false;
        this.OPCDataGridView.Name = "OPCDataGridView";
        this.OPCDataGridView.RowHeadersVisible = false;
        this.OPCDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        this.OPCDataGridView.SelectionChanged += new System.EventHandler(this.OPCDataGridView_SelectionChanged);
        // 
        // groupBoxPreview
        // 
        resources.ApplyResources(this.groupBoxPreview, "groupBoxPreview");
        this.groupBoxPreview.Controls.Add(this.label2);
        this.groupBoxPreview.Controls.Add(this.previewPanel);
        this.groupBoxPreview.Controls.Add(this.OPCListPanel);
        this.groupBoxPreview.Controls.Add(this.OPCDataGridView);
        this.groupBoxPreview.Name = "groupBoxPreview";
        this.groupBoxPreview.TabStop = false;
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // splitHoriz
        // 
        resources.ApplyResources(this.splitHoriz, "splitHoriz");
        this.splitHoriz.Name = "splitHoriz";
        // 
        // splitHoriz.Panel1
        // 
        this.splitHoriz.Panel1.Controls.Add(this.splitVert);
        // 
        // splitHoriz.Panel2
        // 
        this.splitHoriz.Panel2.Controls.Add(this.btnOk);
        this.splitHoriz.Panel2.Controls.Add(this.btnHelp);
        this.splitHoriz.Panel2.Controls.Add(this.btnCancel);
        // 
        // splitVert
        // 
        resources.ApplyResources(this.splitVert, "splitVert");
        this.splitVert.Name = "splitVert";
        // 
        // CreateConnectionDlg
        // 
        resources.ApplyResources(this, "$this");
        this.AcceptButton = this.btnOk;
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.Controls.Add(this.groupBoxPreview);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.splitHoriz);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.KeyPreview = true;
        this.Name = "CreateConnectionDlg";
        this.ShowInTaskbar = false;
        this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CreateConnectionDlg_FormClosed);
        this.Load += new System.EventHandler(this.CreateConnectionDlg_Load);
        this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CreateConnectionDlg_KeyDown);
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        this.previewPanel.ResumeLayout(false);
        this.OPCListPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.OPCDataGridView)).EndInit();
        this.groupBoxPreview.ResumeLayout(false);
        this.groupBoxPreview.PerformLayout();
        this.splitHoriz.Panel1.ResumeLayout(false);
        this.splitHoriz.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitHoriz)).EndInit();
        this.splitHoriz.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitVert)).EndInit();
        this.splitVert.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
