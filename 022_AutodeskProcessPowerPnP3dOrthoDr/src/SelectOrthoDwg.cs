/*
 * Shows a modal dialog in which the user picks an existing drawing from a project tree, or asks
 * for a new drawing and optionally picks a target folder. On load it builds an image list scaled
 * to the monitor DPI. It then adds a project node and an ortho-drawings node, and each node that
 * can have children gets one placeholder child. The real children are loaded lazily in
 * BeforeExpand, which swaps a lone placeholder for the project's items or a folder's children.
 * Nodes carry string properties (type, id, rid, orderKey) set through UIUtils; these drive the OK
 * button state, the item lookups and the sort order. The results go into private fields before
 * DialogResult becomes OK, and callers read them back through the read-only properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.HiPPI;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
	public partial class frmSelectOrthoDwg: Form
	{
		/// <summary>
		/// After OK this holds the drawing's ResolvedFilePath, or whatever name was passed to
		/// SelectedDwg_Set.
		/// </summary>
		public string SelectedDwg
		{
			get { return m_currentFileName; }
		}
		public string SelectedDwgGuid
		{
			get { return m_fileGuid; }
		}
		public string SelectedFolderName
		{
			get { return m_currentFolderName; }
		}
		/// <summary>
		/// Stays empty when a new drawing is requested with no folder node selected.
		/// </summary>
		public string SelectedFolderGuid
		{
			get { return m_folderGuid; }
		}
		/// <summary>
		/// Set by the new-drawing button or CreateNewDwg_Set and never reset to false by this form.
		/// </summary>
		public bool IsNewDwg
		{
			get { return m_bIsNewDwg; }
		}

		private Project m_orthoProject;
		private string m_currentFileName = string.Empty;
		private string m_currentFolderName = string.Empty;
		private string m_folderGuid = string.Empty;
		private string m_fileGuid = string.Empty;
		private bool m_bIsNewDwg = false;

		#region "Form Constructor"
		/// <summary>
		/// AfterSelect is wired here; BeforeExpand, Load and the button handlers are wired in
		/// InitializeComponent.
		/// </summary>
		public frmSelectOrthoDwg(Project prj)
		{
			InitializeComponent();
			m_currentFileName = string.Empty;
			m_orthoProject = prj;
			this.m_treeView.AfterSelect += new TreeViewEventHandler(m_treeView_AfterSelect);
		}

		private void m_treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			this.SetStatusForOKBtn(e.Node);
		}


		/// <summary>
		/// The sorter is assigned before any node is added, so every node is placed by orderKey as
		/// it arrives. Expanding the ortho-drawings node raises BeforeExpand, which replaces its
		/// placeholder with the project items. Expanding the project node returns early because its
		/// type is principalRoot. A SystemException during the build is swallowed, but the refresh
		/// and the OK-state update still run.
		/// </summary>
		private void InitializeTreeView()
		{
			try
			{
				this.m_treeView.TreeViewNodeSorter = new TreeViewSorter();
				this.m_treeView.Nodes.Clear();
				TreeNode treeNode = new TreeNode(m_orthoProject.OwnerPlantProject.Name.Trim().ToLower());
				treeNode.Name = m_orthoProject.OwnerPlantProject.Name.Trim().ToLower();
				treeNode.ImageKey = treeNode.SelectedImageKey = "projectMgr_node";
				this.SetTreeNodeExtendedProperty(treeNode, s_TagProp_type, "principalRoot");
				this.m_treeView.Nodes.Add(treeNode);

				TreeNode secondLevelNode = new TreeNode(PnP3dOrthoDrawingsUI.LocalResources.IDS_NODE_NAME_ORTHOGRAPHIC_DRAWINGS);
				secondLevelNode.Name = PnP3dOrthoDrawingsUI.LocalResources.IDS_NODE_NAME_ORTHOGRAPHIC_DRAWINGS;
				secondLevelNode.ImageKey = secondLevelNode.SelectedImageKey = "orthoDwgs_node";
				this.SetTreeNodeExtendedProperty(secondLevelNode, s_TagProp_type, "orthoRoot");
				treeNode.Nodes.Add(secondLevelNode);

				//lazy expanding the items under the parent...
				secondLevelNode.Nodes.Add(MakePlaceholderNode());
				treeNode.Expand();
				secondLevelNode.Expand();
			}
			catch (SystemException) { }
			m_treeView.Refresh();
			this.SetStatusForOKBtn(m_treeView.SelectedNode);
		}

		/// <summary>
		/// OK is enabled only when the node's Tag dictionary has type "dwg", compared
		/// case-insensitively. Null nodes, roots, folders and placeholders all disable it.
		/// </summary>
		private void SetStatusForOKBtn(TreeNode selectedNode)
		{
			if (selectedNode == null)
			{
				m_btnOK.Enabled = false;
				return;
			}
			Dictionary<string, string> dict = selectedNode.Tag as Dictionary<string, string>;
			if ((dict == null) ||
				(String.Compare(dict[s_TagProp_type], s_TagVal_dwg, StringComparison.OrdinalIgnoreCase) != 0))
			{
				m_btnOK.Enabled = false;
				return;
			}
			m_btnOK.Enabled = true;
		}

		/// <summary>
		/// Example: a drawing named "Plan-01.dwg" gets text "Plan-01", name "plan-01.dwg" and
		/// orderKey "1Plan-01". The "rid" property is the Id used later with GetProjectItem, and
		/// "id" is the Guid returned to callers.
		/// </summary>
		private TreeNode MakeFileTreeNode(PnPProjectDrawing idwg)
		{
			string nodeName = idwg.Name;
			string displayName = System.IO.Path.GetFileNameWithoutExtension(nodeName);

			TreeNode newNode = new TreeNode(displayName); //title is the file name without ext
			newNode.Name = nodeName.Trim().ToLower();
			newNode.ImageKey = newNode.SelectedImageKey = "dwg";
			this.SetTreeNodeExtendedProperty(newNode, s_TagProp_type, s_TagVal_dwg);
			this.SetTreeNodeExtendedProperty(newNode, "id", idwg.Guid);
			this.SetTreeNodeExtendedProperty(newNode, "rid", idwg.Id);
			this.SetTreeNodeExtendedProperty(newNode, s_OrderByKey,
				String.Format("1{0}", displayName));
			return newNode;
		}

		/// <summary>
		/// The "0" prefix on orderKey sorts folders ahead of drawings, because '0' is less than '1'
		/// in ordinal order. Unlike file nodes, the node name keeps the folder name's original
		/// case.
		/// </summary>
		private TreeNode MakeFolderTreeNode(PnPProjectFolder ifolder)
		{
			TreeNode newNode = new TreeNode(ifolder.Name);
			newNode.ImageKey = newNode.SelectedImageKey = "folder";
			this.SetTreeNodeExtendedProperty(newNode, s_TagProp_type, s_TagVal_folder);
			this.SetTreeNodeExtendedProperty(newNode, "id", ifolder.Guid);
			this.SetTreeNodeExtendedProperty(newNode, "rid", ifolder.Id);
			this.SetTreeNodeExtendedProperty(newNode, s_OrderByKey,
				String.Format("0{0}", ifolder.Name));

			//set the node name, to be used to locate folder/nodes
			newNode.Name = ifolder.Name;
			return newNode;
		}

		/// <summary>
		/// The placeholder gives an unloaded node an expand box. BeforeExpand recognises it by its
		/// type property, not by its text.
		/// </summary>
		private TreeNode MakePlaceholderNode()
		{
			TreeNode newNode = new TreeNode(s_placeholder);
			//set the node name, to be used to locate folder/nodes
			this.SetTreeNodeExtendedProperty(newNode, s_TagProp_type, s_placeholder);
			newNode.Name = s_placeholder;
			return newNode;
		}
		private bool IsPlaceholderNode(TreeNode oNode)
		{
			return (string.CompareOrdinal(GetTreeNodeExtendedProperty(oNode, s_TagProp_type), s_placeholder) == 0);
		}

		/// <summary>
		/// Only drawing and folder items produce nodes; any other item type adds nothing and
		/// returns null. Folders get a placeholder so their contents load only when the user first
		/// expands them.
		/// </summary>
		private TreeNode AddTreeNode(PnPProjectItem item, TreeNode parent)
		{
			TreeNode antoCadNode = null;

			if (item.ItemType == PnPProjectItemType.PnPProjectDrawing)
			{
				PnPProjectDrawing o_idwg = (PnPProjectDrawing)item;

				antoCadNode = MakeFileTreeNode(o_idwg);
				parent.Nodes.Add(antoCadNode);
			}
			else if (item.ItemType == PnPProjectItemType.PnPProjectFolder)
			{
				PnPProjectFolder o_iFolder = (PnPProjectFolder)item;

				// this is a folder
				antoCadNode = MakeFolderTreeNode(o_iFolder);
				parent.Nodes.Add(antoCadNode);

				
				//lazy expanding the items under the parent...
				TreeNode placeholderNode = MakePlaceholderNode();
				antoCadNode.Nodes.Add(placeholderNode);
			}
			return antoCadNode;
		}

		#region "new tv node ext properties"
		private void SetTreeNodeExtendedProperty(TreeNode node, String propname, String propval)
		{
			UIUtils.SetTreeNodeExtendedProperty(node, propname, propval);
		}
		/// <summary>
		/// Numbers such as Id are stored as their ToString text and read back with
		/// GetTreeNodeExtendedPropertyAsInt32.
		/// </summary>
		private void SetTreeNodeExtendedProperty(TreeNode node, String propname, int val)
		{
			this.SetTreeNodeExtendedProperty(node, propname, val.ToString());
		}

		/// <summary>
		/// Internal static so that TreeViewSorter can read orderKey without a form instance.
		/// </summary>
		internal static string GetTreeNodeExtendedProperty(TreeNode node, String propname)
		{
			return UIUtils.GetTreeNodeExtendedProperty(node, propname);
		}
		#endregion 
		#endregion

		#region "Form load"
		/// <summary>
		/// The image keys must match the ImageKey strings set by the node builders and
		/// InitializeTreeView.
		/// </summary>
		private void frmSelectOrthoDwg_Load(object sender, EventArgs e)
		{
            ImageList imgList = new ImageList();
            imgList.Images.Add("dwg", HiPPiUtils.GetBitmap("RCDATA_ICO_DWG_FILE16"));
            imgList.Images.Add("dwg_locked", HiPPiUtils.GetBitmap("RCDATA_ICO_DWG_LOCKED_16"));
            imgList.Images.Add("folder", HiPPiUtils.GetBitmap("RCDATA_ICO_FOLDER_CLOSED_16"));
            imgList.Images.Add("projectMgr_node", HiPPiUtils.GetBitmap("RCDATA_ICO_PROJECTMANAGER_16"));
            imgList.Images.Add("orthoDwgs_node", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHOGRAPHICDWGS_NODE_16"));

            double x_scale = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            double y_scale = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
            // ImageList defaults to 16x16, so a scale of 1.5 gives 24x24 icons; Convert.ToInt32
            // rounds any fractional result.
            int width_scaled = Convert.ToInt32(imgList.ImageSize.Width * x_scale);
            int height_scaled = Convert.ToInt32(imgList.ImageSize.Height * y_scale);
            imgList.ImageSize = new Size(width_scaled, height_scaled);
            
            m_treeView.ImageList = imgList;

			// The tree is built after the ImageList is assigned so the node image keys resolve on
			// first paint.
			InitializeTreeView();
			m_treeView.ShowRootLines = false;
		}
		#endregion

		#region "Form event handlers"
		/// <summary>
		/// Only user-initiated closes are checked. Any exception is swallowed so the close still
		/// proceeds.
		/// </summary>
		private void frmSelectOrthoDwg_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				CloseReason reason = e.CloseReason;
				if (CloseReason.UserClosing == reason)
				{
					// Because && binds tighter than ||, the warning appears either when none of
					// the three buttons has focus or when DialogResult is not OK. For example,
					// Cancel clicked with focus on it still warns, since DialogResult is Cancel.
					// e.Cancel is never set, so the form closes either way.
					if ((!m_btnOK.Focused) && (!m_btnCancel.Focused) &&
						(!m_btnNewDwg.Focused) ||
						(!(this.DialogResult == DialogResult.OK)))
					{
						UIUtils.ShowCancelWarningMsg();
					}
				}
			}
			catch (SystemException)
			{
			}
		}

		private void m_btnOK_Click(object sender, EventArgs e)
		{
			// Resetting to None keeps the dialog open on every early return below, including when
			// Enter triggers this through AcceptButton.
			DialogResult = DialogResult.None;
			string dwgIDStr = string.Empty;
			TreeNode selectedNod = m_treeView.SelectedNode;
			if (selectedNod == null)
				return;

			string selNodeType = GetTreeNodeExtendedProperty(selectedNod, s_TagProp_type);
			if ((!string.IsNullOrEmpty(selNodeType)) &&
					(String.Compare(selNodeType, s_TagVal_dwg, StringComparison.OrdinalIgnoreCase) == 0))
			{
				// A missing rid reads as -1. If the lookup does not yield a drawing, the handler
				// returns and the dialog stays open.
				int itemid = UIUtils.GetTreeNodeExtendedPropertyAsInt32(selectedNod, "rid", -1);
				PnPProjectDrawing idwg = m_orthoProject.GetProjectItem(itemid) as PnPProjectDrawing;
				if (null == idwg)
					return;
				m_currentFileName = idwg.ResolvedFilePath;
				m_fileGuid = GetTreeNodeExtendedProperty(selectedNod, "id");
			}
			else
				return;

			// A drawing with an empty ResolvedFilePath is treated as no selection and the dialog
			// stays open.
			if (String.IsNullOrEmpty(m_currentFileName))
				return;

			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		
		private void m_btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void m_btnCreateNewDwg_Click(object sender, EventArgs e)
		{
			// The flag is set before validation, so it stays true even when the folder lookup
			// fails and the dialog stays open.
			m_bIsNewDwg = true;
			TreeNode selectedNod = m_treeView.SelectedNode;
			if (selectedNod != null)// if no folder selected then root folder is to be used...
			{
				string selNodeType = GetTreeNodeExtendedProperty(selectedNod, s_TagProp_type);

				// When a drawing or root node is selected, the folder name and guid keep their
				// current values, which start out empty.
				if ((selNodeType != null) &&
						(String.Compare(selNodeType, s_TagVal_folder, StringComparison.OrdinalIgnoreCase) == 0))
				{
					int itemid = UIUtils.GetTreeNodeExtendedPropertyAsInt32(selectedNod, "rid", -1);
					PnPProjectFolder ifolder = m_orthoProject.GetProjectItem(itemid) as PnPProjectFolder;

					if (null == ifolder)
						return;
					else
					{
						m_currentFolderName = ifolder.ResolvedFolderPath;
						m_folderGuid = GetTreeNodeExtendedProperty(selectedNod, "id");
					}
                }
            }

            this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void frmSelectOrthoDwg_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
            Autodesk.ProcessPower.PnP3dOrthoUtil.HelpHookup.HelpHookup.InvokeHelp("SelectOrthographicDrawingDialog");
		}



		/// <summary>
		/// For a modal form, setting DialogResult to a value other than None ends the dialog, so no
		/// Close call is needed.
		/// </summary>
		public void CreateNewDwg_Set()
		{
			m_bIsNewDwg = true;
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Only the file name is set; SelectedDwgGuid keeps its current value.
		/// </summary>
		public void SelectedDwg_Set(string fileName)
		{
			this.DialogResult = DialogResult.None;
			m_currentFileName = fileName;

			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		#endregion

		#region "handle lazy node expanding..."
		/// <summary>
		/// Children load only once: the node must have exactly one child and it must be a
		/// placeholder, so later expansions reuse the nodes already built.
		/// </summary>
		private void m_treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			//lazy expanding the items under the parent...
			TreeNode nodeToExpand = e.Node;
			
			string type = GetTreeNodeExtendedProperty(nodeToExpand, s_TagProp_type);
			if (string.CompareOrdinal(type, "principalRoot") == 0)
				return;

			bool bExpandTreeNode = false;
			if (nodeToExpand.Nodes.Count == 1)
			{
				TreeNode placeholderNode = nodeToExpand.Nodes[0];
				bExpandTreeNode = this.IsPlaceholderNode(placeholderNode);
			}
			if (!bExpandTreeNode)
				return;

			List<PnPProjectItem> spgItemList = null;
			if (string.CompareOrdinal(type, "orthoRoot") == 0)
			{
				//don't include plant drawings as they don't have ortho views.
				spgItemList = m_orthoProject.ProjectItems;
			}
			if (string.CompareOrdinal(type,  s_TagVal_folder)==0)
			{
				int itemid = UIUtils.GetTreeNodeExtendedPropertyAsInt32(nodeToExpand, "rid", -1);
				// The rid stored on the folder node is used to fetch the folder again, and its
				// Children become the new child nodes.
				PnPProjectFolder o_iFolder = (PnPProjectFolder)m_orthoProject.GetFolder(itemid);
				if (o_iFolder != null)
				{
					spgItemList = o_iFolder.Children;
				}
			}

			// BeginUpdate suppresses a repaint per added node, and EndUpdate sits in finally so
			// drawing resumes even if loading throws. The placeholder is cleared first so it does
			// not remain beside the real items.
			m_treeView.BeginUpdate();
			try
			{
				nodeToExpand.Nodes.Clear();
				foreach (PnPProjectItem o_iItem in spgItemList)
				{
					AddTreeNode(o_iItem, nodeToExpand);
				}
			}
			catch (Exception) { }
			finally
			{
				m_treeView.EndUpdate();
			}
		}
		#endregion

		/// <summary>
		/// These keys and values are shared by the node builders, the OK logic, BeforeExpand and
		/// TreeViewSorter, so they must stay in step.
		/// </summary>
		private static string s_TagProp_type = "type";
		private static string s_TagVal_dwg = "dwg";
		private static string s_TagVal_folder = "folder";
		internal static string s_OrderByKey = "orderKey";
		/// <summary>
		/// One string serves as the placeholder's text, name and type value.
		/// </summary>
		private static string s_placeholder = "$$placeholder";
	} //class

	/// <summary>
	/// Orders siblings by ordinal comparison of orderKey. Example: "0Piping" against "1Plan-01"
	/// gives a negative result, so the folder comes first. Ordinal order also puts "1B" before
	/// "1a", because uppercase letters have lower codes.
	/// </summary>
	class TreeViewSorter : System.Collections.IComparer
	{
		public int Compare(Object x, Object y)
		{
			TreeNode nodeToCompareMore = x as TreeNode;
			TreeNode nodeToCompareWith = y as TreeNode;

			string key_nodeToCompareMore = frmSelectOrthoDwg.GetTreeNodeExtendedProperty(nodeToCompareMore, frmSelectOrthoDwg.s_OrderByKey);
			string key_nodeToCompareWith = frmSelectOrthoDwg.GetTreeNodeExtendedProperty(nodeToCompareWith, frmSelectOrthoDwg.s_OrderByKey);

			return String.Compare(key_nodeToCompareMore, key_nodeToCompareWith, StringComparison.Ordinal);
		}
	}//class
} //namespace
