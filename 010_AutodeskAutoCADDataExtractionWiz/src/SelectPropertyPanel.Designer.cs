namespace Autodesk.AutoCAD.DataExtractionWizard
{
	partial class SelectPropertyPanel
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPropertyPanel));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.propertyGroupBox = new System.Windows.Forms.GroupBox();
			this.dataGridView = new Autodesk.AutoCAD.Windows.AutomationDataGridView();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.checkAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.uncheckAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.invertSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editDisplayNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.categoryListBox = new System.Windows.Forms.CheckedListBox();
			this.categoryContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.categoryCheckAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.categoryUncheckAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.invertSelectionToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.label3 = new System.Windows.Forms.Label();
			this.propertyGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.contextMenuStrip.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.categoryContextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// propertyGroupBox
			// 
			resources.ApplyResources(this.propertyGroupBox, "propertyGroupBox");
			this.propertyGroupBox.Controls.Add(this.dataGridView);
			this.propertyGroupBox.Name = "propertyGroupBox";
			this.propertyGroupBox.TabStop = false;
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.StandardTab = true;
			this.dataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDown);
			this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
			this.dataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellClick);
			this.dataGridView.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellContentDoubleClick);
			this.dataGridView.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseUp);
			this.dataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView_CellValidating);
			this.dataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing);
			this.dataGridView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyUp);
			this.dataGridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGridView_MouseUp);
			this.dataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellContentClick);
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.checkAllToolStripMenuItem,
            this.uncheckAllToolStripMenuItem,
            this.toolStripSeparator1,
            this.invertSelectionToolStripMenuItem,
            this.editDisplayNameToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip";
			resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
			this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
			// 
			// checkAllToolStripMenuItem
			// 
			this.checkAllToolStripMenuItem.Name = "checkAllToolStripMenuItem";
			resources.ApplyResources(this.checkAllToolStripMenuItem, "checkAllToolStripMenuItem");
			this.checkAllToolStripMenuItem.Click += new System.EventHandler(this.checkAllToolStripMenuItem_Click);
			// 
			// uncheckAllToolStripMenuItem
			// 
			this.uncheckAllToolStripMenuItem.Name = "uncheckAllToolStripMenuItem";
			resources.ApplyResources(this.uncheckAllToolStripMenuItem, "uncheckAllToolStripMenuItem");
			this.uncheckAllToolStripMenuItem.Click += new System.EventHandler(this.unCheckAllToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// invertSelectionToolStripMenuItem
			// 
			this.invertSelectionToolStripMenuItem.Name = "invertSelectionToolStripMenuItem";
			resources.ApplyResources(this.invertSelectionToolStripMenuItem, "invertSelectionToolStripMenuItem");
			this.invertSelectionToolStripMenuItem.Click += new System.EventHandler(this.invertSelectionToolStripMenuItem_Click);
			// 
			// editDisplayNameToolStripMenuItem
			// 
			this.editDisplayNameToolStripMenuItem.Name = "editDisplayNameToolStripMenuItem";
			resources.ApplyResources(this.editDisplayNameToolStripMenuItem, "editDisplayNameToolStripMenuItem");
			this.editDisplayNameToolStripMenuItem.Click += new System.EventHandler(this.displayToolStripMenuItem_Click);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.categoryListBox);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// categoryListBox
			// 
			resources.ApplyResources(this.categoryListBox, "categoryListBox");
			this.categoryListBox.CheckOnClick = true;
			this.categoryListBox.ContextMenuStrip = this.categoryContextMenu;
			this.categoryListBox.FormattingEnabled = true;
			this.categoryListBox.Name = "categoryListBox";
			this.categoryListBox.Sorted = true;
			this.categoryListBox.ThreeDCheckBoxes = true;
			this.categoryListBox.Enter += new System.EventHandler(this.categoryListBox_Enter);
			this.categoryListBox.SelectedIndexChanged += new System.EventHandler(this.categoryListBox_SelectedIndexChanged);
			this.categoryListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.categoryListBox_MouseMove);
			this.categoryListBox.Click += new System.EventHandler(this.categoryListBox_Click);
			// 
			// categoryContextMenu
			// 
			this.categoryContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.categoryCheckAllMenuItem,
            this.categoryUncheckAllMenuItem,
            this.toolStripSeparator2,
            this.invertSelectionToolStripMenuItem1});
			this.categoryContextMenu.Name = "categoryContextMenu";
			resources.ApplyResources(this.categoryContextMenu, "categoryContextMenu");
			// 
			// categoryCheckAllMenuItem
			// 
			this.categoryCheckAllMenuItem.Name = "categoryCheckAllMenuItem";
			resources.ApplyResources(this.categoryCheckAllMenuItem, "categoryCheckAllMenuItem");
			this.categoryCheckAllMenuItem.Click += new System.EventHandler(this.categoryCheckAllMenuItem_Click);
			// 
			// categoryUncheckAllMenuItem
			// 
			this.categoryUncheckAllMenuItem.Name = "categoryUncheckAllMenuItem";
			resources.ApplyResources(this.categoryUncheckAllMenuItem, "categoryUncheckAllMenuItem");
			this.categoryUncheckAllMenuItem.Click += new System.EventHandler(this.categoryUncheckAllMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// invertSelectionToolStripMenuItem1
			// 
			this.invertSelectionToolStripMenuItem1.Name = "invertSelectionToolStripMenuItem1";
			resources.ApplyResources(this.invertSelectionToolStripMenuItem1, "invertSelectionToolStripMenuItem1");
			this.invertSelectionToolStripMenuItem1.Click += new System.EventHandler(this.invertSelectionToolStripMenuItem1_Click);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// SelectPropertyPanel
			// 
			this.Controls.Add(this.label3);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.propertyGroupBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "SelectPropertyPanel";
			resources.ApplyResources(this, "$this");
			this.EnableDefaultAutoScale(System.Windows.Forms.AutoScaleMode.Dpi);
			this.propertyGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.contextMenuStrip.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.categoryContextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox propertyGroupBox;
		private Autodesk.AutoCAD.Windows.AutomationDataGridView dataGridView;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem checkAllToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem uncheckAllToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editDisplayNameToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckedListBox categoryListBox;
		private System.Windows.Forms.ContextMenuStrip categoryContextMenu;
		private System.Windows.Forms.ToolStripMenuItem categoryCheckAllMenuItem;
		private System.Windows.Forms.ToolStripMenuItem categoryUncheckAllMenuItem;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ToolStripMenuItem invertSelectionToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem invertSelectionToolStripMenuItem1;
	}
}
