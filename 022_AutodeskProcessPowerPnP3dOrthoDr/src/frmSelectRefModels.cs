/*
 * Shows the project's folders and drawing files as a checkable tree so the user can pick reference
 * model drawings, and returns the chosen drawings as full local paths through SelectedModels. On
 * load the tree is built from the project and earlier choices are re-checked; selecting a node
 * shows a preview image plus last-saved and lock details. Checking a folder cascades to its
 * descendants, unchecking the last drawing under a folder unchecks the folder, and OK is enabled
 * only while some drawing is checked. Node kind, sort key and file id are stored as extended
 * properties through UIUtils, and a drawing's full path is looked up on first need and cached in
 * the node's Name. On OK the selection is also copied into a static collection that a later
 * instance falls back to when it is given no previous selection.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.Specialized;


using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.IsoFileSystem;
using Autodesk.AcadDotNetWrappers;
using Autodesk.ProcessPower.PnPDwg2dAnno;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    //A dialog box to show the available Model Files in the project as a tree. This dialog is used by the ortho Drawings to select the reference model DWGs.
    public partial class frmSelectRefModels : Form   
    {                
        /// <summary>
        /// Static, so it outlives the dialog: it holds the paths chosen at the last OK and is used
        /// by any later instance whose previous selection was not set.
        /// </summary>
        private static StringCollection sNodesState = null;
        /// <summary>
        /// Extended-property key whose value, dwg or folder, is what IsTreeItemDWG and
        /// IsTreeItemFolder test; the two values below double as image keys in the tree's
        /// ImageList.
        /// </summary>
        private static string s_TagProp_type = "type";
        private static string s_TagVal_dwg = "dwg";
        private static string s_TagVal_folder = "folder";
        /// <summary>
        /// Set only by the project constructor; while it is null InitializeTreeView returns at once
        /// and the tree stays empty.
        /// </summary>
        private Project m_pipingProject = null;
        /// <summary>
        /// Rebuilt from scratch on each OK click, so it holds only the drawings checked when the
        /// dialog was accepted.
        /// </summary>
        private StringCollection m_selectedModels = null;
        public StringCollection SelectedModels
        {
            get
            {
                return m_selectedModels;
            }
        }
        /// <summary>
        /// Paths to re-check when the tree is built; besides the constructor, InitializeTreeView
        /// fills it from the static state, and FormClosing uses its being null to decide whether to
        /// warn.
        /// </summary>
        private StringCollection m_prevSelectedModels = null;
        private PreviewImageCtrl m_previewImgCtrl;

        /// <summary>
        /// Resolved path of the last selected node, read by GetFileDetails; it stays empty until a
        /// node is selected.
        /// </summary>
        string m_currentFileName = string.Empty;
        public frmSelectRefModels()
        {
            InitializeComponent();
            InitializePreviewControl();
            m_currentFileName = string.Empty;
            m_selectedModels = new StringCollection();;
            m_textBox.ContextMenuStrip = new ContextMenuStrip();
        }

        /// <summary>
        /// An empty prev_RefModels leaves m_prevSelectedModels null, so the static state from the
        /// last OK is used instead when the tree is built.
        /// </summary>
        public frmSelectRefModels( Project  prj, StringCollection prev_RefModels)
        {
            InitializeComponent();
            InitializePreviewControl();
            m_currentFileName = string.Empty;
            m_selectedModels = new StringCollection();;
            m_pipingProject = prj;
            m_textBox.ContextMenuStrip = new ContextMenuStrip();
            if (prev_RefModels.Count > 0)
            {
                m_prevSelectedModels = prev_RefModels;
            }
        }
                
        /// <summary>
        /// This Method is to Initialise the Preview Control Object in the Form.
        /// </summary>
        private void InitializePreviewControl()
        {
            // The preview is placed in logical pixels scaled by the monitor DPI; at a scale of 1.5
            // it becomes 387 by 252 at (30, 22), since 15 times 1.5 is 22.5 and Convert.ToInt32
            // rounds halves to even.
            double xScale = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            double YScale = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);

            int defaultWidth = (Convert.ToInt32(258 * xScale));
            int defaultHeight = (Convert.ToInt32(168 * YScale));
            int locationX = (Convert.ToInt32(20 * xScale));
            int locationY = (Convert.ToInt32(15 * YScale));

            m_previewImgCtrl = new PreviewImageCtrl();
            groupBox1.Controls.Add(m_previewImgCtrl);
            m_previewImgCtrl.Location = new System.Drawing.Point(locationX, locationY);
            m_previewImgCtrl.Size = new System.Drawing.Size(defaultWidth, defaultHeight);
        }

        private void frmSelectRefModels_Load(object sender, EventArgs e)
        {
            ImageList imgLst = new ImageList();

            //Load Folder Image List
            imgLst.Images.Add(s_TagVal_dwg, HiPPiUtils.GetBitmap("RCDATA_ICO_DWG_FILE16"));
            imgLst.Images.Add(s_TagVal_folder, HiPPiUtils.GetBitmap("RCDATA_ICO_FOLDER_CLOSED_16"));            
            // The ImageList starts at the default 16 by 16 and is scaled by DPI, so at 1.25 each
            // icon is 20 by 20.
            double xScale = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            double YScale = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
            int iWidth = Convert.ToInt32(imgLst.ImageSize.Width * xScale);
            int iHeight = Convert.ToInt32(imgLst.ImageSize.Height * YScale);
            imgLst.ImageSize = new Size(iWidth, iHeight);
            this.m_treeView.ImageList = imgLst;
			
			InitializeTreeView();
            
			// Previously selected drawings may already be checked by InitializeTreeView, in which
			// case OK stays enabled.
			if (!HasCheckedNode())
            {
                m_btnOK.Enabled = false;
            }
        }
		
		/// <summary>
		/// Builds the tree in passes: create every folder node, attach folders to their parents,
		/// add drawings under their folders and re-check earlier picks, then drop folders with no
		/// children.
		/// </summary>
		private void InitializeTreeView()
        {                              
            if (null == m_pipingProject)
            {
                return;
            }

            m_treeView.TreeViewNodeSorter = new TreeViewSorter();
            m_treeView.Nodes.Clear();
            try
            {
                // An explicit previous selection wins; the static state from the last OK is only a
                // fallback.
                if (m_prevSelectedModels == null)
                {
                    m_prevSelectedModels = sNodesState;
                }                

                // Keyed by folder Guid; each value pairs the parent folder id with the folder's
                // node, so parents can be found in a second pass whatever the enumeration order.
                Dictionary<string, Tuple<string, TreeNode>> folderInfos = new Dictionary<string, Tuple<string, TreeNode>>();                
                TreeNode folderTreeNode;

                foreach (PnPProjectItem folder in m_pipingProject.GetProjectItemsByType("FOLDER"))
                {
                    folderTreeNode = new TreeNode(folder.Name);
                    folderTreeNode.Name = folder.Name.Trim().ToLower();
                    folderTreeNode.SelectedImageKey =  folderTreeNode.ImageKey =  s_TagVal_folder;
                    SetTreeNodeExtendedProperty(folderTreeNode, s_TagProp_type, s_TagVal_folder);
                    // The 0 prefix here and the 1 prefix on drawings make every folder key compare
                    // ahead of every drawing key as strings, with names lowercased so case does
                    // not affect the order.
                    SetTreeNodeExtendedProperty(folderTreeNode, frmSelectOrthoDwg.s_OrderByKey, string.Format("0{0}", folder.Name.ToLower()));
                    folderInfos[folder.Guid] = Tuple.Create<string, TreeNode>(folder.Folder, folderTreeNode);                    
                }

                // Linking only after all folders exist means a child listed before its parent
                // still finds it; a folder whose parent id is not in the dictionary is never added
                // to the tree.
                foreach (var kvp in folderInfos)
                {
                    string parentFolderId = kvp.Value.Item1;
                    TreeNode node = kvp.Value.Item2;

                    if (string.IsNullOrEmpty(parentFolderId))
                    {
                        m_treeView.Nodes.Add(node);
                    }
                    else
                    {
                        Tuple<string, TreeNode> parent = null;
                        if (folderInfos.TryGetValue(parentFolderId, out parent))
                        {
                            parent.Item2.Nodes.Add(node);
                        }
                    }
                }               

                foreach (PnPProjectDrawing file in m_pipingProject.GetPnPDrawingFiles())
                {
                                        
                    string nodeName = file.Name;

                    //Get the file Name without the Extension.
                    string dispNodeName = System.IO.Path.GetFileNameWithoutExtension(nodeName);

                    // A name that is empty, or that has nothing before its extension, gives no
                    // usable node and is skipped.
                    if (string.IsNullOrEmpty(nodeName) || string.IsNullOrEmpty(dispNodeName))
                    {
                        continue;
                    }

                    TreeNode node = new TreeNode(dispNodeName);
                    // Until resolved, Name is the trimmed lowercase file name;
                    // GetTreeNodeResolvedFileName later replaces it with the full local path.
                    node.Name = nodeName.Trim().ToLower();
                    node.SelectedImageKey = node.ImageKey = s_TagVal_dwg;
                    SetTreeNodeExtendedProperty(node, s_TagProp_type, s_TagVal_dwg);
                    // resolve 1 marks the path as not yet looked up, and rid keeps the drawing id
                    // needed to look it up.
                    SetTreeNodeExtendedProperty(node, "resolve", "1");
                    SetTreeNodeExtendedProperty(node, frmSelectOrthoDwg.s_OrderByKey, string.Format("1{0}", dispNodeName.ToLower()));
                    SetTreeNodeExtendedProperty(node, "rid", file.Id.ToString());

                    string parentFolderId = file.Folder;
                    // As with folders, a drawing whose folder id is unknown is not added to the
                    // tree.
                    if (string.IsNullOrEmpty(parentFolderId))
                    {
                        m_treeView.Nodes.Add(node);
                    }
                    else
                    {
                        Tuple<string, TreeNode> parent = null;
                        if (folderInfos.TryGetValue(parentFolderId, out parent))
                        {
                            parent.Item2.Nodes.Add(node);
                        }
                    }
                    if (null != m_prevSelectedModels)
                    {
                        foreach (String strFile in m_prevSelectedModels)
                        {
                            // The cheap file-name test runs first so the path is resolved only for
                            // candidates; for example a stored path ending in Pipe1.dwg passes
                            // against a node named pipe1.dwg, and then the full stored path must
                            // equal the resolved path, ignoring case.
                            if ((0 == string.Compare(System.IO.Path.GetFileName(strFile), node.Name, StringComparison.OrdinalIgnoreCase)) &&
                                (0 == string.Compare(strFile, GetTreeNodeResolvedFileName(node), StringComparison.OrdinalIgnoreCase)))
                            {
                                // Checking here fires AfterCheck with an Unknown action, so the
                                // save-state check still runs but the folder cleanup does not.
                                node.Checked = true;                                
                                TreeNode parent = node.Parent;
                                // Parents are expanded up the chain so the restored check is
                                // visible, stopping at the first one already expanded.
                                while ((null != parent) && !parent.IsExpanded)
                                {
                                    parent.Expand();
                                    parent = parent.Parent;
                                }
                                break;
                            }
                        }
                    }
                }
                // A folder is removed if it has no child nodes at this point, so folders holding
                // no drawings disappear.
                foreach (var kvp in folderInfos)
                {
                    TreeNode node = kvp.Value.Item2;
                    if (node.Nodes.Count == 0)
                    {
                        node.Remove();
                    }
                }
            }
            catch (SystemException ) { }
        }

        private void m_treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode node = e.Node;
            if (null == node)
            {
                return;
            }
            // Resolving here also caches the full path in the node, so later checks and the OK
            // handler reuse it.
            m_currentFileName = GetTreeNodeResolvedFileName(node);
            GeneratePreview(node);
            UpdateDetailsInfo();
        }

        /// <summary>
        /// Walks the root nodes, adding checked drawings directly and recursing into folders, so
        /// every checked drawing at any depth ends up in SelectedModels as a full path.
        /// </summary>
        private void m_btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.None; ;
            string strPath = string.Empty;
            m_selectedModels.Clear();
            foreach (TreeNode node in m_treeView.Nodes)
            {
                if (IsTreeItemDWG(node))
                {
                    if (node.Checked)
                    {
                        strPath = GetTreeNodeResolvedFileName(node);
                        if (!string.IsNullOrEmpty(strPath))
                        {
                            string filePath = System.IO.Path.GetFullPath(strPath);
                            m_selectedModels.Add(filePath);
                        }
                    }
                }
                else if (IsTreeItemFolder(node))
                {
                    GetRecursiveDWGsUnderFolder(node);
                }
            }            

            // A fresh copy rather than the same collection, so later clearing of m_selectedModels
            // in this dialog cannot change what the next dialog restores.
            sNodesState = new StringCollection();
            foreach (String strFile in m_selectedModels)
            {
                sNodesState.Add(strFile);
            }
            // Setting OK before Close is what stops FormClosing from showing the cancel warning
            // when OK has focus.
            this.DialogResult = DialogResult.OK;            
            this.Close();
        }

        private void m_btnCancel_Click(object sender, EventArgs e)
        {            
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
                
        /// <summary>
        /// Runs for user clicks and also for every programmatic change of Checked; e.Action is
        /// Unknown for the latter, which is how cascaded changes avoid repeating the folder
        /// cleanup.
        /// </summary>
        private void m_treeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            TreeNode node = e.Node;
            if (null == node)
            {
                return;
            }
            if (IsTreeItemFolder(node))
            {                
                bool bChecked = node.Checked;                
                foreach (TreeNode childNode in node.Nodes)
                {                    
                    // Each child whose state actually changes raises this handler again, so
                    // checking a folder runs the save-state check on every drawing beneath it.
                    CheckAllChildNodes(childNode, bChecked);
                }

                if (!node.IsExpanded)
                {
                    node.Expand();
                }
                // Only a user uncheck triggers the sweep that clears root folders left checked
                // with no checked drawings.
                if ((!bChecked) && (TreeViewAction.Unknown != e.Action))
                {
                    CheckAllFolderNodes();
                }
            }
            else
            {
                bool bChecked = node.Checked;
                if (bChecked)
                {
                    // A drawing that fails the save-state check is unchecked again, which
                    // re-enters this handler along the uncheck path.
                    if (!UIUtils.ValidateRefModelSaveState(GetTreeNodeResolvedFileName(node)))
                    {
                        node.Checked = false;
                    }
                }
                else
                {
                    TreeNode parent = node.Parent;
                    if (null != parent && IsTreeItemFolder(parent))
                    {
                        // When the user unchecks the last checked drawing under a folder, the
                        // folder is unchecked too; that change cascades an uncheck to its already
                        // unchecked children.
                        if ((TreeViewAction.Unknown != e.Action) && !HasCheckedChildNodes(parent))
                        {
                            if (parent.Checked != bChecked)
                            {
                                parent.Checked = bChecked;
                            }
                            CheckAllFolderNodes();
                        }
                    }
                }
            }

            // Recomputed after every change, so OK is enabled exactly when some drawing anywhere
            // in the tree is checked.
            if (HasCheckedNode())
            {
                m_btnOK.Enabled = true;
                m_btnOK.Focus();
            }
            else
            {
                m_btnOK.Enabled = false;
            }
        }

        private void frmSelectRefModels_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                CloseReason reason = e.CloseReason;
                // The warning is only possible when no previous selection was given and no static
                // state existed, and only for a user close.
                if ((CloseReason.UserClosing == reason) && (null == m_prevSelectedModels))
                {
                    // No warning when OK or Cancel has focus and the result is already OK, which
                    // is the state the OK handler leaves before closing.
                    if (  ! ( (this.m_btnOK.Focused ||  this.m_btnCancel.Focused) && this.DialogResult == DialogResult.OK) )
                    {
                        UIUtils.ShowCancelWarningMsg();
                    }                    
                }
            }
            catch (SystemException ) { }
        }
        //This method is to Generate Bitmap on Preview Control dynamically
        private void GeneratePreview(TreeNode node)
        {
            PnPProjectFile file = null;
            Project project = null;

            // When UIUtils cannot match the node to a project file, the preview is left as it was.
            if (!UIUtils.TryGetProjectAndProjectFile(node,out project,out file))
            {
                return;
            }

            //Get the Bitmap from the project file
            m_previewImgCtrl.GetPreviewBitmap(file, project);
            // Resize the Picture Box Size
            m_previewImgCtrl.RecalculatePictureBoxSize();           
        }        
       
        private void SetTreeNodeExtendedProperty(TreeNode node, string propname, string propval)
        {
            UIUtils.SetTreeNodeExtendedProperty(node,propname,propval);
        }

        /// <summary>
        /// Returns the node's full local path, looking it up once: a node still marked resolve (or
        /// lacking the mark, read as -1) with a positive rid is resolved through the project, its
        /// Name is replaced and resolve set to 0, so later calls return Name at once. Folders have
        /// no rid and get back their lowercase name; a drawing id the project no longer has leaves
        /// the plain file name.
        /// </summary>
        private string GetTreeNodeResolvedFileName(TreeNode node)
        {
            //it is the older project file
            if (UIUtils.GetTreeNodeExtendedPropertyAsInt32(node, "resolve", -1) != 0)
            {
                int resolveFilePID = UIUtils.GetTreeNodeExtendedPropertyAsInt32(node, "rid", -1);
                if (resolveFilePID > 0)
                {
                    PnPProjectDrawing file = m_pipingProject.GetDwgFile(resolveFilePID);
                    if (null != file)
                    {
                        SetTreeNodeExtendedProperty(node, "resolve", "0");
                        string dwgPath = m_pipingProject.GetLocalResolvedFilePath(file);
                        node.Name = dwgPath.Trim().ToLower();
                    }
                }
            }
            return node.Name;
        }        

        /// <summary>
        /// Pushes one state down the whole subtree, setting Checked only where it differs so
        /// unchanged nodes raise no AfterCheck.
        /// </summary>
        private void CheckAllChildNodes(TreeNode node, bool bChecked)
        {     
            if (null == node)
            {
                return; 
            }
            
            if (node.Checked != bChecked)
            {
                node.Checked = bChecked;
            }

            foreach (TreeNode childNode in node.Nodes)    
            {
                CheckAllChildNodes(childNode, bChecked);
            }
        }

        /// <summary>
        /// True only when the type property equals folder ignoring case; a null node or a node
        /// without the property counts as neither kind.
        /// </summary>
        private Boolean IsTreeItemFolder(TreeNode node)
        {            
            Boolean bIsFolder = false;
            if (null == node)
            {
                return bIsFolder;
            }

            string type = UIUtils.GetTreeNodeExtendedProperty(node, s_TagProp_type);            
            if (! string.IsNullOrEmpty(type) && (0 == string.Compare(type, s_TagVal_folder, StringComparison.OrdinalIgnoreCase)))
            {
                bIsFolder = true;
            }
            return bIsFolder;
        }

        private Boolean IsTreeItemDWG(TreeNode node)
        {            
            Boolean bIsModel = false;
            if (null == node)
            {
                return bIsModel;
            }

            string type = UIUtils.GetTreeNodeExtendedProperty(node, s_TagProp_type);            
            if (! string.IsNullOrEmpty(type) && (0 == string.Compare(type, s_TagVal_dwg, StringComparison.OrdinalIgnoreCase)))
            {
                bIsModel = true;
            }
            return bIsModel;
        }       

        /// <summary>
        /// Adds each checked drawing under this folder and its subfolders to m_selectedModels; a
        /// SystemException stops the walk and keeps whatever was added so far.
        /// </summary>
        private void GetRecursiveDWGsUnderFolder(TreeNode node)
        {
            if (null == node)
            {
                return;
            }
            
            try
            {
                string strPath = string.Empty;

                foreach (TreeNode childNode in node.Nodes)
                {
                    if (IsTreeItemDWG(childNode))
                    {
                        if (childNode.Checked)
                        {
                            strPath = GetTreeNodeResolvedFileName(childNode);
                            if (!string.IsNullOrEmpty(strPath))
                            {
                                // GetFullPath turns any name that stayed unresolved into a path
                                // relative to the current directory.
                                string filePath = System.IO.Path.GetFullPath(strPath);
                                m_selectedModels.Add(filePath);
                            }
                        }                        
                    }
                    else  if (IsTreeItemFolder(childNode))
                    {
                        GetRecursiveDWGsUnderFolder(childNode);
                    } 
                                   
                }                
            }
            catch (SystemException ) { }
        }

        /// <summary>
        /// Method to Update the Details info of the current file in the TextBox.
        /// </summary>
        private void UpdateDetailsInfo()
        {
            m_textBox.Text = string.Empty;
            string strInfo= GetFileDetails();
            
            if (string.IsNullOrEmpty(strInfo))
            {
                return;
            }
            m_textBox.Text = strInfo;
        }

        /// <summary>
        /// Method is get the file details from Project.
        /// </summary>
        /// <returns></returns> Return Text to be displayed
        private string GetFileDetails()
        {
            // Returns an empty string when the current file does not exist, which covers a node
            // selected before its path was resolved or a folder.
            string _txtinfo = string.Empty;
            try
            {
                if (!System.IO.File.Exists(this.m_currentFileName))
                {
                    return _txtinfo;
                }                
                _txtinfo += string.Format(LocalResources.IDS_SelectRefModels_Msg_LastSaved, System.IO.File.GetLastWriteTime(this.m_currentFileName));

                //check the lock and display the information in textbox
                Autodesk.AutoCAD.ApplicationServices.WhoHasInfo fileLocked = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetWhoHasInfo(m_currentFileName);
                if (fileLocked.IsFileLocked)
                {
                    _txtinfo +=Environment.NewLine + string.Format(LocalResources.IDS_SelectRefModels_Msg_LockedBy, fileLocked.UserName, fileLocked.ComputerName);
                }
                return _txtinfo;
            }
            catch (SystemException ) { return _txtinfo; }
        }

        /// <summary>
        /// Scans root nodes only, delegating folders to HasCheckedChildNodes; an empty tree gives
        /// false.
        /// </summary>
        private Boolean HasCheckedNode()
        {            
            Boolean bHasCheckedNode = false;
            foreach (TreeNode node in m_treeView.Nodes)
            {
                if (IsTreeItemFolder(node))
                {
                    if (HasCheckedChildNodes(node))
                    {
                        return true;
                    }
                }
                else if (IsTreeItemDWG(node))
                {
                    if (node.Checked)
                    {
                        return true;
                    }
                }
            }
            return bHasCheckedNode;
        }

        /// <summary>
        /// True if the node itself is a checked drawing or any drawing below it at any depth is
        /// checked.
        /// </summary>
        private Boolean HasCheckedChildNodes(TreeNode node)
        {
            if (IsTreeItemDWG(node) && node.Checked)
            {
                return true;
            }

            foreach (TreeNode childNode in node.Nodes)
            {
                if (IsTreeItemDWG(childNode) && childNode.Checked)
                {
                    return true;
                }
                if (CheckAllChildNodes(childNode))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Overload of the cascading method that only reads state: it reports whether any
        /// descendant of node is a checked drawing, false for a null node or a leaf.
        /// </summary>
        private Boolean CheckAllChildNodes(TreeNode node)
        {
            if (null == node)
            {
                return false;
            }
            if (node.Nodes.Count == 0)
            {
                return false;
            }
            foreach (TreeNode childNode in node.Nodes)
            {
                if (IsTreeItemDWG(childNode) && childNode.Checked)
                {
                    return true;
                }
                if (CheckAllChildNodes(childNode))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unchecks root-level folders that are still checked but have no checked drawing beneath
        /// them; each uncheck fires AfterCheck with an Unknown action.
        /// </summary>
        private void CheckAllFolderNodes()
        {
            try
            {
                foreach (TreeNode note in m_treeView.Nodes)
                {
                    if (IsTreeItemFolder(note) && note.Checked && (!HasCheckedChildNodes(note)))
                    {
                        note.Checked = false;
                    }
                }
            }
            catch (SystemException ) { }
        }

        private void m_btnHelp_Click(object sender, EventArgs e)
        {
            InvokeHelp();
        }

        /// <summary>
        /// The Help button and F1 through HelpRequested both open the same topic key.
        /// </summary>
        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("SelectReferenceModelsDialog");
        }

        private void frmSelectRefModels_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            InvokeHelp();
        }
    }
}
