namespace Autodesk.ProcessPower.DataGrid
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.ComponentModel;
	using System.Resources;
	using Autodesk.AutoCAD.EditorInput;
	using Autodesk.AutoCAD.DatabaseServices;
	using Autodesk.AutoCAD.Geometry;
	using Autodesk.AutoCAD.ApplicationServices;
	using Autodesk.AutoCAD.Runtime;
	using Autodesk.AutoCAD.Windows;

	using Autodesk.ProcessPower.PnPCommonDbxMgd;
	using Autodesk.ProcessPower.PnPCommonMgd;
	using Autodesk.ProcessPower.PnPCommonUIMgd;
	using Autodesk.ProcessPower.PnPCommonAutoCAD;
	using Autodesk.ProcessPower.PnPHelpHookup;
	using Autodesk.ProcessPower.PnPDataLinks;
	using Autodesk.ProcessPower.PnPDataObjects;
	using Autodesk.ProcessPower.PnPProjectManager;
	using Autodesk.ProcessPower.PnPProjectManagerMgd;
	using Autodesk.ProcessPower.HiPPI;
	using Autodesk.ProcessPower.Forms;
	using Autodesk.ProcessPower.DataObjects;
	using Autodesk.ProcessPower.Runtime;
	using Autodesk.ProcessPower.Licensing;
	using Autodesk.ProcessPower.Components;
	using Autodesk.ProcessPower.PnPPaths;
	using Autodesk.ProcessPower.PnPProjectDataAPI;
	using Autodesk.ProcessPower.PnPProjectManager.Events;
	using Autodesk.ProcessPower.PnPXmlDataObjects;
	using Autodesk.ProcessPower.PnPCommonUIMgdCs;
	using Autodesk.Windows;


	public partial class PnPDataGridViewControl : UserControl
	{
		private static Bitmap sm_acqBitmap = HiPPiUtils.GetBitmap("RCDATA_ICO_ACQUIRINGMODE_16");
		private static Bitmap sm_locBitmap = HiPPiUtils.GetBitmap("RCDATA_ICO_LOCALMODE_16");
		public static int STATEBUTTONWIDTH = 20;
		public static int STATEBUTTONHEIGHT = 20;
		private static bool s_CellDoubleClick = false;

		void onPrepareSortColumn (object sender, PnPPrepareSortColumnEventArgs args) {
			if ( args.SortColumn.Name != PNPCOLNAME_SIZE )
				return ;
			if ( args.SortColumn.ColumnType != typeof ( string ) )
				return ;

			args.SortCompareOverride = columnCompareNumeric;
			args.Handled = true ;
		}

		static int columnCompareNumeric(object left, object right, PnPColumn column) {
			double leftValue, rightValue ;
			if ( Autodesk.ProcessPower.Common.NumberExtractor.GetDoubleValue (out leftValue, left as string) && Autodesk.ProcessPower.Common.NumberExtractor.GetDoubleValue (out rightValue, right as string)) {
				return leftValue.CompareTo (rightValue);
			}
			return column.Compare (left, right);
		}

		private class WindowHook : System.Windows.Forms.NativeWindow
		{
			public WindowHook()
			{
			}

			~WindowHook()
			{
				this.ReleaseHandle();
			}

			protected override void WndProc(ref System.Windows.Forms.Message m)
			{
				if (m.Msg == 0x7101)
				{
					m.Result = new IntPtr(-1);
				}
				else
				    base.WndProc(ref m);
			}
		}

		public delegate void DelegateInvoker();

		public void UpdateCurrentTheme() {
			Autodesk.Windows.Palettes.PaletteTheme palTheme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
			this.BackColor = PnPCommonUtilClass.FromMediaColor (palTheme.PaletteTabBackgroundColor);
			this.ForeColor = PnPCommonUtilClass.FromMediaColor (palTheme.PaletteTextActiveColor );
			m_pnIDDataGridView.RowHeadersDefaultCellStyle.BackColor = this.BackColor;
			m_pnIDDataGridView.RowHeadersDefaultCellStyle.ForeColor = this.ForeColor;
			m_pnIDDataGridView.ColumnHeadersDefaultCellStyle.BackColor = PnPCommonUtilClass.FromMediaColor(palTheme.PaletteColumnHeaderBackgroundColor);
			m_pnIDDataGridView.ColumnHeadersDefaultCellStyle.ForeColor = this.ForeColor;
			m_pnIDDataGridView.BackgroundColor = this.BackColor;
			m_pnIDDataGridView.ForeColor = this.ForeColor;
			m_pnIDDataGridView.DefaultCellStyle.BackColor = this.BackColor;
			m_pnIDDataGridView.DefaultCellStyle.ForeColor = this.ForeColor;
			m_pnIDDataGridView.GridColor = PnPCommonUtilClass.FromMediaColor (palTheme.PaletteTabBorderColor);

			m_dataGridPanel.BackColor = this.BackColor;
			m_dataGridPanel.ForeColor = this.ForeColor;

			// Update the row spinner with the new theme
			m_datagridRowSpinner.UpdateCurrentTheme();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PnPDataGridViewControl));
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			m_pnIDDataGridView = new DataGridView();
			m_hScrollPanel = new Panel();
			m_dataGridViewHScroll = new HScrollBar();
			m_datagridRowSpinner = new DataGridViewRowSpinner();
			m_printDocument = new PrintDocument();
			m_pnpDataGridContextMenuStrip = new ContextMenuStrip(this.components);
			cutToolStripMenuItem = new ToolStripMenuItem();
			copyToolStripMenuItem = new ToolStripMenuItem();
			pasteToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator2 = new ToolStripSeparator();
			acceptToolStripMenuItem = new ToolStripMenuItem();
			rejectToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator4 = new ToolStripSeparator();
			zoomToToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator3 = new ToolStripSeparator();
			freezeToolStripMenuItem = new ToolStripMenuItem();
			unFreezeToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator5 = new ToolStripSeparator();
			hideToolStripMenuItem = new ToolStripMenuItem();
			unhideToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator1 = new ToolStripSeparator();
			filterBySelectionToolStripMenuItem = new ToolStripMenuItem();
			filterExcludingSelectionToolStripMenuItem = new ToolStripMenuItem();
			filterForToolStripMenuItem = new PnPEditableToolStrip();
			removeFilterToolStripMenuItem = new ToolStripMenuItem();
			m_dataGridPanel = new Panel();
			m_acContextMenuStrip = new ContextMenuStrip(this.components);
			acquireToolStripMenuItem = new ToolStripMenuItem();
			localToolStripMenuItem = new ToolStripMenuItem();
			timerPrint = new System.Windows.Forms.Timer(this.components);
			m_labelSearchProgress = new Label();
			((System.ComponentModel.ISupportInitialize)(m_pnIDDataGridView)).BeginInit();
			m_hScrollPanel.SuspendLayout();
			m_pnpDataGridContextMenuStrip.SuspendLayout();
			m_dataGridPanel.SuspendLayout();
			m_acContextMenuStrip.SuspendLayout();
			this.SuspendLayout();

			// 
			// m_pnIDDataGridView
			// 
			m_pnIDDataGridView.AllowUserToAddRows = false;
			m_pnIDDataGridView.AllowUserToDeleteRows = false;
			m_pnIDDataGridView.AllowUserToOrderColumns = true;
			m_pnIDDataGridView.BackgroundColor = SystemColors.Window;
			m_pnIDDataGridView.BorderStyle = BorderStyle.None;
			m_pnIDDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithAutoHeaderText;
			m_pnIDDataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
			dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = SystemColors.ControlDark;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Arial", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle1.ForeColor = Color.White;
			dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
			m_pnIDDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			m_pnIDDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle2.ForeColor = Color.Black;
			dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
			m_pnIDDataGridView.DefaultCellStyle = dataGridViewCellStyle2;
			resources.ApplyResources(m_pnIDDataGridView, "m_pnIDDataGridView");
			m_pnIDDataGridView.EditMode = DataGridViewEditMode.EditOnEnter;
			m_pnIDDataGridView.EnableHeadersVisualStyles = false;
			m_pnIDDataGridView.Name = "m_pnIDDataGridView";
			m_pnIDDataGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
			dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = SystemColors.Window;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle3.ForeColor = SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
			m_pnIDDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			m_pnIDDataGridView.RowTemplate.Height = 24;
			m_pnIDDataGridView.CellValueChanged += new DataGridViewCellEventHandler(this.m_pnIDDataGridView_CellValueChanged);
			m_pnIDDataGridView.CellMouseUp += new DataGridViewCellMouseEventHandler(this.m_pnIDDataGridView_CellMouseUp);
			m_pnIDDataGridView.Scroll += new ScrollEventHandler(this.m_pnIDDataGridView_Scroll);
			m_pnIDDataGridView.MouseDown += new MouseEventHandler(this.m_pnIDDataGridView_MouseDown);
			m_pnIDDataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.m_pnIDDataGridView_CellBeginEdit);
			m_pnIDDataGridView.Sorted += new EventHandler(this.m_pnIDDataGridView_Sorted);
			m_pnIDDataGridView.ClientSizeChanged += new EventHandler(this.m_pnIDDataGridView_ClientSizeChanged);
			m_pnIDDataGridView.MouseMove += new MouseEventHandler(this.m_pnIDDataGridView_MouseMove);
			m_pnIDDataGridView.RowValidating += new DataGridViewCellCancelEventHandler(this.m_pnIDDataGridView_RowValidating);
			m_pnIDDataGridView.MouseClick += new MouseEventHandler(this.m_pnIDDataGridView_MouseClick);
			m_pnIDDataGridView.CellValidated += new DataGridViewCellEventHandler(this.m_pnIDDataGridView_CellValidated);
			m_pnIDDataGridView.RowPrePaint += new DataGridViewRowPrePaintEventHandler(this.m_pnIDDataGridView_RowPrePaint);
			m_pnIDDataGridView.CellMouseDown += new DataGridViewCellMouseEventHandler(this.m_pnIDDataGridView_CellMouseDown);
			m_pnIDDataGridView.CellMouseMove += new DataGridViewCellMouseEventHandler(this.m_pnIDDataGridView_CellMouseMove);
			m_pnIDDataGridView.RowPostPaint += new DataGridViewRowPostPaintEventHandler(this.m_pnIDDataGridView_RowPostPaint);
			m_pnIDDataGridView.ColumnDisplayIndexChanged += new DataGridViewColumnEventHandler(this.m_pnIDDataGridView_ColumnDisplayIndexChanged);
			m_pnIDDataGridView.ColumnStateChanged += new DataGridViewColumnStateChangedEventHandler(this.m_pnIDDataGridView_ColumnStateChanged);
			m_pnIDDataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(this.m_pnIDDataGridView_CellFormatting);
			m_pnIDDataGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.m_pnIDDataGridView_CellValidating);
			m_pnIDDataGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(this.m_pnIDDataGridView_RowsAdded);
			m_pnIDDataGridView.MouseUp += new MouseEventHandler(this.m_pnIDDataGridView_MouseUp);
			m_pnIDDataGridView.CellEndEdit += new DataGridViewCellEventHandler(this.m_pnIDDataGridView_CellEndEdit);
			m_pnIDDataGridView.RowValidated += new DataGridViewCellEventHandler(this.m_pnIDDataGridView_RowValidated);
			m_pnIDDataGridView.CellPainting += new DataGridViewCellPaintingEventHandler(this.m_pnIDDataGridView_CellPainting);
			m_pnIDDataGridView.ColumnSortModeChanged += new DataGridViewColumnEventHandler(this.m_pnIDDataGridView_ColumnSortModeChanged);
			m_pnIDDataGridView.CellMouseDoubleClick += new DataGridViewCellMouseEventHandler(this.m_pnIDDataGridView_CellMouseDoubleClick);
			m_pnIDDataGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.m_pnIDDataGridView_EditingControlShowing);
			m_pnIDDataGridView.DataError += new DataGridViewDataErrorEventHandler(this.m_pnIDDataGridView_DataError);
			m_pnIDDataGridView.Paint += new PaintEventHandler(this.m_pnIDDataGridView_Paint);
			m_pnIDDataGridView.KeyDown += new KeyEventHandler(this.m_pnIDDataGridView_KeyDown);
			m_pnIDDataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.m_pnIDDataGridView_DataBindingComplete);
			m_pnIDDataGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.m_pnIDDataGridView_RowsRemoved);
			m_pnIDDataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(this.m_pnIDDataGridView_ColumnWidthChanged);
			m_pnIDDataGridView.SelectionChanged += new EventHandler(this.m_pnIDDataGridView_SelectionChanged);
			m_pnIDDataGridView.KeyUp += new KeyEventHandler(this.m_pnIDDataGridView_KeyUp);
			m_pnIDDataGridView.ColumnAdded += new DataGridViewColumnEventHandler(this.m_pnIDDataGridView_ColumnAdded);
			m_pnIDDataGridView.ColumnRemoved += new DataGridViewColumnEventHandler(this.m_pnIDDataGridView_ColumnRemoved);
			// 
			// m_hScrollPanel
			// 
			m_hScrollPanel.Controls.Add(m_dataGridViewHScroll);
			m_hScrollPanel.Controls.Add(m_datagridRowSpinner);
			resources.ApplyResources(m_hScrollPanel, "m_hScrollPanel");
			m_hScrollPanel.Name = "m_hScrollPanel";
			// 
			// m_dataGridViewHScroll
			// 
			resources.ApplyResources(m_dataGridViewHScroll, "m_dataGridViewHScroll");
			m_dataGridViewHScroll.Name = "m_dataGridViewHScroll";
			m_dataGridViewHScroll.Scroll += new ScrollEventHandler(this.m_dataGridViewHScroll_Scroll);
			// 
			// m_datagridRowSpinner
			// 
			m_datagridRowSpinner.BackColor = SystemColors.Window;
			resources.ApplyResources(m_datagridRowSpinner, "m_datagridRowSpinner");
			m_datagridRowSpinner.Name = "m_datagridRowSpinner";
			m_datagridRowSpinner.RecordCount = 0;
			m_datagridRowSpinner.RecordIndex = 0;
			m_datagridRowSpinner.RecordIndexChangedEvent += new DataGridViewRowSpinner.RecordIndexChangedHandler(this.m_datagridRowSpinner_RecordIndexChangedEvent);
			// 
			// m_printDocument
			// 
			m_printDocument.PrintPage += new PrintPageEventHandler(this.m_printDocument_PrintPage);
			// 
			// m_pnpDataGridContextMenuStrip
			// 
			m_pnpDataGridContextMenuStrip.Items.AddRange(new ToolStripItem[] {
            cutToolStripMenuItem,
            copyToolStripMenuItem,
            pasteToolStripMenuItem,
            toolStripSeparator2,
            acceptToolStripMenuItem,
            rejectToolStripMenuItem,
            toolStripSeparator4,
            zoomToToolStripMenuItem,
            toolStripSeparator3,
            freezeToolStripMenuItem,
            unFreezeToolStripMenuItem,
            toolStripSeparator5,
            hideToolStripMenuItem,
            unhideToolStripMenuItem,
            toolStripSeparator1,
            filterBySelectionToolStripMenuItem,
            filterExcludingSelectionToolStripMenuItem,
            filterForToolStripMenuItem,
            removeFilterToolStripMenuItem});
			m_pnpDataGridContextMenuStrip.Name = "cellEditMenuStrip";
			resources.ApplyResources(m_pnpDataGridContextMenuStrip, "m_pnpDataGridContextMenuStrip");
			// 
			// cutToolStripMenuItem
			// 
			cutToolStripMenuItem.Name = "cutToolStripMenuItem";
			resources.ApplyResources(cutToolStripMenuItem, "cutToolStripMenuItem");
			cutToolStripMenuItem.Click += new EventHandler(this.cutToolStripMenuItem_Click);
			// 
			// copyToolStripMenuItem
			// 
			copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			resources.ApplyResources(copyToolStripMenuItem, "copyToolStripMenuItem");
			copyToolStripMenuItem.Click += new EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// pasteToolStripMenuItem
			// 
			pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			resources.ApplyResources(pasteToolStripMenuItem, "pasteToolStripMenuItem");
			pasteToolStripMenuItem.Click += new EventHandler(this.pasteToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
			// 
			// acceptToolStripMenuItem
			// 
			acceptToolStripMenuItem.Name = "acceptToolStripMenuItem";
			resources.ApplyResources(acceptToolStripMenuItem, "acceptToolStripMenuItem");
			acceptToolStripMenuItem.Click += new EventHandler(this.acceptToolStripMenuItem_Click);
			// 
			// rejectToolStripMenuItem
			// 
			rejectToolStripMenuItem.Name = "rejectToolStripMenuItem";
			resources.ApplyResources(rejectToolStripMenuItem, "rejectToolStripMenuItem");
			rejectToolStripMenuItem.Click += new EventHandler(this.rejectToolStripMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
			// 
			// zoomToToolStripMenuItem
			// 
			zoomToToolStripMenuItem.Name = "zoomToToolStripMenuItem";
			resources.ApplyResources(zoomToToolStripMenuItem, "zoomToToolStripMenuItem");
			zoomToToolStripMenuItem.Click += new EventHandler(this.zoomToToolStripMenuItem_Click);
			// 
			// toolStripSeparator3
			// 
			toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
			// 
			// freezeToolStripMenuItem
			// 
			freezeToolStripMenuItem.Name = "freezeToolStripMenuItem";
			resources.ApplyResources(freezeToolStripMenuItem, "freezeToolStripMenuItem");
			freezeToolStripMenuItem.Click += new EventHandler(this.freezeToolStripMenuItem_Click);
			// 
			// unFreezeToolStripMenuItem
			// 
			unFreezeToolStripMenuItem.Name = "unFreezeToolStripMenuItem";
			resources.ApplyResources(unFreezeToolStripMenuItem, "unFreezeToolStripMenuItem");
			unFreezeToolStripMenuItem.Click += new EventHandler(this.unFreezeToolStripMenuItem_Click);
			// 
			// toolStripSeparator5
			// 
			toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(toolStripSeparator5, "toolStripSeparator5");
			// 
			// hideToolStripMenuItem
			// 
			hideToolStripMenuItem.Name = "hideToolStripMenuItem";
			resources.ApplyResources(hideToolStripMenuItem, "hideToolStripMenuItem");
			hideToolStripMenuItem.Click += new EventHandler(this.hideToolStripMenuItem_Click);
			// 
			// unhideToolStripMenuItem
			// 
			unhideToolStripMenuItem.Name = "unhideToolStripMenuItem";
			resources.ApplyResources(unhideToolStripMenuItem, "unhideToolStripMenuItem");
			unhideToolStripMenuItem.Click += new EventHandler(this.unhideToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
			// 
			// filterBySelectionToolStripMenuItem
			// 
			filterBySelectionToolStripMenuItem.Name = "filterBySelectionToolStripMenuItem";
			resources.ApplyResources(filterBySelectionToolStripMenuItem, "filterBySelectionToolStripMenuItem");
			filterBySelectionToolStripMenuItem.Click += new EventHandler(this.filterBySelectionToolStripMenuItem_Click);
			// 
			// filterExcludingSelectionToolStripMenuItem
			// 
			filterExcludingSelectionToolStripMenuItem.Name = "filterExcludingSelectionToolStripMenuItem";
			resources.ApplyResources(filterExcludingSelectionToolStripMenuItem, "filterExcludingSelectionToolStripMenuItem");
			filterExcludingSelectionToolStripMenuItem.Click += new EventHandler(this.filterExcludingSelectionToolStripMenuItem_Click);
			// 
			// filterForToolStripMenuItem
			// 
			filterForToolStripMenuItem.BackColor = SystemColors.Window;
			filterForToolStripMenuItem.CommandText = "";
			filterForToolStripMenuItem.Name = "filterForToolStripMenuItem";
			resources.ApplyResources(filterForToolStripMenuItem, "filterForToolStripMenuItem");
			filterForToolStripMenuItem.MenuItemCommand += new PnPEditableToolStrip.MenuItemCommandHandler(this.filterForToolStripComboBox_MenuItemCommand);
			// 
			// removeFilterToolStripMenuItem
			// 
			removeFilterToolStripMenuItem.Name = "removeFilterToolStripMenuItem";
			resources.ApplyResources(removeFilterToolStripMenuItem, "removeFilterToolStripMenuItem");
			removeFilterToolStripMenuItem.Click += new EventHandler(this.removeFilterToolStripMenuItem_Click);
			// 
			// m_dataGridPanel
			// 
			m_dataGridPanel.BorderStyle = BorderStyle.Fixed3D;
			m_dataGridPanel.Controls.Add(m_labelSearchProgress);
			m_dataGridPanel.Controls.Add(m_pnIDDataGridView);
			resources.ApplyResources(m_dataGridPanel, "m_dataGridPanel");
			m_dataGridPanel.Name = "m_dataGridPanel";
			m_dataGridPanel.Paint += new PaintEventHandler(this.m_dataGridPanel_Paint);
			m_dataGridPanel.SizeChanged += new EventHandler(this.m_dataGridPanel_SizeChanged);
			// 
			// m_acContextMenuStrip
			// 
			this.m_acContextMenuStrip.Items.AddRange(new ToolStripItem[] {
            acquireToolStripMenuItem,
            localToolStripMenuItem});
			this.m_acContextMenuStrip.Name = "m_acContextMenuStrip";
            this.m_acContextMenuStrip.ShowCheckMargin = true;
			resources.ApplyResources(this.m_acContextMenuStrip, "m_acContextMenuStrip");
            this.m_acContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.m_acContextMenuStrip_Opening);
			// 
			// acquireToolStripMenuItem
			// 
			acquireToolStripMenuItem.Name = "acquireToolStripMenuItem";
			resources.ApplyResources(acquireToolStripMenuItem, "acquireToolStripMenuItem");
			acquireToolStripMenuItem.Click += new EventHandler(this.acquireToolStripMenuItem_Click);
			// 
			// localToolStripMenuItem
			// 
			localToolStripMenuItem.Name = "localToolStripMenuItem";
			resources.ApplyResources(localToolStripMenuItem, "localToolStripMenuItem");
			localToolStripMenuItem.Click += new EventHandler(this.localToolStripMenuItem_Click);
			// 
			// timerPrint
			// 
			timerPrint.Enabled = false;
			timerPrint.Tick += new EventHandler(this.timerPrint_Tick);

			// 
			// m_labelSearchProgress
			// 
			resources.ApplyResources(m_labelSearchProgress, "m_labelSearchProgress");
			m_labelSearchProgress.BackColor = SystemColors.ControlDark;
			m_labelSearchProgress.ForeColor = SystemColors.Control;
			m_labelSearchProgress.Name = "m_labelSearchProgress";
			// 
			// PnPDataGridViewControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Window;
			this.Controls.Add(m_dataGridPanel);
			this.Controls.Add(m_hScrollPanel);
			this.Name = "PnPDataGridViewControl";
			((System.ComponentModel.ISupportInitialize)(m_pnIDDataGridView)).EndInit();
			m_hScrollPanel.ResumeLayout(false);
			m_pnpDataGridContextMenuStrip.ResumeLayout(false);
			m_dataGridPanel.ResumeLayout(false);
			m_acContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
