/*
 * Shows the loaded project parts as a checkable tree so the user can tick drawings to reference
 * from a host drawing; the caller reads the ticked set and the attach or overlay choice after the
 * dialog closes with OK. The constructor runs in a fixed order: controls, preview, members, option
 * group, tree images, tree, then the search helper bound to the same tree and list box. A tick
 * flows through AfterCheck, which rejects unavailable nodes, pushes the state down to expanded
 * children and up to parents, then refreshes the count and size label. m_bAfterCheckEnabled stops
 * the handler from re-entering while code sets Checked itself, and every search callback is
 * forwarded to viewHelper.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Windows.Forms;
  using System.Drawing;
  using System.Text.RegularExpressions;
  using Autodesk.ProcessPower.PnPProject;
  using Autodesk.ProcessPower.ProjectManager;
  using Autodesk.ProcessPower.Data;
  using Autodesk.ProcessPower.ModelObjects;
  using Autodesk.ProcessPower.P3dProjectParts;
  using Autodesk.ProcessPower.ProcessPowerProject;
  using Autodesk.ProcessPower.PnPCommonUIMgdCs;
  using Autodesk.ProcessPower.P3dPlantContentUpgrade;
  using Autodesk.ProcessPower.ProjectManagerUI.Search;
  using Autodesk.ProcessPower.DataLinks;
  using Autodesk.ProcessPower.HiPPI;
  /// <summary>
  /// This form allows the user to select files from the Vault home project to attach to the current P&amp;P drawing
  /// </summary>
  public class frmVaultAttachReferences : System.Windows.Forms.Form, ISearchResultPresenter
  {
    private PnPProjectFile m_pitem;
    /// <summary>
    /// Guids that XRefUIUtils.AvailableForAttach checks each tree node against; InitializeMembers
    /// always adds the host drawing's guid.
    /// </summary>
    private StringCollection m_currentXrefGuids;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Button m_btnAttach;
    private System.Windows.Forms.Button m_btnCancel;
    private System.Windows.Forms.Button m_btnHelp;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.CheckBox m_cbCLIPrompt;
    private System.Windows.Forms.RadioButton m_radioOverlay;
    private System.Windows.Forms.RadioButton m_radioAttach;
    private System.Windows.Forms.TreeView m_treeView;
    private System.Windows.Forms.GroupBox groupBox4;
    private Label m_labelSelectDrawings;
    private Label m_labelCheckFilesInfo;
    private Label m_labelFileDetailInfo1;
    private Label m_labelFileDetailInfo3;
    private Label m_labelFileDetailInfo2;
    private PlantProject m_plantprj;
    private string m_projectPart;
    private bool m_bP360Proj;
    /// <summary>
    /// Filled only through XRefUIUtils.UpdateCheckedFiles and handed out by ToAttachFiles.
    /// </summary>
    private StringCollection m_checkedFiles = new StringCollection();
    /// <summary>
    /// Re-entrancy flag: while false, AfterCheck ignores the Checked changes that this class makes
    /// itself.
    /// </summary>
    private bool m_bAfterCheckEnabled = true;
    /// <summary>
    /// Both dictionaries are passed by reference to XRefUIUtils.UpdateCheckedFiles, and
    /// GetCheckedFileSize reads them for the size label.
    /// </summary>
    private Dictionary<string, TreeNode> m_dicExpand = new Dictionary<string, TreeNode>();
    private Dictionary<string, PnPProjectFile> m_dicCollapse = new Dictionary<string, PnPProjectFile>();
    private PreviewImageCtrl m_previewImgCtrl;
    private GroupBox m_groupBoxPreview;
    /// <summary>
    /// Static, so it is shared by every instance of the dialog; it is written each time
    /// IsXrefOverlay is read.
    /// </summary>
    private static bool s_overlayState = false;
    private SearchBoxControl searchBoxControl1;
    private ListBox listBox1;
    private SearchResultTreeViewHelper viewHelper;

    /// <summary>
    /// Returns the live collection, so the caller sees later tick changes and can change the
    /// dialog's list.
    /// </summary>
    public StringCollection ToAttachFiles { get => m_checkedFiles; }

    public bool IsXrefOverlay
    {
      get
      {
        // Reading the property has a side effect: it records the current overlay choice in the
        // static field.
        s_overlayState = m_radioOverlay.Checked;
        return m_radioOverlay.Checked;
      }
    }

    public bool PromptForXrefOptions
    {
      get
      {
        // A disabled prompt box reports false even when it is ticked.
        if (!m_cbCLIPrompt.Enabled)
        {
          return false;
        }

        return m_cbCLIPrompt.Checked;
      }
    }
    /// <summary>
    /// Construct the form for the P&amp;P drawing selected in the Project Browser
    /// </summary>
    /// <param name="hostDwg">
    /// The project file that is selected in the Project Browser
    /// </param>
    public frmVaultAttachReferences(PlantProject plantprj, string part, PnPProjectFile hostDwg, StringCollection xrefGuids, bool bP360Proj = false)
    {
      //
      // Required for Windows Form Designer support
      //
      this.InitializeComponent();
      // The preview control must exist before HippiScaleControls moves and resizes it.
      this.InitializePreviewControl();
      this.InitializeMembers(plantprj, part, hostDwg, xrefGuids, bP360Proj);
      this.UpdateAttachOverlayGroup(bP360Proj);
      // Images load before the tree is built, and before HippiScaleControls rescales the image
      // lists.
      XRefUIUtils.LoadImages(m_treeView);
      this.InitializeTreeview();
      // Created after the tree is filled, because the helper works on the same TreeView and
      // ListBox.
      viewHelper = new SearchResultTreeViewHelper(m_treeView, listBox1, searchBoxControl1);
      searchBoxControl1.SearchResultPresenter = this;
      searchBoxControl1.SyncTheme(null);
      // Starts the summary label at zero files and a size of zero, before any tick.
      this.m_labelCheckFilesInfo.Text = string.Format(Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_CALGARY_XREF_FILES_INFO, 0, 0);
      HippiScaleControls();
    }

    public void HippiScaleControls()
    {
      // IntPtr.Zero is passed as the handle for both axes.
      double dpiScalingFactorWidth = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
      double dpiScalingFactorHeight = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);

      // Convert.ToInt32 rounds halves to even: an indent of 19 at factor 1.5 gives 28.5, which
      // becomes 28.
      m_treeView.Indent = Convert.ToInt32(m_treeView.Indent * dpiScalingFactorHeight);

      if (m_treeView.ImageList != null)
      {
        m_treeView.ImageList.ImageSize = new Size(Convert.ToInt32(m_treeView.ImageList.ImageSize.Width * dpiScalingFactorWidth),
                                                  Convert.ToInt32(m_treeView.ImageList.ImageSize.Height * dpiScalingFactorHeight));
      }

      if (m_treeView.StateImageList != null)
      {
        m_treeView.StateImageList.ImageSize = new Size(Convert.ToInt32(m_treeView.StateImageList.ImageSize.Width * dpiScalingFactorWidth),
                                                       Convert.ToInt32(m_treeView.StateImageList.ImageSize.Height * dpiScalingFactorHeight));
      }

      // Scales the fixed design layout: at factor 1.25 the size 302x202 becomes 377.5x252.5, which
      // rounds to 378x252.
      m_previewImgCtrl.Location = new Point(Convert.ToInt32(2 * dpiScalingFactorWidth), Convert.ToInt32(13 * dpiScalingFactorHeight));
      m_previewImgCtrl.Size = new Size(Convert.ToInt32(302 * dpiScalingFactorWidth), Convert.ToInt32(202 * dpiScalingFactorHeight));
      searchBoxControl1.HippiScaleControls();
    }

    /// <summary>
    /// This member and the presenter members below forward to viewHelper, the object that owns the
    /// search result view and the history list.
    /// </summary>
    public void ClearSearchHistory()
    {
      viewHelper.ClearSearchHistory();
    }

    public void MakeResultViewInvisble()
    {
      viewHelper.MakeResultViewInvisble();
    }
    public void MakeHistoryListVisble()
    {
      viewHelper.MakeHistoryListVisble();
    }
    public void MakeHistoryListInvisble()
    {
      viewHelper.MakeHistoryListInvisble();
    }

    public void SaveResultView()
    {
      viewHelper.SaveResultView();
    }
    public void LoadResultView()
    {
      viewHelper.LoadResultView();
    }

    public void FocusOnResultView()
    {
      viewHelper.FocusOnResultView();
    }

    public void AddSearchHistory(IEnumerable<string> history, string searchText)
    {
      viewHelper.AddSearchHistory(history, searchText);
    }

    public void SyncHistoryListTheme(Color backColor, Color foreColor)
    {
      viewHelper.SyncHistoryListTheme(backColor, foreColor);
    }

    /// <summary>
    /// The search box calls this with its pattern; the helper searches the drawings and shows the
    /// matches.
    /// </summary>
    public void ShowResult(Regex searchPattern)
    {
      viewHelper.SearchAndShowDrawings(searchPattern);
    }

    private void InitializePreviewControl()
    {
      // Built in code rather than in the designer, and placed inside the preview group box.
      m_previewImgCtrl = new PreviewImageCtrl();
      m_groupBoxPreview.Controls.Add(m_previewImgCtrl);
    }
    private void InitializeMembers(PlantProject plantprj, string part, PnPProjectFile hostDwg, StringCollection xrefGuids, bool bP360Proj)
    {
      m_pitem = hostDwg;
      m_plantprj = plantprj;
      m_bP360Proj = bP360Proj;
      m_projectPart = part;

      // With null or empty input a new collection is used; otherwise the caller's collection is
      // kept as-is, and the host guid is added to that same object.
      m_currentXrefGuids = new StringCollection();
      if ((xrefGuids != null) && xrefGuids.Count > 0)
      {
        m_currentXrefGuids = xrefGuids;
      }
      m_currentXrefGuids.Add(hostDwg.Guid);
    }

    private void UpdateControlSizes()
    {
      if (m_bP360Proj)
      {
        // Gives the tree's group box the height freed by the hidden attach/overlay group.
        groupBox1.Height += groupBox2.Height;
      }
    }

    private void UpdateAttachOverlayGroup(bool bP360Proj)
    {
      if (bP360Proj)
      {
        groupBox2.Hide();
      }
      else
      {
        groupBox2.Show();
        groupBox2.Visible = true;
      }
      // Called after the show or hide, because it only enlarges the tree group when the group is
      // hidden.
      UpdateControlSizes();
    }

    private void InitializeTreeview()
    {
      m_labelFileDetailInfo1.Text = string.Empty;
      m_labelFileDetailInfo2.Text = string.Empty;
      m_labelFileDetailInfo3.Text = string.Empty;

      // Without a loaded PnId part the tree stays empty and only the detail labels are cleared.
      Project pnidProject = PlantInstance.PlantApplication.ProjectPart("PnId"); //$NON-NLS-1$
      if (pnidProject == null || !pnidProject.Isloaded())
      {
        return;
      }

      m_treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
      m_treeView.DrawNode += new DrawTreeNodeEventHandler(this.m_treeView_DrawNode);

      // The sorter works with the orderKey values "00" to "03" set below, which fix the category
      // order.
      m_treeView.TreeViewNodeSorter = new TreeViewSorter();

      TreeNode root = XRefUIUtils.CreateProjectRootNode(pnidProject);
      // The root gets no checkbox and no plus/minus; BeforeCollapse reads "PlusMinus" = "FALSE" to
      // block collapsing it.
      PrjMgrBaseUsrCtrl.SetTreeNodeExtendedProperty(root, "CheckBox", "FALSE"); //$NON-NLS-1$ //$NON-NLS-2$
      PrjMgrBaseUsrCtrl.SetTreeNodeExtendedProperty(root, "PlusMinus", "FALSE");//$NON-NLS-1$ //$NON-NLS-2$
      m_treeView.Nodes.Add(root);
      PrjMgrBaseUsrCtrl.UpdateProjectNodeIcon(m_treeView);
      if (PlantInstance.PlantApplication.CurrentProject == null)
      {
        return;
      }
      // Only loaded parts of the four handled types get a category node; any other part is
      // skipped.
      foreach (Project subPrj in PlantInstance.PlantApplication.CurrentProject.ProjectParts)
      {
        if (subPrj == null || !subPrj.Isloaded())
        {
          continue;
        }

        TreeNode rootNode = null;
        if (subPrj is PnIdProject)
        {
          rootNode = PrjMgrMainTab.MakePnIdRootNode();
          PrjMgrBaseUsrCtrl.SetTreeNodeExtendedProperty(rootNode, "orderKey", "00"); //$NON-NLS-1$ //$NON-NLS-2$
        }
        else if (subPrj is PipingProject)
        {
          rootNode = PrjMgrMainTab.MakePipingRootNode();
          PrjMgrBaseUsrCtrl.SetTreeNodeExtendedProperty(rootNode, "orderKey", "01"); //$NON-NLS-1$ //$NON-NLS-2$
        }
        else if (subPrj is OrthoProject)
        {
          rootNode = PrjMgrOrthoTab.MakeOrthoRootNode();
          PrjMgrBaseUsrCtrl.SetTreeNodeExtendedProperty(rootNode, "orderKey", "02"); //$NON-NLS-1$ //$NON-NLS-2$
        }
        else if (subPrj is MiscProject)
        {
          rootNode = PrjMgrMainTab.MakeRelatedRootNode();
          PrjMgrBaseUsrCtrl.SetTreeNodeExtendedProperty(rootNode, "orderKey", "03"); //$NON-NLS-1$ //$NON-NLS-2$
        }

        if (rootNode == null)
        {
          continue;
        }

        // An exception while adding is swallowed, and the loop goes on to the next part.
        try
        {
          root.Nodes.Add(rootNode);
          // Gives each category a child before its contents are loaded; expansion is handled by
          // XRefUIUtils.TreeViewBeforeExpand.
          PrjMgrBaseUsrCtrl.AddPlaceholderTreeNode(rootNode);
        }
        catch (Exception)
        {
        }
      }

      // Expanded so that the category nodes are visible when the dialog opens.
      root.Expand();
    }


    /// <summary>
    /// A null node or a node with no Tag is never available. A tagged node with no drawing guid is
    /// always available. A node with a guid is judged against m_currentXrefGuids.
    /// </summary>
    private bool AvailableForAttach(TreeNode node)
    {
      if (node == null)
      {
        return false;
      }
      if (node.Tag == null)
      {
        return false;
      }

      string fileGuid = PrjMgrBaseUsrCtrl.GetTreeNodeExtendedProperty(node, XRefUIUtils.DrawingGuid);
      if (string.IsNullOrEmpty(fileGuid))
      {
        return true;
      }

      return XRefUIUtils.AvailableForAttach(fileGuid, m_currentXrefGuids);
    }

    private void UpdateFileDetailInfo(TreeNode node)
    {
      XRefUIUtils.SetFileDetailInfo(node, m_labelFileDetailInfo1, m_labelFileDetailInfo2, m_labelFileDetailInfo3);
    }

    private void UpdateCheckedFileLabel()
    {
      string formatString = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_CALGARY_XREF_FILES_INFO;
      int count = m_checkedFiles.Count;
      // The size comes from the ticked names plus both node dictionaries, and is then formatted
      // for display.
      string fileSize = XRefUIUtils.FormatFileSize(XRefUIUtils.GetCheckedFileSize(m_checkedFiles, m_dicExpand, m_dicCollapse));
      this.m_labelCheckFilesInfo.Text = string.Format(formatString, count, fileSize);
    }

    private void UpdateCheckedFiles(TreeNode node)
    {
      XRefUIUtils.UpdateCheckedFiles(node, ref m_checkedFiles, ref m_dicExpand, ref m_dicCollapse, false, false, m_currentXrefGuids);
    }

    /// <summary>
    /// Records the node's own change, then recurses only into expanded children; the children of a
    /// collapsed node are not touched here.
    /// </summary>
    private void UpdateChildNodeCheckStatus(TreeNode node)
    {
      // update check list when node is checked
      this.UpdateCheckedFiles(node);

      // stop update if child nodes are not expanded or we have no child nodes
      if (!node.IsExpanded)
      {
        return;
      }
      TreeNodeCollection nodeChildren = node.Nodes;
      if (nodeChildren == null || nodeChildren.Count <= 0)
      {
        return;
      }

      // loop over children, and check or uncheck them accordingly with the parent check state
      bool nodeStatus = node.Checked;
      foreach (TreeNode childNode in nodeChildren)
      {
        // Ticking a parent skips children that are not available, which stay unticked; unticking a
        // parent unticks every expanded child.
        if (nodeStatus && !AvailableForAttach(childNode))
        {
          childNode.Checked = false;
        }
        else
        {
          childNode.Checked = nodeStatus;
        }
        UpdateChildNodeCheckStatus(childNode);
      }
    }

    /// <summary>
    /// Walks up the tree. At each level, if every child of the parent matches the original node's
    /// state, the parent is set to that state. The walk stops at the first level with mixed states.
    /// </summary>
    private void UpdateParentNodeCheckStatus(TreeNode node)
    {
      try
      {
        m_bAfterCheckEnabled = false;
        TreeNode parentNode = node.Parent;

        while (parentNode != null)
        {
          // node never changes in the loop, so each higher level is compared with the state of the
          // node first ticked.
          bool nodeStatus = node.Checked;
          // loop the siblings and its children to check the check state of the parent
          TreeNodeCollection siblings = XRefUIUtils.GetChildNodes(parentNode);

          foreach (TreeNode sibling in siblings)
          {
            // if the siblings and its children do not have same check state, just return;
            if (sibling.Checked != nodeStatus)
            {
              // A mixed level ends the upward walk, and the finally block still turns the
              // re-entrancy flag back on.
              return;
            }
          }

          // check the parent node state;
          if (parentNode.Checked != nodeStatus)
          {
            parentNode.Checked = nodeStatus;
          }

          parentNode = parentNode.Parent;
        }
      }
      catch
      {
      }
      finally
      {
        m_bAfterCheckEnabled = true;
      }
    }

    private void m_treeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
    {
      PrjMgrBaseUsrCtrl.DrawTreeNode(m_treeView, e);
    }

    private void m_btnAttach_Click(object sender, EventArgs e)
    {
      // The caller sees OK and then reads ToAttachFiles, IsXrefOverlay and PromptForXrefOptions.
      this.DialogResult = DialogResult.OK;
      Close();
    }

    private void btnHelp_Click(object sender, EventArgs e)
    {
      // The help topic depends on the project type given to the constructor.
      if (m_bP360Proj)
      {
        HelpHookup.InvokeHelp("PLANTP360ATTACH");
      }
      else
      {
        HelpHookup.InvokeHelp("PLANTVAULTATTACH");
      }
    }

    private void m_treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
    {
      XRefUIUtils.TreeViewBeforeExpand(sender, e, true, null);
    }

    private void m_treeView_AfterCheck(object sender, TreeViewEventArgs e)
    {
      // The flag is off while this class changes ticks itself, so those nested events are ignored.
      if (!m_bAfterCheckEnabled)
      {
        return;
      }
      try
      {
        m_bAfterCheckEnabled = false;

        // A tick on an unavailable node is reversed at once; with the flag off, that reversal
        // raises no further handling, and the label is not refreshed.
        if (!AvailableForAttach(e.Node))
        {
          e.Node.Checked = false;
          return;
        }

        UpdateChildNodeCheckStatus(e.Node);
        UpdateParentNodeCheckStatus(e.Node);
        UpdateCheckedFileLabel();
      }
      catch
      {
      }
      finally
      {
        m_bAfterCheckEnabled = true;
      }
    }

    private void m_treeView_AfterSelect(object sender, TreeViewEventArgs e)
    {
      // Detail labels update for any node, but the preview updates only when the node resolves to
      // a project and a project file.
      UpdateFileDetailInfo(e.Node);

      PnPProjectFile pitem = null;
      Project project = null;
      if (!PrjMgrBaseUsrCtrl.TryGetProjectAndProjectFile(e.Node, out project, out pitem))
      {
        return;
      }

      m_previewImgCtrl.GetPreviewBitmap(pitem, project);
      m_previewImgCtrl.RecalculatePictureBoxSize();
    }

    private void m_treeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
    {
      if (e.Node == null)
      {
        return;
      }
      string strPlusMinus = PrjMgrBaseUsrCtrl.GetTreeNodeExtendedProperty(e.Node, "PlusMinus");
      // Collapsing is blocked only when the property is exactly "FALSE"; a missing value or any
      // other value allows it.
      int nPlusMinus = (string.IsNullOrEmpty(strPlusMinus) || strPlusMinus != "FALSE") ? 1 : 0; //$NON-NLS-1$
      if (nPlusMinus == 0)
      {
        e.Cancel = true;
        return;
      }
      
    }

    private void m_btnCancel_Click(object sender, EventArgs e)
    {
      // The designer also gives this button DialogResult.Cancel.
      this.Close();
    }

    /// <summary>
    /// KeyPreview is on, so the form sees Escape first. In the search text box, Escape leaves
    /// search entry; anywhere else it closes the dialog.
    /// </summary>
    private void FrmVaultAttachReferences_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Escape)
      {
        if (searchBoxControl1.m_TextBoxSearch.Focused)
        {
          searchBoxControl1.ExitEntrySearchText();
        }
        else
        {
          this.Close();
        }
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Designer components are released only on an explicit dispose, not from the finalizer path.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support -- do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVaultAttachReferences));
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.listBox1 = new System.Windows.Forms.ListBox();
      this.searchBoxControl1 = new Autodesk.ProcessPower.ProjectManagerUI.Search.SearchBoxControl();
      this.m_treeView = new System.Windows.Forms.TreeView();
      this.m_btnAttach = new System.Windows.Forms.Button();
      this.m_btnCancel = new System.Windows.Forms.Button();
      this.m_btnHelp = new System.Windows.Forms.Button();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.m_cbCLIPrompt = new System.Windows.Forms.CheckBox();
      this.m_radioOverlay = new System.Windows.Forms.RadioButton();
      this.m_radioAttach = new System.Windows.Forms.RadioButton();
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.m_labelFileDetailInfo3 = new System.Windows.Forms.Label();
      this.m_labelFileDetailInfo2 = new System.Windows.Forms.Label();
      this.m_labelFileDetailInfo1 = new System.Windows.Forms.Label();
      this.m_labelSelectDrawings = new System.Windows.Forms.Label();
      this.m_labelCheckFilesInfo = new System.Windows.Forms.Label();
      this.m_groupBoxPreview = new System.Windows.Forms.GroupBox();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.groupBox4.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.listBox1);
      this.groupBox1.Controls.Add(this.searchBoxControl1);
      this.groupBox1.Controls.Add(this.m_treeView);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // listBox1
      // 
      this.listBox1.FormattingEnabled = true;
      resources.ApplyResources(this.listBox1, "listBox1");
      this.listBox1.Name = "listBox1";
      // 
      // searchBoxControl1
      // 
      resources.ApplyResources(this.searchBoxControl1, "searchBoxControl1");
      this.searchBoxControl1.BackColor = System.Drawing.SystemColors.Window;
      this.searchBoxControl1.DarkThemeBackColor = System.Drawing.SystemColors.Control;
      this.searchBoxControl1.DarkThemeForeColor = System.Drawing.SystemColors.ControlText;
      this.searchBoxControl1.ForeColor = System.Drawing.SystemColors.WindowText;
      this.searchBoxControl1.IsSearching = false;
      this.searchBoxControl1.LightThemeBackColor = System.Drawing.SystemColors.Control;
      this.searchBoxControl1.LightThemeForeColor = System.Drawing.SystemColors.ControlText;
      this.searchBoxControl1.Name = "searchBoxControl1";
      // 
      // m_treeView
      // 
      resources.ApplyResources(this.m_treeView, "m_treeView");
      this.m_treeView.CheckBoxes = true;
      this.m_treeView.Name = "m_treeView";
      this.m_treeView.ShowNodeToolTips = false;
      this.m_treeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.m_treeView_AfterCheck);
      this.m_treeView.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.m_treeView_BeforeCollapse);
      this.m_treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.m_treeView_BeforeExpand);
      this.m_treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_treeView_AfterSelect);
      // 
      // m_btnAttach
      // 
      resources.ApplyResources(this.m_btnAttach, "m_btnAttach");
      this.m_btnAttach.Name = "m_btnAttach";
      this.m_btnAttach.UseVisualStyleBackColor = true;
      this.m_btnAttach.Click += new System.EventHandler(this.m_btnAttach_Click);
      // 
      // m_btnCancel
      // 
      resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
      this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.m_btnCancel.Name = "m_btnCancel";
      this.m_btnCancel.UseVisualStyleBackColor = true;
      this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
      // 
      // m_btnHelp
      // 
      resources.ApplyResources(this.m_btnHelp, "m_btnHelp");
      this.m_btnHelp.Name = "m_btnHelp";
      this.m_btnHelp.UseVisualStyleBackColor = true;
      this.m_btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
      // 
      // groupBox2
      // 
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Controls.Add(this.m_cbCLIPrompt);
      this.groupBox2.Controls.Add(this.m_radioOverlay);
      this.groupBox2.Controls.Add(this.m_radioAttach);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      // 
      // m_cbCLIPrompt
      // 
      resources.ApplyResources(this.m_cbCLIPrompt, "m_cbCLIPrompt");
      this.m_cbCLIPrompt.Name = "m_cbCLIPrompt";
      this.m_cbCLIPrompt.UseVisualStyleBackColor = true;
      // 
      // m_radioOverlay
      // 
      resources.ApplyResources(this.m_radioOverlay, "m_radioOverlay");
      this.m_radioOverlay.Name = "m_radioOverlay";
      this.m_radioOverlay.UseVisualStyleBackColor = true;
      // 
      // m_radioAttach
      // 
      resources.ApplyResources(this.m_radioAttach, "m_radioAttach");
      this.m_radioAttach.Checked = true;
      this.m_radioAttach.Name = "m_radioAttach";
      this.m_radioAttach.TabStop = true;
      this.m_radioAttach.UseVisualStyleBackColor = true;
      // 
      // groupBox4
      // 
      resources.ApplyResources(this.groupBox4, "groupBox4");
      this.groupBox4.Controls.Add(this.m_labelFileDetailInfo3);
      this.groupBox4.Controls.Add(this.m_labelFileDetailInfo2);
      this.groupBox4.Controls.Add(this.m_labelFileDetailInfo1);
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.TabStop = false;
      // 
      // m_labelFileDetailInfo3
      // 
      resources.ApplyResources(this.m_labelFileDetailInfo3, "m_labelFileDetailInfo3");
      this.m_labelFileDetailInfo3.Name = "m_labelFileDetailInfo3";
      // 
      // m_labelFileDetailInfo2
      // 
      resources.ApplyResources(this.m_labelFileDetailInfo2, "m_labelFileDetailInfo2");
      this.m_labelFileDetailInfo2.Name = "m_labelFileDetailInfo2";
      // 
      // m_labelFileDetailInfo1
      // 
      resources.ApplyResources(this.m_labelFileDetailInfo1, "m_labelFileDetailInfo1");
      this.m_labelFileDetailInfo1.Name = "m_labelFileDetailInfo1";
      // 
      // m_labelSelectDrawings
      // 
      resources.ApplyResources(this.m_labelSelectDrawings, "m_labelSelectDrawings");
      this.m_labelSelectDrawings.Name = "m_labelSelectDrawings";
      // 
      // m_labelCheckFilesInfo
      // 
      resources.ApplyResources(this.m_labelCheckFilesInfo, "m_labelCheckFilesInfo");
      this.m_labelCheckFilesInfo.Name = "m_labelCheckFilesInfo";
      // 
      // m_groupBoxPreview
      // 
      resources.ApplyResources(this.m_groupBoxPreview, "m_groupBoxPreview");
      this.m_groupBoxPreview.Name = "m_groupBoxPreview";
      this.m_groupBoxPreview.TabStop = false;
      // 
      // frmVaultAttachReferences
      // 
      this.AcceptButton = this.m_btnAttach;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_groupBoxPreview);
      this.Controls.Add(this.m_labelCheckFilesInfo);
      this.Controls.Add(this.m_labelSelectDrawings);
      this.Controls.Add(this.groupBox4);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.m_btnHelp);
      this.Controls.Add(this.m_btnCancel);
      this.Controls.Add(this.m_btnAttach);
      this.Controls.Add(this.groupBox1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.Name = "frmVaultAttachReferences";
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmVaultAttachReferences_KeyDown);
      this.groupBox1.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.groupBox4.ResumeLayout(false);
      this.groupBox4.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
