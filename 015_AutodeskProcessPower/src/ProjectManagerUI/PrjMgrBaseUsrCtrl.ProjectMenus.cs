/*
 * Handles the project manager tree's selection and its project, data and folder menu commands.
 * Selecting a node adjusts the placeholder children of folder nodes and enables or disables the
 * drawing, publish and report buttons. The menu handlers read the selected node's type, project
 * part and extended properties such as id and rid to find a project part of the current plant
 * project. They then hand the work to the data grid, the validation commands, queued AutoCAD
 * command strings or folder dialogs. Several handlers store the chosen part in the shared
 * m_curPrjPart field, and most send exceptions to Utils.AssertOnException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;

using System.IO;
using System.Windows;
using System.Windows.Interop;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Rtns = Autodesk.AutoCAD.Runtime;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPPrjServerMgd;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.PnIDReportEngine;
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.PnPLogger;
using Autodesk.ProcessPower.PlantDataExchange;

using Autodesk.ProcessPower.PnPProjectManagerDataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPCommandSessionTracker;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.DataObjects.Synchronization;

using Autodesk.ProcessPower.ValidationObjects;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.DataGrid;
using Autodesk.ProcessPower.ProjectDataContainer;
using Autodesk.ProcessPower.ProjectManager.Customizations;

using ProjectManager.CommonUI.Progress;
using ProjectManager.CommonUI.PromotedProperties;

using Autodesk.ProcessPower.ProjectManager.Localization;
using Autodesk.ProcessPower.ProjectManager.PnPProjectManagerGUIServices;


namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public abstract partial class PrjMgrBaseUsrCtrl : UserControl
    {
        #region Events

        /// <summary>
        /// Runs two separate try blocks. The first keeps the expand glyph of an unexpanded folder
        /// or documents-root node in line with its content. The second decides which toolbar
        /// buttons apply to the selection. The re-entry flag is cleared only in the second block's
        /// finally, after both passes have run.
        /// </summary>
        protected virtual void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Preventing the frequent selection of another node while we're processing
            if (m_bProcessingAfterSelect)
                return;
            // The flag is set before any work, so any selection event raised while this handler
            // runs returns at once.
            m_bProcessingAfterSelect = true;

            try{
	            TreeNode node = e.Node;
	            string sNodeType = String.Empty;
	            // With no node, sNodeType stays empty, so none of the folder or documents-root
	            // branches below match.
	            if (null != node)
		            sNodeType = GetTypeFromNode(node);

		        // The file count of the current selection feeds both the bottom panel and the test
		        // below that decides whether the node may keep child nodes.
		        int filesCount = GetFilesCount(m_treeView.SelectedNode);
		        UpdateBottomPanel(ActivePanelIndex, filesCount);

	            //For project manger, folder node and document node
				if (null != node && !node.IsExpanded){
		            // Only folder and documents-root nodes get placeholder handling; other node
		            // types keep their children as they are.
		            if ((string.CompareOrdinal(sNodeType, "$$Folder") == 0) || IsDocumentsRoot(node) ) {
			            // If the folder is empty, we need to remove the child node in order for
			            // the tree to collapse
			            if( filesCount == 0 ){
				            // With no files, the node keeps its children only if the project data
				            // has a sub-folder under it. A rid above zero scans that folder's
				            // children; otherwise the part's root items are scanned. For example,
				            // a missing rid gives -1, so the root item list is checked.
				            bool bHasFolders = false;
				            int rid = GetTreeNodeExtendedPropertyAsInt32(node, "rid", -1);
				            string pptype = GetProjectPartTypeFromNode(node);
				            // The part is looked up by the type string taken from the node. A null
				            // part leaves bHasFolders false, so the children are cleared.
				            Project curProjectPart = PlantInstance.PlantApplication.CurrentProject.ProjectParts[pptype];
				            if( null != curProjectPart ){
					            List<PnPProjectItem> itemList = null;
					            if( rid > 0 ){
						            PnPProjectFolder parentFolder = curProjectPart.GetFolder(rid);
						            if (null != parentFolder)
							            itemList = parentFolder.Children;
					            } else
                                    itemList = curProjectPart.ProjectItems;//Get the root items
					            if (null != itemList ){
						            foreach (PnPProjectItem oPrjItem in itemList){
							            if( oPrjItem is PnPProjectFolder ){
								            bHasFolders = true;
								            break;
							            }
						            }
					            }
				            }
				            // Removing every child takes away the expand glyph, so an empty folder
				            // shows as a leaf.
				            if( !bHasFolders ){
                                 node.Nodes.Clear(); //reset the child node
				            }
			            }
			            else if( (0 == node.Nodes.Count) && !m_bSearching ){
                                // A folder that has files but no child nodes gets a placeholder so
                                // that it can be expanded. This is skipped while a search is
                                // running.
                                AddPlaceholderTreeNode(node); //add the childnode
			            }
		            }
	            }
	        }catch(System.Exception exp){
                        // Errors in the glyph pass are reported here, and the button pass below
                        // still runs.
                        Utils.AssertOnException(exp , true ,false ,false);
                    }
		    
			
	        // Second pass: a file node counts as a drawing when its extension is .dwg in any
	        // letter case. Any other node counts when HasDrawingFile finds a drawing under it.
	        try{
	            TreeNode node = e.Node;
	            bool hwDrawing = false;
	            bool miscDrwing = false;
		        bool orthoDrwing = false;

	            if (null != node)
	            {
		            if( GetTypeFromNode(node) == "$$File" ){
			            if( string.Compare( GetTreeNodeFileExtension( node ), ".dwg", StringComparison.OrdinalIgnoreCase) == 0 )
				            hwDrawing = true;
		            }
		            else
			            hwDrawing = HasDrawingFile( node );

		            // Placement under Misc or ortho drawings is worked out for every node type and
		            // narrows the button state below.
		            miscDrwing = isUnderMiscFiles( node );
		            orthoDrwing = isUnderOrthoDwgs( node );

		            if( miscDrwing )//If it is under Misc folder, disable validation explicitly, while still validate drawings under this folder.
			            hwDrawing = false;
	            }

	            // The whole button collection follows hwDrawing. Publish and Report are switched
	            // on here only when the collection is enabled; otherwise they keep their earlier
	            // state.
	            m_ButtonCollection.Enabled = hwDrawing;

	            if( m_ButtonCollection.Enabled ){
		            m_DropDownBtn_Publish.Enabled = m_DropDownBtn_Report.Enabled = true;
	            }

	            // For example, a .dwg under the ortho drawings leaves the collection and Publish
	            // enabled but Report disabled. A drawing under Misc never gets here, because
	            // hwDrawing was forced to false.
	            if( m_ButtonCollection.Enabled && (miscDrwing|orthoDrwing) ){
		            m_DropDownBtn_Report.Enabled = false;//For misc drawing, disable reporting, while still allow the other operations
	            }
	        }catch(System.Exception exp){
                Utils.AssertOnException(exp , true ,false ,false);
            }
            finally{
                m_bProcessingAfterSelect = false;
            }
        }

        /// <summary>
        /// Empty bodies: nothing happens unless a derived class overrides these virtual handlers.
        /// </summary>
        protected internal virtual void closeProject_MenuItem_Click(object sender, EventArgs e) { }
        protected internal virtual void archive_MenuItem_Click(object sender, EventArgs e) { }

        /// <summary>
        /// Walks every part of the current project and calls PnPProjectUtils.UpdatePPHint for each
        /// of its drawings. The first part that is not loaded shows a load error naming
        /// m_sPlantPrjXmlFileName and ends the whole loop. Parts before it have already been
        /// updated, and parts after it are not processed.
        /// </summary>
        protected internal virtual void resaveAllProjectDrawings_MenuItem_Click(object sender, EventArgs e)
        {

            foreach (Project prjUnit in PlantInstance.PlantApplication.CurrentProject.ProjectParts)
            {
                if (null != prjUnit)
                {
                    if (prjUnit.Isloaded() == false)
                    {
                        System.Windows.Forms.MessageBox.Show(this, LocalResources.IDS_ERR_LOAD_PROJECT + "\n"
                            + m_sPlantPrjXmlFileName,
                            LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);

                        return;
                    }
                    List<PnPProjectDrawing> vDrawings = prjUnit.GetPnPDrawingFiles();
                    if (null != vDrawings)
                    {
                        foreach (PnPProjectDrawing drw in vDrawings)
                        {
                            PnPProjectUtils.UpdatePPHint(prjUnit, drw);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Runs AUDITPROJECT by queuing it on the AutoCAD command line of the active document. When
        /// no document is active, a new one is added first so the command has somewhere to run.
        /// </summary>
        protected internal virtual void auditProject_MenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Execute the AUDITPROJECT command
                // Assume one AcadDocument for now - the one which has Focus
                Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                if (acDoc == null)
                {
                    acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add("");
                }
                else
                {
                    // lets clean the command line first
                    if (!acDoc.Editor.IsQuiescent)
                    {
                        // Sent only when the editor is not quiescent, to clear a pending command
                        // before the audit string is queued.
                        acDoc.SendStringToExecute("\x03\x03", true, false, false);
                    }
                }

                // The trailing newline submits the command. The underscore and dot prefix is
                // AutoCAD's form for the global, non-redefined command name.
                acDoc.SendStringToExecute("_.AUDITPROJECT\n", true, false, true);
                
                
                return;
            }
            catch (System.Exception exp)
            {
                Utils.AssertOnException(exp, true, false, false);
            }
        }

        /// <summary>
        /// Same sequence as auditProject_MenuItem_Click, but queues PLANTAUDITDATABASE.
        /// </summary>
        protected internal virtual void auditDatabase_MenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Execute the PlantAuditdatabase command
                // Assume one AcadDocument for now - the one which has Focus
                Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                if (acDoc == null)
                {
                    acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add("");
                }
                else
                {
                    // lets clean the command line first
                    if (!acDoc.Editor.IsQuiescent)
                    {
                        acDoc.SendStringToExecute("\x03\x03", true, false, false);
                    }
                }

				acDoc.SendStringToExecute("_.PLANTAUDITDATABASE\n", true, false, true);
				
                return;
            }
            catch (System.Exception exp)
            {
                Utils.AssertOnException(exp, true, false, false);
            }
        }
        /// <summary>
        /// Same sequence again, this time queuing COMPRESSPROJECT.
        /// </summary>
        protected internal virtual void compressDatabase_MenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Execute the Compressproject command
                // Assume one AcadDocument for now - the one which has Focus
                Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                if (acDoc == null)
                {
                    acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add("");
                }
                else
                {
                    // lets clean the command line first
                    if (!acDoc.Editor.IsQuiescent)
                    {
                        acDoc.SendStringToExecute("\x03\x03", true, false, false);
                    }
                }

                acDoc.SendStringToExecute("_.COMPRESSPROJECT\n", true, false, true);

                return;
            }
            catch (System.Exception exp)
            {
                Utils.AssertOnException(exp, true, false, false);
            }
        }

        #region Data

        /// <summary>
        /// Opens the export dialog for the PnId part with ExcelManager.ExportControl forced to
        /// SpreadSheet. The earlier export type is saved before the try and restored in finally.
        /// The global setting therefore returns to its old value whether the dialog succeeds,
        /// throws, or the part is missing.
        /// </summary>
        protected internal virtual void exportDataToExcel_MenuItem_Click(object sender, EventArgs e)
        {
            ExcelManager.ExportType eExportBackup = ExcelManager.ExportControl;

	            try{

		        Project prj = PlantInstance.PlantApplication.ProjectPart("PnId");
		        if (null != prj)
		        {
			        ExcelManager.ExportControl = ExcelManager.ExportType.SpreadSheet;
			        AcPpDataGrid.ShowExportDataDlg(prj, null, PnPControlType.ePropertyGridType, null);
		        }
		        }catch(System.Exception exp)
                    {
                        Utils.AssertOnException(exp , true ,false ,false);

                    }finally{
			        ExcelManager.ExportControl = eExportBackup;//Restore
		        }
		    }

            protected internal virtual void importDataFromExcel_MenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // m_curPrjPart is set to the PnId part only when a tree node is selected. With no
                // selection, whatever part an earlier command left in the field is passed to
                // ImportReports.
                if (null != m_treeView.SelectedNode)
                {
                    m_curPrjPart = PlantInstance.PlantApplication.ProjectPart("PnId");
                }
                AcPpDataGrid.ImportReports(m_curPrjPart);
            }
            catch (System.Exception exp)
            {
                Utils.AssertOnException(exp, true, false, false);
            }
        }
        /// <summary>
        /// Picks the part for the data manager in this order: the selected node's part, then the
        /// active drawing's part, then PnId. For example, with no selection and no open drawing,
        /// pptype becomes PnId.
        /// </summary>
        protected internal virtual void showDataGridToolStripDropDownButton_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode dropDown_Node = m_treeView.SelectedNode;

                string pptype = null;
                if (null != dropDown_Node)
                    pptype = GetProjectPartTypeFromNode(dropDown_Node);

                if (string.IsNullOrEmpty(pptype))
                {
                    Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    if (null != document)
                    {
                        pptype = PnPProjectUtils.GetDocumentProjectPartType(document);
                    }
                    if (string.IsNullOrEmpty(pptype))
                        pptype = "PnId";
                }

                // The comparison ignores case, so a Misc part type in any casing leaves without
                // opening anything.
                if (string.Compare(pptype, "Misc", StringComparison.OrdinalIgnoreCase) == 0)
                    return;//Data Grid does not support Misc files

                // Stored in the shared field, so later handlers see the part last shown. A null
                // part skips opening the grid.
                m_curPrjPart = PlantInstance.PlantApplication.ProjectPart(pptype);
                if (null != m_curPrjPart)
                {
                    AcPpDataGrid.ShowPnPDataManager(m_curPrjPart, "ProjectView");
                }
                return;
            }
            catch (System.Exception exp)
            {
                Utils.AssertOnException(exp, true, false, false);
            }
        }

        /// <summary>
        /// Picks one of three routes by node type. A drawing root node opens ProjectView for its
        /// part. The project root hands off to the toolbar handler and its fallback order. Any
        /// other node opens its drawing and then shows DrawingView.
        /// </summary>
        protected internal virtual void showDataGrid_MenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                //Get the selected node
                TreeNode selNode = m_treeView.SelectedNode;
                if (null != selNode)
                {
                    string pptype = GetProjectPartTypeFromNode(selNode);
                    m_curPrjPart = PlantInstance.PlantApplication.ProjectPart(pptype);

                    string typename = GetTypeFromNode(selNode);
                    if (string.Compare(typename, "$$PnID_Drawings", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(typename, "$$Piping_Drawings", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(typename, "$$Ortho_Drawings", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(typename, "$$ISO_Drawings", StringComparison.OrdinalIgnoreCase) == 0)
                    {//The node is a project datagrid root node
                        AcPpDataGrid.ShowPnPDataManager(m_curPrjPart, "ProjectView");
                    }
                    else if (string.Compare(typename, "$$ProjectMgr", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        showDataGridToolStripDropDownButton_Click(sender, e);//Open the project alone
                    }
                    else
                    {//Not root node, only open the corresponding drawing to view
                        // OpenDrawing gets the node's fileName and id properties and the node
                        // itself. It runs before ShowPnPDataManager, so the open request comes
                        // before the grid is shown.
                        OpenDrawing( GetTreeNodeExtendedProperty( selNode, "fileName" ), false, false, GetTreeNodeExtendedProperty( selNode, "id" ), selNode );
                        AcPpDataGrid.ShowPnPDataManager(m_curPrjPart, "DrawingView");
                    }
                }
            }
            catch (System.Exception exp)
            {
                Utils.AssertOnException(exp, true, false, false);
            }
        }

        /// <summary>
        /// Each validation handler first ends running Plant commands through StopCommandInProgress,
        /// then calls the matching ValidateCommands entry point.
        /// </summary>
        protected internal virtual void validateSummary_MenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                StopCommandInProgress(); //End all Plant document level command		

                ValidateCommands.ValidateSummaryReport();
            }
            catch (System.Exception exp)
            {
                Utils.AssertOnException(exp, true, false, false);
            }
        }

        /// <summary>
        /// The checks run in a set order. A missing selection list returns silently. A vault-based
        /// project then lets the user cancel. Only after that is an empty selection reported. The
        /// project root validates the whole project; any other selection validates only the
        /// drawings collected from the nodes. The tree is refreshed after either branch.
        /// </summary>
        protected internal virtual void validate_MenuItem_Click(object sender, EventArgs e)
        {
            // SelectedNodes is cast with as, so a collection of any other type is treated like no
            // selection.
            ArrayList nodes = m_treeView.SelectedNodes as ArrayList;
            if (null == nodes)
                return;

            //if the validate command is from the project manager and the project is vault based, checkout the needed files
            if ( IsProjectVaultBased() && TaskDialogs.TaskDialogResult.Cancel == TaskDialogs.ShowBeforeValidateVaultProjectDlg( this ) ) {
                return;
            }

            if (nodes.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(LocalResources.IDS_ERR_NO_NODES_SELECTED);
                return;
            }

            try
            {
                if (Project_RootNode_Selected())
                {
                    StopCommandInProgress(); //End all Plant document level command	

                    ValidateCommands.ValidateCommand();
                }
                else
                {
                    // A null or empty collection skips validation, but the tree is still
                    // refreshed.
                    StringCollection docsToValidate = CollectDrawingsForValidation(nodes);

                    if (null != docsToValidate && docsToValidate.Count > 0)
                    {
                        ValidationUtils.ValidateWithSummary(docsToValidate, false);
                    }
                }

                RefreshProjectManager(true);

            }
            catch (System.Exception exp)
            {
                Utils.AssertOnException(exp, true, false, false);
            }
        }

        protected internal virtual void validateSettingsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                StopCommandInProgress(); //End all Plant document level command	

                ValidateCommands.ValSettingsCommand();
            }
            catch (System.Exception exp)
            {
                Utils.AssertOnException(exp, true, false, false);
            }
        }

        /// <summary>
        /// When no documents are open, one is added first. The active document then supplies the
        /// part type, with PnId as the fallback, and the data manager opens in ReportView.
        /// Exceptions are not caught in this handler.
        /// </summary>
        protected internal virtual void reports_MenuItem_Click(object sender, EventArgs e)
        {
            DocumentCollection acDocMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            if (acDocMgr.Count == 0)
            {
                acDocMgr.Add("");
            }
            
            string pptype = null;
            Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null != document)
            {
                pptype = PnPProjectUtils.GetDocumentProjectPartType(document);
            }
            if (string.IsNullOrEmpty(pptype))
                pptype = "PnId";

            m_curPrjPart = PlantInstance.PlantApplication.ProjectPart(pptype);
            AcPpDataGrid.ShowPnPDataManager(m_curPrjPart, "ReportView");
        }


        /// <summary>
        /// Publishing is handed to timerPublish instead of running inside the click. The timer is
        /// not started while IsAcadBusy reports AutoCAD as busy, and any exception here is ignored.
        /// </summary>
        protected internal virtual void m_MenuItemPublishBox_Click(object sender, EventArgs e)
        {
            try
            {
                bool isAcadBusy = IsAcadBusy(true, this);
		        if (isAcadBusy)
			        return;

                timerPublish.Enabled = true;
		        timerPublish.Start();
			
	        }
	        catch{
	        }
          }



        protected internal virtual void m_MenuItemExportToACAD_Click(object sender, System.EventArgs e)
        {
            try{

              // StopCommandInProgress returns the document it worked on. The export command is
              // queued only when that document is not null.
              Document doc  =  StopCommandInProgress(); //End all Plant document level command	
              if(doc !=null)
                doc.SendStringToExecute("_.EXPORTTOAUTOCAD\n", true, false, false);
        }catch(System.Exception exp){
                Utils.AssertOnException(exp , true ,false ,false);
            }
        }

        #endregion Data

        #endregion Events

        #region Project Folder

        /// <summary>
        /// Creates a sub-folder under the selected project root, drawing root or folder. The node
        /// type decides the part; a missing Misc part is created on demand. A folder node also
        /// supplies its own path as the default location. The node's id property goes to the dialog
        /// as the parent guid, and the new folder is selected after OK.
        /// </summary>
        protected internal virtual void newFolder_MenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                //Get the selected node
                TreeNode tnode = m_treeView.SelectedNode;
                string sType = GetTypeFromNode(tnode);
				string pptype = GetProjectPartTypeFromNode(tnode);
                
				string sGuid = string.Empty, sFolder = string.Empty;
                if (sType == "$$File")
                    return;//Not applicable to file node

                if (sType == "$$ProjectMgr")
                    sGuid = string.Empty;
                else if (sType == "$$PnID_Drawings" || sType == "$$Piping_Drawings" || sType == "$$ISO_Drawings" || sType == "$$Ortho_Drawings" || sType == "$$Misc_Files" || sType == "$$Folder" )
                {
                    sGuid = string.Empty;
					
					m_curPrjPart = PlantInstance.PlantApplication.ProjectPart(pptype);
					
					if( (null == m_curPrjPart) && (pptype == "Misc"))
					{
						// Misc is the only part created here when it is absent. If creating it
						// fails, the command stops.
						if( !CreateProjectPart(ProjectPartType.eMisc, true) )
							return;
						m_curPrjPart = PlantInstance.PlantApplication.ProjectPart("Misc");
					}
					if( sType == "$$Folder")
					{
						string sVal = GetTreeNodeExtendedProperty(tnode, "folder");
						if( !string.IsNullOrEmpty(sVal) )
							sFolder = sVal;
					}
				}
                //Get the sofware GUID
                    sGuid = GetTreeNodeExtendedProperty(tnode, "id");

                    PlantProject owner = m_curPrjPart.OwnerPlantProject;
                    // A vault-based project needs login, create permission and a sync check of the
                    // target folder before the dialog opens. Any failed step ends the command.
                    if( DocumentServerUtils.IsVaultBasedProject( owner )){
                        //Multi-user task. require log in
                        if( !DocumentServerUtils.LogInRequired( owner.DocumentService) )
                            return;

                        if( !owner.DocumentService.HasPermissionTo( AccessPermission.eCreateData ) ){
                            TaskDialogs.CannotCreateFolderDlg( this );
                            return;
                        }

                        //Get the rid of folder to create sub-folder
                        int folderRid = GetTreeNodeExtendedPropertyAsInt32( tnode, "rid", -1 );
                        if( !DocumentServerUtils.CheckSyncBeforeFolderCommand( m_curPrjPart, folderRid, -1/*for creating sub-folder,don't need parent rid*/ ) )
                            return;
                    }

                    //Execute the ProjectFolderProperties dialog
                    using (frmProjectFolderProperties frmPnPProperty = new frmProjectFolderProperties(string.Empty,
                        sGuid, m_curPrjPart))
                    {
                        // The dialog defaults to the part's template file, and to the selected
                        // folder's path or else the part's drawing directory.
                        frmPnPProperty.Template = m_curPrjPart.DwtTemplateFile;
                        if (string.IsNullOrEmpty(sFolder))
                        {
                            frmPnPProperty.FolderLocation = m_curPrjPart.ProjectDwgDirectory;
                        }
                        else
                        {
                            frmPnPProperty.FolderLocation = sFolder;
                        }
                        if (DialogResult.OK == Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this, frmPnPProperty))
                        {
                            SelectSingleProjectItem(m_curPrjPart, frmPnPProperty.Guid, tnode);//Ensure the folder node selected
                        }
                    }
                }catch(System.Exception exp){				            			
				            Utils.AssertOnException(exp , true ,false ,false);
			            }
		            }

        /// <summary>
        /// Renames folder nodes only. For a vault-based project the user must log in, the folder
        /// and its parent must pass the sync check, and no file under the folder may be checked
        /// out. RenameFolderNode then does the rename itself.
        /// </summary>
        protected internal virtual void renameFolder_MenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode folderNode = m_treeView.SelectedNode;
                if (GetTypeFromNode(folderNode) != "$$Folder")
                {
                    return;
                }

                Project owningProject = PlantInstance.PlantApplication.ProjectPart(GetProjectPartTypeFromNode(folderNode));
                PlantProject owner = owningProject.OwnerPlantProject;

                // ProjectVault Server
                if ((DocumentServerUtils.IsVaultBasedProject(owner)))
                {
                    if (!DocumentServerUtils.LogInRequired(owner.DocumentService))
                    {
                        return;
                    }
                    //Get the rid of folder and parent folder to rename
                    int folderRid = GetTreeNodeExtendedPropertyAsInt32( folderNode, "rid", -1 );
                    int parentFolderRid = GetTreeNodeExtendedPropertyAsInt32( folderNode.Parent, "rid", -1 );
                    if (!DocumentServerUtils.CheckSyncBeforeFolderCommand( owningProject, folderRid, parentFolderRid ) )
                    {
                        return;
                    }
                    if ( DocumentServerUtils.IsAnyFileCheckedOutUnderFolder( "Vault_FolderRename", folderNode, owningProject, true, true ) ) {
                        return;
                    }
                }

                RenameFolderNode(folderNode);
            }
            catch (System.Exception exp)
            {
                Utils.AssertOnException(exp, true, false, false);
            }
        }

        /// <summary>
        /// Asks for the new name in the rename dialog, filled in with the node's trimmed text, then
        /// renames the project folder found by the node's rid. On success the old node is removed,
        /// and SelectSingleProjectItem is asked to select the item with the same id under the
        /// parent.
        /// </summary>
        protected virtual void RenameFolderNode(TreeNode folderNode)
        {
            TreeNode tnode = folderNode;
            if (GetTypeFromNode(tnode) != "$$Folder")
            {
                return;
            }

            string fileName = string.Empty;
            //Open the renamefolder dialog
            using (frmRenameDrawing frmRenameFolder = new frmRenameDrawing(folderNode.Text.Trim(),
            RenameType.eRenameFolder))
            {
                // The AutoCAD application icon is set on the dialog only when one is available.
                System.Drawing.Icon ico = Autodesk.AutoCAD.Windows.Visuals.ApplicationIcon;
                if (null != ico)
                    frmRenameFolder.Icon = ico;
                if (DialogResult.OK == frmRenameFolder.ShowDialog(this))
                    fileName = frmRenameFolder.FileName;
                else
                    return;
            }

            string sGuid = GetTreeNodeExtendedProperty( tnode, "id" );
            int folderRid = GetTreeNodeExtendedPropertyAsInt32( tnode, "rid", -1 );

            // A rid of zero or less, including the -1 default for a missing property, cannot name
            // a project folder, so the entered name is dropped.
            if (folderRid <= 0)
            {
                return;
            }

            Project oProject = PlantInstance.PlantApplication.ProjectPart(GetProjectPartTypeFromNode(tnode));
            if (null == oProject)
            {
                System.Windows.Forms.MessageBox.Show(this, LocalResources.IDS_ERR_LOAD_PROJECT + "\n"
                    + m_sPlantPrjXmlFileName,
                    LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            PnPProjectFolder oPrjFolder = oProject.GetFolder(folderRid);
            if (null == oPrjFolder)
                return;

            // If RenameFolder returns false, the tree is left untouched.
            if (false == RenameFolder(oPrjFolder, fileName))
            {
                return;
            }

            TreeNode parentNode = tnode.Parent;
            parentNode.Nodes.Remove(tnode);
            SelectSingleProjectItem(oProject, sGuid, parentNode);
        }

        /// <summary>
        /// Deletes the selected folder. In a vault-based project, every file under the folder at
        /// any depth is checked out, then the folder item is removed while a progress dialog shows.
        /// In a local project, drawings on disk that cannot be opened for writing are listed and
        /// the user may cancel. The folder is then removed from the project and the project's write
        /// time is updated. Afterwards the parent node is refreshed and selected.
        /// </summary>
        protected internal virtual void removeFolder_MenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode tnode = m_treeView.SelectedNode;
                if (GetTypeFromNode(tnode) != "$$Folder")
                    return;

                //Get the rid of folder and parent folder to remove
                int folderRid = GetTreeNodeExtendedPropertyAsInt32( tnode, "rid", -1 );
                // The parent is kept before removal because the end of the method refreshes and
                // reselects it.
                TreeNode parentNode = tnode.Parent;
                int parentFolderRid = GetTreeNodeExtendedPropertyAsInt32( parentNode, "rid", -1 );

                Project owningProject = PlantInstance.PlantApplication.ProjectPart(GetProjectPartTypeFromNode(tnode));
                PlantProject owner = owningProject.OwnerPlantProject;

                // Worked out once; it chooses both the checks before removal and the removal path.
                bool bVault = DocumentServerUtils.IsVaultBasedProject( owner ); //multi-user task

                if( bVault ){

                    //Multi-user task. require log in
                    if( !DocumentServerUtils.LogInRequired( owner.DocumentService) )
                        return;
                    if( !DocumentServerUtils.CheckSyncBeforeFolderCommand( owningProject, folderRid, parentFolderRid) )
                        return;	
                    if ( DocumentServerUtils.IsAnyFileCheckedOutUnderFolder( "Vault_FolderDelete", tnode, owningProject, true, true ) ) {
                        return;
                    }
                }



                // Looked up by rid. In either branch, a null item or an item that is not a folder
                // removes nothing.
                PnPProjectItem projItem = owningProject.GetProjectItem( folderRid );

                if (bVault)
                {
                    PnPProjectFolder fld = null;

                    if (null != projItem)
                    {
                        fld = projItem as PnPProjectFolder;
                        if (null != fld)
                        {
                            // work on project model
                            frmProgressDialog removeDialog = new frmProgressDialog( owner.DocumentService,
                                                                                    LocalResources.IDS_VAULT_REMOVE_TITLE,
                                                                                    LocalResources.IDS_VAULT_REMOVE_FOLDER_IN_PROGRESS,
                                                                                    2);
                            removeDialog.ShowAsModeless(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                            removeDialog.UpdateProgress(string.Format(LocalResources.IDS_PROGRESS_REMOVE_FORMAT_STRING, projItem.Name));
                            try
                            {
                                // Every file, including those in nested sub-folders, is checked
                                // out before the folder item is removed through the document
                                // service.
                                List<PnPProjectItem> pnpProjectFiles = GetSubPnPProjectFiles( fld ); // these items are PnPProjectFiles!
                                if ( null != pnpProjectFiles && pnpProjectFiles.Count > 0 ) {
                                    foreach ( PnPProjectItem pnpItem in pnpProjectFiles ) {
                                        PnPProjectFile pnpFile = pnpItem as PnPProjectFile;
                                        if ( null != pnpFile ) {
                                            PnPSyncConflicts pnpConflicts = null;
                                            DocumentServerUtils.CheckOutWithCIP( owner.DocumentService, pnpFile, string.Empty, false, null, out pnpConflicts );
                                        }
                                    }
                                }
                                DocumentServerUtils.RemoveProjectItemWithCIP( owner.DocumentService, projItem );
                            }
                            catch (System.Exception exception)
                            {
                                Utils.AssertOnException(exception, true, true, true);
                            }
                            finally
                            {
                                // Closed and disposed in finally, so the modeless progress window
                                // goes away even if a checkout or the removal throws.
                                removeDialog.Close();
                                removeDialog.Dispose();
                            }
                        }
                    }
                }
                else
                {
                    if ( null != projItem ) {
                        PnPProjectFolder pnpFldItem = projItem as PnPProjectFolder;
                        if ( null != pnpFldItem ) {
                            List<string> openedFilesInCurrFolderList =  GetOpenedFiles( pnpFldItem.ResolvedFolderPath );
                            // Shows the list of drawings that cannot be opened for writing.
                            // Removal goes ahead only when ShowModalWindow returns true and the
                            // window's DialogResult is not false.
                            if ( null != openedFilesInCurrFolderList && openedFilesInCurrFolderList.Any() ) {
                            FolderErrorDialog window = new FolderErrorDialog( "Vault_FolderDelete", openedFilesInCurrFolderList, true );
                            if ( (true != Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow( Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, window )) || (false == window.DialogResult) ) {
                                return;
                            }
                        }
                    }
                    }

                    // Removes the folder from the project data, then stamps the project's write
                    // time with the current UTC time.
                    owningProject.RemoveFolder(folderRid);

                    // update the modification date
                    owningProject.SetWriteTimeToCurrentUtc();
                }

                // Collapsing and then expanding a parent that is already open makes the tree
                // rebuild its children without the removed folder.
                if (parentNode.IsExpanded)
                {
                    parentNode.Collapse();
                    parentNode.Expand();
                }
                m_treeView.SelectedNode = parentNode; //re-selecte the parent node
            }
            catch (System.Exception exp)
            {
                Utils.AssertOnException(exp, true, true, IsProjectVaultBased() );
            }
        }
        /// <summary>
        /// Collects every file item below a folder, depth first, going down into sub-folders; items
        /// that are neither files nor folders are skipped. For example, folder A with file f1 and
        /// sub-folder B holding f2 gives [f1, f2]. A null folder or one with no children gives an
        /// empty list, never null.
        /// </summary>
        private List<PnPProjectItem> GetSubPnPProjectFiles( PnPProjectFolder pnpFolder ) {
            List<PnPProjectItem> pnpFilesList = new List<PnPProjectItem>();
            if ( null != pnpFolder && null != pnpFolder.Children && pnpFolder.Children.Count > 0 ) {
                foreach ( PnPProjectItem pnpFolderItem in pnpFolder.Children ) {
                    PnPProjectFile pnpFile = pnpFolderItem as PnPProjectFile;
                    if ( null != pnpFile ) {
                        pnpFilesList.Add( pnpFolderItem );
                        continue;
                    } else {
                        PnPProjectFolder pnpSubFolder = pnpFolderItem as PnPProjectFolder;
                        if ( null != pnpSubFolder ) {
                            List<PnPProjectItem> subFolderProjectItems = GetSubPnPProjectFiles( pnpSubFolder );
                            if ( null != subFolderProjectItems && subFolderProjectItems.Any() ) {
                                pnpFilesList.AddRange( subFolderProjectItems );
                            }
                        }
                    }
                }
            }
            return pnpFilesList;
        }
        /// <summary>
        /// Recursively look for the open files. Can be improved if the project data is used -
        /// compare the local versions to the current revision in the semaphore file
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private List<string> GetOpenedFiles( string path ) {

            // A drawing counts as open when opening it for read and write throws IOException;
            // other exceptions go on to the caller. Only *.dwg files are probed, first in this
            // directory and then in every sub-directory, and names come back without their paths.
            DirectoryInfo dInfo = new DirectoryInfo( path );
            List<string> filesOpenedList = new List<string>();

            foreach ( FileInfo fInfo in dInfo.GetFiles( "*.dwg" ) ) {
                FileStream openedFile = null;
                try {
                    // The open is only a probe; the stream is closed right away in finally.
                    openedFile = fInfo.Open( FileMode.Open, FileAccess.ReadWrite );
                }
                catch ( IOException ) {
                    filesOpenedList.Add( fInfo.Name );
                }
                finally {
                    if ( null != openedFile )
                        openedFile.Close();
                }
            }
            // Every sub-directory is searched the same way, and its locked names are added after
            // those of this directory.
            foreach ( DirectoryInfo di in dInfo.GetDirectories() ) {
                List<string> filesOpenedListFromDir =  GetOpenedFiles( di.FullName );
                if ( null != filesOpenedListFromDir && filesOpenedListFromDir.Any() ) {
                    filesOpenedList.AddRange( filesOpenedListFromDir );
                }
            }

            return filesOpenedList;
        }
        #endregion Project Folder

        #region Data Manager

        /// <summary>
        /// Switches between collapsing and expanding all selected nodes, using the menu item's
        /// current text as the state. While it shows the collapse label, the nodes collapse and the
        /// label changes to expand. Otherwise the nodes expand and the label changes back to
        /// collapse.
        /// </summary>
        protected internal virtual void collapse_MenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.collapseToolStripMenuItem.Text == LocalResources.IDS_COLLAPSE)
                {
                    foreach (TreeNode tNode in m_treeView.SelectedNodes)
                        tNode.Collapse();
                    this.collapseToolStripMenuItem.Text = LocalResources.IDS_EXPAND;
                }
                else
                {
                    foreach (TreeNode tNode in m_treeView.SelectedNodes)
                        tNode.Expand();
                    this.collapseToolStripMenuItem.Text = LocalResources.IDS_COLLAPSE;
                }

            }
            catch (System.Exception exp)
            {
                    Utils.AssertOnException(exp , true ,false ,false);

            }
        }

        #endregion Data Manager
    }
}
