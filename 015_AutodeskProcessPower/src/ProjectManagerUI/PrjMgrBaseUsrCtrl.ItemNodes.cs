using System;
using System.Windows.Forms;
using System.Diagnostics;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.Forms;
using Autodesk.ProcessPower.ProjectManager;
#if !ADE2024
using Autodesk.ProcessPower.ProjectManager.LinkManagement;
#endif
using Autodesk.ProcessPower.P3dContentRepository;
using System.Linq;
using Autodesk.ProcessPower.ProjectBuilder;
using PP3DPlntCntntUpgr;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
  public abstract partial class PrjMgrBaseUsrCtrl : UserControl
  {
    //adds x-refs for any single selected file
    private void AddXrefNodes()
    {
      TreeNode oNode = m_treeView.SelectedNode;
      if (oNode == null)
        return;
      
      string sFileName = GetTreeNodeExtendedProperty(oNode, "fileName");
      if ( string.IsNullOrEmpty( sFileName ) )
        return;

      // Clear the node, which removes any child nodes - makes it simple to refresh
      oNode.Nodes.Clear();

      DocumentServer d = null;

      if (!Common.FileExistsChecker.FileExists(sFileName, 3000) && IsProjectVaultBased(out d) && d.SignedIn)
      {
        string sProjectPartType = GetTreeNodeExtendedProperty( oNode, "projectPartType");
        Project prj = PlantApplication.CurrentProject.ProjectParts[sProjectPartType];
        if( prj == null )
          return;
        int nodeId = GetTreeNodeExtendedPropertyAsInt32(oNode, "rid", -1);
        var file = prj.GetProjectItem(nodeId) as PnPProjectFile;
        if (file == null)
          return;

        AddXRefFileNodesFromServer(oNode, file, null, sProjectPartType, file.Guid);
        oNode.ExpandAll();
        return;
      }
      else
      {
        // Iterate through documents, looking for an exact match.
        foreach(Document documentActive in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
        {
          if( String.Compare( documentActive.Name, sFileName, StringComparison.OrdinalIgnoreCase ) == 0)
          {
            AddXrefFileNodes(oNode, documentActive);
            oNode.ExpandAll();
            return;
          }
        }

        if (!System.IO.File.Exists(sFileName))
          return;

        if (!(sFileName.ToLower().EndsWith(".dwg", StringComparison.Ordinal)))
          return;

        Project prjPart = PlantApplication.ProjectPart(GetProjectPartTypeFromNode(oNode));
        using (Database db = new Database(false, true))
        {
          db.ReadDwgFile(sFileName, System.IO.FileShare.ReadWrite, true, null);

          using (OpenCloseTransaction transaction = new OpenCloseTransaction())
          {
            using (BlockTable blockTable = transaction.GetObject(db.BlockTableId, OpenMode.ForRead, false) as BlockTable)
            {
              foreach (ObjectId blockId in blockTable)
              {
                using (BlockTableRecord blockTableRecord = transaction.GetObject(blockId, OpenMode.ForRead, false) as BlockTableRecord)
                {
                  if (blockTableRecord.IsAnonymous || blockTableRecord.IsLayout)
                    continue;

                  if (!blockTableRecord.IsFromExternalReference && !blockTableRecord.IsFromOverlayReference)
                    continue;

                  // Create a tree node and add it to the root node object
                  TreeNode treeNode = CreateXrefFileNode(prjPart, sFileName, blockTableRecord.Name, blockTableRecord.PathName);
                  if (treeNode != null)
                    oNode.Nodes.Add(treeNode);
                }
              }
            }
            transaction.Commit();
          }
        }
      }

      oNode.ExpandAll();
    }

    //adds x-refs for the specified drawing
    private void AddXrefFileNodes(TreeNode oNode, Document doc)
    {
      if (oNode == null || doc == null)
        return;

      Database db = doc.Database;
      if (db == null)
        return;

      Array arrXRefs = PnIDObjects.InternalUtility.GetXrefFilesInfo(db);
      if (arrXRefs.Length < 1)
        return;

      // Get the current project part
      Project prjPart = PlantApplication.ProjectPart(GetProjectPartTypeFromNode(oNode));

      TreeNode currentNode = oNode;

      // Iterate through the x-refs
      foreach (PnIDObjects.XrefData curXRef in arrXRefs)
      {
        if (curXRef != null)
        {
          Trace.Write(curXRef.msFileName);
          // Create a tree node and add it to the root node object
          TreeNode treeNode = CreateXrefFileNode(prjPart, doc.Name, curXRef.msFileName, curXRef.msFilePath);
          SetTreeNodeExtendedProperty(treeNode, "id", curXRef.msGuid);
          SetTreeNodeExtendedProperty(treeNode, "Title", curXRef.msFileName);

          if (curXRef.mnXrefStatus == (int)XrefStatus.NotAnXref)
            SetTreeNodeExtendedProperty(treeNode, "Status", "kXrfNotAnXref");
          else if (curXRef.mnXrefStatus == (int)XrefStatus.Resolved)
            SetTreeNodeExtendedProperty(treeNode, "Status", "kXrfResolved");
          else if (curXRef.mnXrefStatus == (int)XrefStatus.Unloaded)
            SetTreeNodeExtendedProperty(treeNode, "Status", "kXrfUnloaded");
          else if (curXRef.mnXrefStatus == (int)XrefStatus.Unreferenced)
            SetTreeNodeExtendedProperty(treeNode, "Status", "kXrfUnreferenced");
          else if (curXRef.mnXrefStatus == (int)XrefStatus.FileNotFound)
            SetTreeNodeExtendedProperty(treeNode, "Status", "kXrfFileNotFound");
          else if (curXRef.mnXrefStatus == (int)XrefStatus.Unresolved)
            SetTreeNodeExtendedProperty(treeNode, "Status", "kXrfUnresolved");

          SetTreeNodeExtendedProperty(treeNode, "Location", curXRef.msFilePath);

          string sCrtFileNameInTreeNode = GetTreeNodeExtendedProperty(currentNode, "fileName");
          if ((String.Compare(curXRef.msOwnerName, currentNode.Name, StringComparison.OrdinalIgnoreCase) == 0) 
            || (String.Compare(curXRef.msOwnerName, currentNode.Text, StringComparison.OrdinalIgnoreCase) == 0)
            || (String.Compare(curXRef.msOwnerName, sCrtFileNameInTreeNode, StringComparison.OrdinalIgnoreCase) == 0)
            || (currentNode.Parent == null) )
          {
            currentNode.Nodes.Add(treeNode);
            currentNode = treeNode;
          }
          else
          {
            currentNode = currentNode.Parent;
            while (currentNode != null)
            {
              if ((String.Compare(curXRef.msOwnerName, currentNode.Name, StringComparison.OrdinalIgnoreCase) == 0) 
                || (String.Compare(curXRef.msOwnerName, currentNode.Text, StringComparison.OrdinalIgnoreCase) == 0) )
                break;

              currentNode = currentNode.Parent;
            }

            if (currentNode == null)
              currentNode = oNode;
            else
            {
              currentNode.Nodes.Add(treeNode);
              currentNode = treeNode;
            }
          }//end else
        }//end if (curXRef != null)
      }//end foreach (XrefData curXRef in arrXRefs)
    }

    private TreeNode CreateXrefFileNode(Project prjPart, string ownerFile, string fname, string pathName)
    {
      TreeNode oNode = new TreeNode(fname);
      SetTreeNodeExtendedProperty(oNode, "id", "");
      SetTreeNodeExtendedProperty(oNode, "Title", fname);

      string curNodeFileName = string.Empty;
      DocumentServer d;
      if (IsProjectVaultBased(out d))
      {
        curNodeFileName = prjPart.GetXrefLocalResolvedPath(ownerFile, pathName);
      }
      else
      {
        curNodeFileName = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(ownerFile), pathName));
      }
      SetTreeNodeExtendedProperty(oNode, "fileName", curNodeFileName);
      string Msg = string.Format("{0}", curNodeFileName);
      
      oNode.Name = fname;

      if ((prjPart == null) || (prjPart.GetDwgFileByName(curNodeFileName) == null))
      {
        string prjPartName = prjPart != null ? prjPart.PartName : string.Empty;

        // Go thru all project parts and find out if the Xref belongs to any part
        foreach (Project curPrjPart in PlantApplication.CurrentProject.ProjectParts)
        {
          if (curPrjPart != null)
          {
            if (string.Compare(curPrjPart.PartName, prjPartName, StringComparison.OrdinalIgnoreCase) != 0)
            {
              if (curPrjPart.GetDwgFileByName(curNodeFileName) != null)
              {
                if (String.Compare(prjPartName, "PnId", StringComparison.OrdinalIgnoreCase) == 0)
                {
                  Msg = LocalResources.IDS_TOOLTIP_DWG_NOT_PNID;
                }
                else if (String.Compare(prjPartName, "Piping", StringComparison.OrdinalIgnoreCase) == 0)
                {
                  Msg = LocalResources.IDS_TOOLTIP_DWG_NOT_PIPING;
                }
              }

              if (!string.IsNullOrEmpty(Msg))
              {
                SetTreeNodeExtendedProperty(oNode, "type", "$$Xref");
                break;
              }
            }
          }
        }
      }
      else
      {
        SetTreeNodeExtendedProperty(oNode, "type", "$$PrjXref");
      }

      // Set the ImageIndex for the treenode
      oNode.ImageKey = oNode.SelectedImageKey = "prjXrefFileIcon";
      oNode.ToolTipText = Msg;

      return oNode;
    }

    internal void SelectSingleProjectItem(Project prj, string sGuid, TreeNode targetNode)
    {
      m_treeView.SelectedNode = null;
      m_treeView.ClearSelectedNodes();
      SelectProjectItem(prj, sGuid, targetNode);
      UpdateBottomPanel(m_iActivePanelIndex);
    }

    internal void SelectProjectItem(Project prj, string sGuid, TreeNode targetNode)
    {
      if( prj == null )
        return;

      PnPProjectItem item = prj.GetProjectItem(sGuid);

      // Deselect all nodes
      m_treeView.ClearSelectedNodes();

      if (targetNode.IsExpanded)
      {
        if (item != null)
        {
          // Check if the item for sGuid is already present in the tree.
          TreeNode selNode = FindProjectItemTreeNode(item, targetNode);
          if (selNode == null)
            selNode = AddProjectItemTreeNode(item, targetNode);

          if (selNode != null)
          {
            // Set the selected node.
            m_treeView.SelectNode(selNode, false);
            return;
          }
        }
      }
      else
      {
        if (0 == targetNode.Nodes.Count)
        {
          // Add a placeholder node.
          AddPlaceholderTreeNode(targetNode);
        }

        targetNode.Expand();
        if (item != null)
        {
          string pathToExpand = string.Empty;

          if (item is PnPProjectDrawing)
            pathToExpand = ProjectDwgItemPathForTreeNode(item as PnPProjectDrawing);
          else if (item is PnPProjectFolder)
            pathToExpand = (item as PnPProjectFolder).Name;
          else if (item is PnPProjectMiscItem)
            pathToExpand = (item as PnPProjectMiscItem).AbsoluteFileName;

          TreeNode[] nodes = targetNode.Nodes.Find(pathToExpand.ToLower(), false);
          if (nodes != null && 0 < nodes.Length)
          {
            m_treeView.SelectNode(nodes[0], false);
          }
        }
      }
    }

    internal static string ProjectDwgItemPathForTreeNode(PnPProjectFile iFile)
    {
      if (iFile == null)
        return string.Empty;

      DocumentServer d;
      if (IsProjectVaultBased(out d))
      {
        return d.LocalResolvedFilePath(iFile);
      }


      string itemPath = iFile.RelativeFileName.Trim();
      if (string.IsNullOrEmpty(itemPath))
      {
        itemPath = iFile.AbsoluteFileName.Trim();
        if (string.IsNullOrEmpty(itemPath))
        {
          itemPath = iFile.UniversalFileName.Trim();
        }
      }

      if (string.IsNullOrEmpty(itemPath))
      {
        itemPath = iFile.Name.Trim();
      }

      return itemPath;
    }

    internal static void AddPlaceholderTreeNode(TreeNode oNode)
    {
      TreeNode dummyNode = new TreeNode("Dummy");
      SetTreeNodeExtendedProperty(dummyNode, "type", "$$Dummy");
      oNode.Nodes.Add(dummyNode);
    }

    internal static bool IsPlaceholderNode(TreeNode oNode)
    {
      return (string.CompareOrdinal(GetTreeNodeExtendedProperty(oNode, "type"), "$$Dummy") == 0);
    }

    protected virtual TreeNode MakeDrawingTreeNode(PnPProjectDrawing idwg, String sProjectPartType)
    {
      return MakeDrawingTreeNodeInternal(idwg, sProjectPartType);
    }

    protected static TreeNode MakeDrawingTreeNodeInternal(PnPProjectDrawing idwg, String sProjectPartType)
    {
      return CreateDrawingTreeNode(idwg, sProjectPartType);
    }

    internal static TreeNode CreateDrawingTreeNode(PnPProjectDrawing idwg, String sProjectPartType)
    {
      string itemPath = ProjectDwgItemPathForTreeNode(idwg);
      string fileLocation = string.Empty;

      if (!string.IsNullOrEmpty(itemPath))
        fileLocation = System.IO.Path.GetDirectoryName(itemPath);
      string dwgName = System.IO.Path.GetFileNameWithoutExtension(itemPath);
      TreeNode oNode = new TreeNode(dwgName);
      SetTreeNodeExtendedProperty(oNode, "type", "$$File");
      SetTreeNodeExtendedProperty(oNode, "id", idwg.Guid);
      SetTreeNodeExtendedProperty(oNode, "Status", "Accessible");
      SetTreeNodeExtendedProperty(oNode, "projectPartType", sProjectPartType);
      SetTreeNodeExtendedProperty(oNode, "fileName", itemPath);
      SetTreeNodeExtendedProperty(oNode, "Location", fileLocation);
      SetTreeNodeExtendedProperty(oNode, "resolve", "1");
      SetTreeNodeExtendedProperty(oNode, "rid", idwg.Id);
      SetTreeNodeExtendedProperty(oNode, "orderKey", string.Format( "1{0}", dwgName.ToLower()));
      oNode.Name = itemPath.ToLower();
      return oNode;
    }

    internal static TreeNode MakeFolderTreeNode(PnPProjectFolder ifolder, String sProjectPartType)
    {
      TreeNode oNode = new TreeNode(ifolder.Name);
      string folderName = ifolder.Name.ToLower();
      SetTreeNodeExtendedProperty(oNode, "type", "$$Folder");
      SetTreeNodeExtendedProperty(oNode, "id", ifolder.Guid);
      SetTreeNodeExtendedProperty(oNode, "folder", ifolder.Name);
      SetTreeNodeExtendedProperty(oNode, "resolve", "1");
      SetTreeNodeExtendedProperty(oNode, "template", ifolder.TemplateFile);
      SetTreeNodeExtendedProperty(oNode, "templateRelative", ifolder.TemplateRelativePath);
      SetTreeNodeExtendedProperty(oNode, "PromptForTemplate", ifolder.PromptForTemplate);
      SetTreeNodeExtendedProperty(oNode, "ProjectPartType", sProjectPartType);
      SetTreeNodeExtendedProperty(oNode, "refresh", "1"); // Flags an items that need refreshing
      SetTreeNodeExtendedProperty(oNode, "rid", ifolder.Id);
      oNode.ImageKey = oNode.SelectedImageKey = "folder_closed_node";
      SetTreeNodeExtendedProperty(oNode, "orderKey", string.Format( "0{0}", folderName));
      oNode.Name = folderName;
      return oNode;
    }

    internal static TreeNode MakeMiscItemTreeNode(PnPProjectMiscItem miscFile, String sProjectPartType)
    {
      string itemPath = ProjectDwgItemPathForTreeNode(miscFile);
      string fName = System.IO.Path.GetFileName(itemPath).Trim();
      string fileLocation = string.Empty;
      if (!string.IsNullOrEmpty(itemPath))
      {
        fileLocation = System.IO.Path.GetDirectoryName(itemPath);
      }
      TreeNode oNode = new TreeNode(fName);
      SetTreeNodeExtendedProperty(oNode, "type", "$$File");
      SetTreeNodeExtendedProperty(oNode, "id", miscFile.Guid);
      SetTreeNodeExtendedProperty(oNode, "Title", fName);
      SetTreeNodeExtendedProperty(oNode, "fileName", itemPath);
      SetTreeNodeExtendedProperty(oNode, "Location", fileLocation);
      SetTreeNodeExtendedProperty(oNode, "projectPartType", sProjectPartType);
      SetTreeNodeExtendedProperty(oNode, "rid", miscFile.Id);
      SetTreeNodeExtendedProperty(oNode, "resolve", "1"); // Resolve files by default
      SetTreeNodeExtendedProperty(oNode, "orderKey", string.Format( "2{0}", fName.ToLower()));
      oNode.Name = itemPath.Trim().ToLower();
      return oNode;
    }

    internal static TreeNode MakeSpecItemTreeNode(PnPProjectSpecItem specFile, String sProjectPartType)
    {
      string itemPath = ProjectDwgItemPathForTreeNode(specFile);
      string specName = specFile.SpecName;
      string fileLocation = string.Empty;
      if (!string.IsNullOrEmpty(itemPath))
      {
        fileLocation = System.IO.Path.GetDirectoryName(itemPath);
      }
      TreeNode oNode = new TreeNode(specName);
      SetTreeNodeExtendedProperty(oNode, "type", "$$File");
      SetTreeNodeExtendedProperty(oNode, "id", specFile.Guid);
      SetTreeNodeExtendedProperty(oNode, "Title", specName);
      SetTreeNodeExtendedProperty(oNode, "fileName", itemPath);
      SetTreeNodeExtendedProperty(oNode, "Location", fileLocation);
      SetTreeNodeExtendedProperty(oNode, "projectPartType", sProjectPartType);
      SetTreeNodeExtendedProperty(oNode, "rid", specFile.Id);
      SetTreeNodeExtendedProperty(oNode, "resolve", "1"); // Resolve files by default
      SetTreeNodeExtendedProperty(oNode, "orderKey", string.Format("2{0}", specName.ToLower()));
      oNode.Name = itemPath.Trim().ToLower();
      return oNode;
    }

    internal static TreeNode AddProjectItemTreeNode(
      PnPProjectItem item, 
      TreeNode root,
      ref Boolean bProjectHasDrawings,
      ref Boolean bProjectHasPnidDrawings,
      ref Boolean bProjectHasPipingDrawings 
     )
    {
      if (item == null)
        return null;

      // Part Type.
      string sProjectPartType = GetProjectPartTypeFromNode(root);

      TreeNode newNode = null;
      if (item.ItemType == PnPProjectItemType.Drawing)
      {
        newNode = MakeDrawingTreeNodeInternal((PnPProjectDrawing)item, sProjectPartType);
        root.Nodes.Add(newNode);
        bProjectHasDrawings = true;
        if (String.Compare(sProjectPartType, "PnId", StringComparison.OrdinalIgnoreCase) == 0)
        {
          bProjectHasPnidDrawings = true;
        }
        else if (String.Compare(sProjectPartType, "Piping", StringComparison.OrdinalIgnoreCase) == 0)
        {
          bProjectHasPipingDrawings = true;
        }
      }
      else if (item.ItemType == PnPProjectItemType.Folder)
      {
        newNode = MakeFolderTreeNode((PnPProjectFolder)item, sProjectPartType);
        root.Nodes.Add(newNode);
        // Add a dummy node.
        AddPlaceholderTreeNode(newNode);
      }
      else if (item.ItemType == PnPProjectItemType.DbLink)
      {
        newNode = MakeMiscItemTreeNode((PnPProjectMiscItem)item, sProjectPartType);
        root.Nodes.Add(newNode);
      }
      else if (item.ItemType == PnPProjectItemType.SpecItem)
      {
        newNode = MakeSpecItemTreeNode((PnPProjectSpecItem)(item as PnPProjectSpecItem), sProjectPartType);
        root.Nodes.Add(newNode);
      }

      return newNode;
    }

    internal TreeNode AddProjectItemTreeNode(PnPProjectItem item, TreeNode root)
    {
      return AddProjectItemTreeNode(item, root, this);
    }

    protected internal static TreeNode AddProjectItemTreeNode(
      PnPProjectItem item, 
      TreeNode root, 
      PrjMgrBaseUsrCtrl projBase = default(PrjMgrBaseUsrCtrl)
     )
    {
      if (item == null || root == null)
        return null;

      // Part Type.
      string sProjectPartType = GetProjectPartTypeFromNode(root);

      TreeNode newNode = null;
      if (item.ItemType == PnPProjectItemType.Drawing)
      {
        PnPProjectDrawing drawIFile = (PnPProjectDrawing)item;
        if (projBase != null)
        {
          newNode = projBase.MakeDrawingTreeNode(drawIFile, sProjectPartType);
        }
        else
        {
          newNode = MakeDrawingTreeNodeInternal(drawIFile, sProjectPartType);
        }
        root.Nodes.Add(newNode);
        if (projBase != null)
        {
          projBase.m_bProjectHasDrawings = true;
          if (String.Compare(sProjectPartType, "PnId", StringComparison.OrdinalIgnoreCase) == 0)
          {
            projBase.m_bProjectHasPnidDrawings = true;
          }
          else if (String.Compare(sProjectPartType, "Piping", StringComparison.OrdinalIgnoreCase) == 0)
          {
            projBase.m_bProjectHasPipingDrawings = true;
          }
        }
      }
      else if (item.ItemType == PnPProjectItemType.Folder)
      {
        newNode = MakeFolderTreeNode((PnPProjectFolder)item, sProjectPartType);
        root.Nodes.Add(newNode);
        // Add a dummy node.
        AddPlaceholderTreeNode(newNode);
      }
      else if (item.ItemType == PnPProjectItemType.DbLink)
      {
        newNode = MakeMiscItemTreeNode((PnPProjectMiscItem)item, sProjectPartType);
        root.Nodes.Add(newNode);
      }
      else if (item.ItemType == PnPProjectItemType.SpecItem)
      {
        newNode = MakeSpecItemTreeNode((PnPProjectSpecItem)(item as PnPProjectSpecItem), sProjectPartType);
        root.Nodes.Add(newNode);
      }

      return newNode;
    }

    private static TreeNode FindProjectItemTreeNode(PnPProjectItem item, TreeNode targetNode)
    {
      TreeNode result = null;
      string treeNodeKey = string.Empty;
      if (item.ItemType == PnPProjectItemType.Drawing)
      {
        treeNodeKey = ProjectDwgItemPathForTreeNode((PnPProjectDrawing)item).ToLower();
      }
      else if (item.ItemType == PnPProjectItemType.Folder)
      {
        treeNodeKey = ((PnPProjectFolder)item).Name.ToLower();
      }
      else if (item.ItemType == PnPProjectItemType.DbLink)
      {
        treeNodeKey = ProjectDwgItemPathForTreeNode((PnPProjectMiscItem)item).ToLower();
      }
      else if (item.ItemType == PnPProjectItemType.SpecItem)
      {
        treeNodeKey = ProjectDwgItemPathForTreeNode((PnPProjectSpecItem)item).ToLower();
      }

      TreeNode[] nodes = targetNode.Nodes.Find(treeNodeKey, false);
      if (nodes != null && 0 < nodes.Length)
      {
        result = nodes[0];
      }

      return result;
    }

    internal static void UpdateProjectPartIconInTreeView(TreeNode oNode)
    {
      try
      {
        DocumentServer docServer;
        if (IsProjectVaultBased(out docServer))
        {
          if ( docServer.SignedIn )
          {
            if(!Commands.IsCloudService(docServer.Name))
            {
              string sProjectPartType = GetTreeNodeExtendedProperty(oNode, "ProjectPartType");
              Project ProjPart = PlantApplication.CurrentProject.ProjectParts[sProjectPartType];

              DocFolder docFolder = docServer.GetDocFolder(ProjPart.ProjectDwgDirectoryRelative);

              if (docFolder.IsLocked)
              {
                // Lock fVault icon in front of node
                SetTreeNodeExtendedProperty(oNode, VaultFileStatusProperty, VaultFileStatus.Locked.ToString());
              }
              else
              {
                // Remove lock fVault icon from node
                RemoveTreeNodeExtendedProperty(oNode, VaultFileStatusProperty);
              }
            }
          }
        }
      }
      catch (Exception exc)
      {
              ProjectManagerUI.Utils.AssertOnException(exc,true,false,false);
      }

    }

    internal bool UpdateFileIconInTreeView(string sFileName, TreeNode oNode, bool bFullCheck)
    {
      return UpdateFileIconInTreeView(m_treeView, sFileName, oNode, bFullCheck);
    }

    internal static bool UpdateFileIconInTreeView(
      TreeView treeView, 
      String sFileName, 
      TreeNode oNode, 
      bool bFullCheck)
    {
      if (treeView == null)
        return false;

      // We need to intialize this file here and then call the main method
      DocumentServer docServer; bool bVault = IsProjectVaultBased(out docServer);
      PnPProjectFile iFile = null;
      Project Part = null;
      DocFile docFile = null;

      if (bVault && docServer.SignedIn)
      {
        if (TryGetProjectAndProjectFile(oNode, out Part, out iFile))
        {
          if (iFile != null)
          {
            docFile = docServer.GetDocFile(iFile);
          }
        }
      }

      return UpdateFileIconInTreeView(treeView, sFileName, oNode, docServer, docFile, bFullCheck);
    }
  }
}
