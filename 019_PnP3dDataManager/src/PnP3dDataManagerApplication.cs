/*
 * Extends the plant data manager for 3D piping project parts: it adds two built-in tree modes,
 * builds their area trees and fills the grid with query-backed row sets for the selected node.
 * Mode changes run through ModeBecomingCurrent, which redirects a requested id to a mode that
 * exists, and ModeBecomeCurrent, which calls RefreshView to rebuild the tree and then selects its
 * first root. Selecting that root fires NodeBecomeCurrent, which builds the grid's data source.
 * Every tree node carries a PnP3dTreeNodeData stored under the "3dNodeData" key, and the handlers
 * read node type, class name and row id from it. Grid handlers format values, check edits,
 * recompute weights and queue a part substitution. The substitution passes its pending edit to the
 * PLANTDMSUBSTITUTE command through static fields. IDataManagerExtension.Initialize must run
 * first, because it subscribes all of these handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PnP3dPipeUIUtils;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Exception = System.Exception;
using PnPDataManager = Autodesk.ProcessPower.PnPDataManager;

namespace PnP3dDataManager
{
    /// <summary>
    /// Implements both the data manager extension contract and the host's extension-application
    /// contract. The host-side Initialize and Terminate are empty, so all wiring happens in
    /// IDataManagerExtension.Initialize and is undone in IDataManagerExtension.Terminate.
    /// </summary>
    public class PnP3dDataManagerApplication : IDataManagerExtension, IExtensionApplication
    {
        /// <summary>
        /// Key under which each tree node's PnP3dTreeNodeData is attached with SetData and read
        /// back with GetData. The handlers below return without acting when a node has no data
        /// under this key, so nodes added by other modes are left alone.
        /// </summary>
        const string NodeData3d = "3dNodeData";

        /// <summary>
        /// Column names handled by FormatValue: Size is reformatted only when native-size display
        /// is on, LockedTimestamp is converted from a tick count to local time, and Locked is shown
        /// as localized text.
        /// </summary>
        private const string SizeProp = "Size";
        private const string LockedTimeProp = "LockedTimestamp";
        private const string LockedProp = "Locked";

        /// <summary>
        /// These three statics take effect only when s_bIgnoreProjectModeSetting is true. In that
        /// case IsClassicMode returns s_bClassicMode and HideClassicModes returns
        /// s_bHideClassicModes instead of reading the project's DMViewType variable. No code in
        /// this class assigns them, so the project variable decides.
        /// </summary>
        private static bool s_bHideClassicModes = true;
        private static bool s_bClassicMode = false;
        private static bool s_bIgnoreProjectModeSetting = false;

        /// <summary>
        /// Drawings table name; internal so other types in the assembly can use it. RefreshView
        /// reads its rows with PnPType 'DWG' to build the project tree, and GetAreaDwgId filters it
        /// by Area to find the drawings that share an area.
        /// </summary>
        internal const string DrawingsTable = "PnPDrawings";
        /// <summary>
        /// Table names in the P&amp;ID part's database that PnIdDrawingInfoByTagQuery joins once
        /// that database is attached under the "PnId" name.
        /// </summary>
        private const string DataLinksTable = "PnPDataLinks";
        private const string EquipmentTable = "Equipment";
        private const string FastenersTable = "Fasteners";
        /// <summary>
        /// Table and class names used both as query targets and as data view names. The same names
        /// are passed to ResetNodeColumnOrder in ResetDerivedNodeOrder, so a name used for a grid
        /// view and the name used to reset its column order must stay in step.
        /// </summary>
        private const string EngineeringItemsTable = "EngineeringItems";
        private const string PipeRunComponentTable = "PipeRunComponent";
        private const string LineGroupTable = "P3dLineGroup";
        private const string StructuralTable = "SteelStructure";
        private const string TagRegistryTable = "PnPTagRegistry";
        private const string AreaViewName = "Area";
        private const string AreaProperty = "Area";
        private const string DwgNameProperty = "Dwg Name";
        private const string PnIDProperty = "PnID";
        private const string LineNumberProperty = "Number";
        private const string TagProperty = "Tag";
        private const string ClassNameProperty = "PnPClassName";
        private const string LongDescriptionProperty = "PartSizeLongDesc";
        private const string ScheduleProperty = "Schedule";
        private const string RatingProperty = "Rating";
        private const string StructureLongDescription = "PartSizeLongDesc";
        /// <summary>
        /// Join keys for PnIdDrawingInfoByTagQuery: data links are joined to drawings on DwgId
        /// against the drawing row's PnPID, and tags are joined to that result on RowId.
        /// </summary>
        private const string DwgIdProperty = "DwgId";
        private const string RowIdProperty = "RowId";
        private const string PnIdPartName = "PnId";
        /// <summary>
        /// Relationship type names and the role names used with them. For example, FindRelatedRows
        /// with (PartRole, partRowId) asking for LineGroupRole returns the line-group row ids that
        /// own that part.
        /// </summary>
        private const string P3dLineGroupPartRelationship = "P3dLineGroupPartRelationship";
        private const string P3dDrawingLineGroupRelationship = "P3dDrawingLineGroupRelationship";
        private const string PartPortRelationship = "PartPort";
        private const string DrawingRole = "Drawing";
        private const string LineGroupRole = "LineGroup";
        private const string PartRole = "Part";
        private const string PortRole = "Port";
        private const string PortTable = "Port";
        private const string ServiceProperty = "Service";
        private const string SpecProperty = "Spec";
        /// <summary>
        /// Column attribute that IsHiddenProperty reads: a value equal to "true" in any case hides
        /// the column from the 3D views and the column-status check.
        /// </summary>
        private const string ISHIDDENINOBJECTVIEW = "ISHIDDENINAREAVIEW";
        /// <summary>
        /// Project variable and the value that selects area mode. When DMViewType equals "Area",
        /// ignoring case, IsClassicMode returns false and HideClassicModes returns true; any other
        /// value, or no variable, keeps classic mode.
        /// </summary>
        private const string DMViewType = "DMViewType";
        private const string AreaMode = "Area";


        /// <summary>
        /// Set to the instance whose IDataManagerExtension.Initialize ran most recently.
        /// </summary>
        static private PnP3dDataManagerApplication s_pnp3DataManager = null;
        /// <summary>
        /// Public static UI settings. FormatValue reads DisplayNativeSize from them to decide
        /// whether Size cells are rewritten through Part.FormatSizeDisplay.
        /// </summary>
        public static Autodesk.ProcessPower.P3dUI.UISettings m_settings = new Autodesk.ProcessPower.P3dUI.UISettings();

        /// <summary>
        /// This method substitutes part to reflect for change in an editable cell to reflect that in the PnP drawing
        /// </summary>
        [CommandMethod("PnP3dDataManager", "PLANTDMSUBSTITUTE", "PLANTDMSUBSTITUTE", CommandFlags.Modal)]
        public static void SubstitutePart()
        {
            // Validate
            if (string.IsNullOrEmpty(s_colname) || s_rowid <= 0 || s_dm == null)
                return;

            // Active document
            Document dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Command queued by DMDataView_CellValidating with SendStringToExecute. It runs after
            // that handler returns and reads the pending edit from the static fields the handler
            // filled in. The guard above makes it do nothing when no edit is pending: an empty
            // column name, a row id of zero or less, or no data manager.
            if (dwg != null)
                dwg.Editor.WriteMessage("...PLANTDMSUBSTITUTE\n");

            // PartUtils.SubstitutePart receives the stored object id, class name, column and new
            // value. Only a true result refreshes the data manager frame. Any exception is
            // swallowed, so the command ends quietly either way.
            try
            {
                // Send to DrawingManagerApplication to resubstitute the part
                if (PartUtils.SubstitutePart(s_ppid, s_classname, s_colname, s_value))
                    s_dm.RefreshFrame(false);
            }
            catch (Exception) { }
            finally
            {
                // Clear variables
                s_colname = string.Empty;
                // The finally block clears the pending state whether substitution succeeded or
                // not. A second run without a new validated edit therefore stops at the guard.
                // s_value and s_classname are not cleared here, but the next edit overwrites them.
                s_rowid = -1;
                s_dm = null;
                s_ppid = PpObjectId.Null;
            }
        }

        /// <summary>
        /// Pending-substitution state. DMDataView_CellValidating writes it just before queuing
        /// PLANTDMSUBSTITUTE, and SubstitutePart consumes and resets it. It is static because the
        /// static command handler runs later, outside the grid event that had the data.
        /// </summary>
        static string s_classname = string.Empty;
        static string s_colname = string.Empty;
        static string s_value = string.Empty;
        static int s_rowid = -1;
        static PpObjectId s_ppid = PpObjectId.Null;
        static PnPDataManager.PnPDataManager s_dm = null;

        /// <summary>
        /// Host load hook; empty, since setup waits for the data manager to call
        /// IDataManagerExtension.Initialize.
        /// </summary>
        void IExtensionApplication.Initialize()
        {
        }

        void IExtensionApplication.Terminate()
        {
        }

        /// <summary>
        /// Claims only piping project parts. For any other part type it returns false, so this
        /// extension does not take part in that part's data manager.
        /// </summary>
        public bool HandlesProjectPart(Autodesk.ProcessPower.ProjectManager.Project prj)
        {
            if (prj is Autodesk.ProcessPower.P3dProjectParts.PipingProject)
                return true;

            return false;
        }

        /// <summary>
        /// Returns true only when the active drawing belongs to the current project and the part
        /// name equals "pnid" ignoring case. Callers use it to choose between the P&amp;ID wording
        /// and the 3D wording for the project mode label.
        /// </summary>
        private bool DoesCurrentDwgBelongtoPnIDProject()
        {
            bool bBelongs = false;
            string projectName = string.Empty;
            string partName = string.Empty;
            Autodesk.ProcessPower.ProjectManager.DwgProject dwgProject =
                Autodesk.ProcessPower.ProjectManager.PnPProjectUtils.DoesCurrentDwgBelongtoCurrentProject(out partName, out projectName);
            if (dwgProject == Autodesk.ProcessPower.ProjectManager.DwgProject.kCurrentProject
                && string.Compare(partName, "pnid", StringComparison.OrdinalIgnoreCase) == 0)
            {
                bBelongs = true;
            }
            return bBelongs;
        }

        /// <summary>
        /// The data manager received in Initialize. Terminate detaches handlers from it, and
        /// menu_Opening queries its tree view for the current node's children.
        /// </summary>
        private PnPDataManager.PnPDataManager m_dm = null;
        /// <summary>
        /// Subscribes the static application event before anything else, even when dm is null, then
        /// remembers this instance and hooks the instance events. If the current part is already a
        /// piping project, the mode list is switched at once instead of waiting for a Load or
        /// part-change event.
        /// </summary>
        void IDataManagerExtension.Initialize(PnPDataManager.PnPDataManager dm)
        {
            PnPDataManager.PnPDataManager.DMEventHandler += new DataManagerApplicationEventHandler(PnPDataManager_DMEventHandler);

            s_pnp3DataManager = this;

            m_dm = dm;
            if (dm == null)
                return;
            InitializeEventHandlers(dm);


            if (dm.CurrentProjectPart is Autodesk.ProcessPower.P3dProjectParts.PipingProject)
            {
                // SwitchTo3dMode adds and removes modes, which can move the selection, so the
                // selected mode id is saved here and put back afterwards.
                string modeSelected = dm.DMModes.SelectedMode;
                this.SwitchTo3dMode(dm, dm.CurrentProjectPart);
                dm.DMModes.SelectedMode = modeSelected;
            }
        }

        /// <summary>
        /// Releases handlers only when Initialize received a non-null manager; with a null manager
        /// nothing was subscribed on an instance.
        /// </summary>
        void IDataManagerExtension.Terminate()
        {
            if (m_dm != null)
                ReleaseEventHandlers(m_dm);
        }

        /// <summary>
        /// Returns the current part only when it is loaded and is a piping project, and null
        /// otherwise. The handlers below call this, directly or through GetCurrentDMLinksMananger,
        /// and return without acting on null, which keeps the extension inactive for other project
        /// parts.
        /// </summary>
        private Autodesk.ProcessPower.ProjectManager.Project GetCurrentDMProjectPart(PnPDataManager.PnPDataManager dm)
        {
            Autodesk.ProcessPower.ProjectManager.Project prj = dm.CurrentProjectPart;
            if (prj == null || !prj.Isloaded())
                return null;

            if (!(prj is Autodesk.ProcessPower.P3dProjectParts.PipingProject))
                return null;

            return prj;
        }

        /// <summary>
        /// Links manager of the current piping part, or null under the same conditions as
        /// GetCurrentDMProjectPart. Most tree and grid handlers use a null result as their "not
        /// ours" exit.
        /// </summary>
        private DataLinksManager GetCurrentDMLinksMananger(PnPDataManager.PnPDataManager dm)
        {
            Autodesk.ProcessPower.ProjectManager.Project prj = this.GetCurrentDMProjectPart(dm);
            if (prj == null)
                return null;

            return prj.DataLinksManager;
        }

        /// <summary>
        /// True only for a built-in mode whose id is one of the two 3D ids, so classic, report and
        /// custom modes all give false. It reads mode's properties directly, so callers check for
        /// null first.
        /// </summary>
        private bool IsOurMode(PnPDataManagerMode mode)
        {
            if (mode.ModeType != PnPModeType.BuiltIn)
                return false;

            if (mode.ModeId == DrawingMode3d || mode.ModeId == ProjectMode3d)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mode ids of the two tree modes this class adds. The same strings are used as tree view
        /// keys in CreateAndAppendTreeView, RemoveTreeView, ClearCustomTreeView and ShowTreeView.
        /// </summary>
        private static string DrawingMode3d
        {
            get { return "3d Drawing Node"; }
        }

        private static string ProjectMode3d
        {
            get { return "3d Project Node"; }
        }

        /// <summary>
        /// Subscribes named handlers to the manager, its mode list, its tree view and its data
        /// view. Each delegate is built from a named method on this instance, which lets
        /// ReleaseEventHandlers remove it with a new delegate of the same target and method.
        /// </summary>
        private void InitializeEventHandlers(PnPDataManager.PnPDataManager dm)
        {
            dm.Load += new DataManagerLoadEventHandler(
                dm_Load);

            dm.Refresh += new DataManagerRefreshEventHandler(
                dm_Refresh);

            dm.ProjectPartChanging += new DataManagerProjectPartChanging(
                dm_ProjectPartChanging);

            dm.ActiveDocumentChanging += new DataManagerActiveDocumentChanging(
                dm_ActiveDocumentChanging);

            dm.ZoomToSelection += new ZoomToSelectionEventHandler(
                dm_ZoomToSelection);

            dm.HighlightRowIdsNeeded += new HighlightRowIdsNeededEventHandler(
                dm_HighlightRowIdsNeeded);

            dm.CustomViewSelectRows += new CustomViewSelectRowsEventHandler(
                dm_CustomViewSelectRows);

            dm.ShowImpliedSelectionEntities += new ShowImpliedSelectionEventHandler(
               dm_ShowImpliedSelectionEntities);

            dm.ExportValueFormatting += new ExportValueFormattingEventHandler(
                dm_ExportValueFormatting);

            // Column-status validation decides, per table and column, whether a column is visible
            // in the grid; see dm_ValidateDataGridColumnStatus.
            dm.ValidateDataGridColumnStatus += new PnPDataGridColumnStatusValidationEventHandler(dm_ValidateDataGridColumnStatus);

            dm.DMModes.ModeBecomeCurrent += new ModeBecomeCurrentEventHandler(
                DMModes_ModeBecomeCurrent);

            dm.DMModes.ModeBecomingCurrent += new ModeBecomingCurrentEventHandler(
                DMModes_ModeBecomingCurrent);

            dm.DMTreeView.NodeBecomeCurrent += new EventHandler<PnPNodeEventArgs>(
                DMTreeView_NodeBecomeCurrent);

            dm.DMTreeView.NodeExpanding += new EventHandler<PnPNodeEventArgs>(
                DMTreeView_NodeExpanding);

            dm.DMTreeView.NodeExpanded += new EventHandler<PnPNodeEventArgs>(
                DMTreeView_NodeExpanded);

            dm.DMTreeView.NodeDoubleClicked += new EventHandler<PnPNodeEventArgs>(
                DMTreeView_NodeDoubleClicked);

            dm.DMTreeView.DataViewNeeded += new DataViewForTreeNodeNeededEventHandler(
                DMTreeView_DataViewNeeded);

            dm.DMTreeView.TreeNodeNeeded += new TreeNodeNeededEventHandler(
                DMTreeView_TreeNodeNeeded);

            dm.DMTreeView.ChildrenNodesNeeded += new ChildrenNodesNeededEventHandler(
                DMTreeView_ChildrenNodesNeeded);

            dm.DMDataView.CellFormatting += new CellFormattingEventHandler(
                PnPDataManager_CellFormatting);

            dm.DMDataView.BeginCellEdit += new BeginCellEditEventHandler(
                PnPDataManager_BeginCellEdit);

            dm.DMDataView.EndCellEdit += new EndCellEditEventHandler(
                PnPDataManager_EndCellEdit);

            dm.DMDataView.CellValidating += new CellValidatingEventHandler(DMDataView_CellValidating);
        }

        /// <summary>
        /// Removes handlers by creating matching delegates; delegate equality compares target and
        /// method, so these fresh instances remove the ones added in InitializeEventHandlers.
        /// </summary>
        private void ReleaseEventHandlers(PnPDataManager.PnPDataManager dm)
        {
            dm.Load -= new DataManagerLoadEventHandler(
                dm_Load);

            dm.Refresh -= new DataManagerRefreshEventHandler(
                dm_Refresh);

            dm.ProjectPartChanging -= new DataManagerProjectPartChanging(
                dm_ProjectPartChanging);

            dm.ActiveDocumentChanging -= new DataManagerActiveDocumentChanging(
                dm_ActiveDocumentChanging);

            dm.ZoomToSelection -= new ZoomToSelectionEventHandler(
                dm_ZoomToSelection);

            dm.HighlightRowIdsNeeded -= new HighlightRowIdsNeededEventHandler(
                dm_HighlightRowIdsNeeded);

            dm.CustomViewSelectRows -= new CustomViewSelectRowsEventHandler(
                    dm_CustomViewSelectRows);

            dm.ShowImpliedSelectionEntities -= new ShowImpliedSelectionEventHandler(
                   dm_ShowImpliedSelectionEntities);

            dm.ExportValueFormatting -= new ExportValueFormattingEventHandler(
                dm_ExportValueFormatting);

            dm.DMModes.ModeBecomeCurrent -= new ModeBecomeCurrentEventHandler(
                DMModes_ModeBecomeCurrent);

            dm.DMModes.ModeBecomingCurrent -= new ModeBecomingCurrentEventHandler(
                DMModes_ModeBecomingCurrent);

            dm.DMTreeView.NodeBecomeCurrent -= new EventHandler<PnPNodeEventArgs>(
                DMTreeView_NodeBecomeCurrent);

            dm.DMTreeView.NodeExpanding -= new EventHandler<PnPNodeEventArgs>(
                DMTreeView_NodeExpanding);

            dm.DMTreeView.NodeExpanded -= new EventHandler<PnPNodeEventArgs>(
                DMTreeView_NodeExpanded);

            dm.DMTreeView.NodeDoubleClicked -= new EventHandler<PnPNodeEventArgs>(
                DMTreeView_NodeDoubleClicked);

            dm.DMTreeView.DataViewNeeded -= new DataViewForTreeNodeNeededEventHandler(
                DMTreeView_DataViewNeeded);

            dm.DMTreeView.ChildrenNodesNeeded -= new ChildrenNodesNeededEventHandler(
                DMTreeView_ChildrenNodesNeeded);

            dm.DMDataView.CellFormatting -= new CellFormattingEventHandler(
                PnPDataManager_CellFormatting);

            dm.DMDataView.BeginCellEdit -= new BeginCellEditEventHandler(
                PnPDataManager_BeginCellEdit);

            dm.DMDataView.CellValidating -= new CellValidatingEventHandler(DMDataView_CellValidating);
        }

        /// <summary>
        /// Cancel is set and the method returns when the part is not piping, the project is in
        /// classic mode, or the table or column is not in the database. Otherwise Visible is false
        /// for system columns and columns marked ISHIDDENINAREAVIEW "true", and true for the rest,
        /// and Cancel is cleared so that result is applied.
        /// </summary>
        void dm_ValidateDataGridColumnStatus(object sender, PnPDataGridColumnStatusValidationEventArgs args)
        {
            Autodesk.ProcessPower.ProjectManager.Project prj = this.GetCurrentDMProjectPart(args.DataManager);
            if (prj == null)
            {
                args.Cancel = true;
                return;
            }
            if (this.IsClassicMode(prj))
            {
                args.Cancel = true;
                return;
            }

            PnPDatabase database = prj.DataLinksManager.GetPnPDatabase();
            if (!database.Tables.Contains(args.TableName))
            {
                args.Cancel = true;
                return;
            }
            PnPTable table = database.Tables[args.TableName];
            if (!table.AllColumns.Contains(args.ColumnName))
            {
                args.Cancel = true;
                return;
            }
            PnPColumn column = table.AllColumns[args.ColumnName];
            if (IsHiddenProperty(table, column))
            {
                args.Visible = false;
            }
            else
            {
                args.Visible = true;
            }
            args.Cancel = false;
            return;
        }

        /// <summary>
        /// Every case of the switch only breaks, so no operation type triggers any work here.
        /// </summary>
        private void PnPDataManager_DMEventHandler(object sender, PnPDataManagerApplicationEventArgs args)
        {
            switch (args.OperationType)
            {
                case PnPDataManagerApplicationOperationType.ActiveDocumentActivated:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// After the data manager loads with a piping part, the mode list is brought in line with
        /// the project's area or classic setting.
        /// </summary>
        private void dm_Load(object sender, DataManagerEventArgs args)
        {
            Autodesk.ProcessPower.ProjectManager.Project prj = this.GetCurrentDMProjectPart(args.DataManager);
            if (prj == null)
                return;

            string curMode = string.Empty;
            if (args.DataManager.DMModes.CurrentMode != null)
                curMode = args.DataManager.DMModes.CurrentMode.ModeId;

            // Installs the 3D or classic mode set according to the project setting and renames the
            // classic modes to match.
            this.SwitchTo3dMode(args.DataManager, prj);
        }

        /// <summary>
        /// The two checks are independent, so both run when moving from one piping part to another.
        /// The old part's 3D modes are removed and the classic labels restored first, and then the
        /// new part's 3D modes are installed.
        /// </summary>
        private void dm_ProjectPartChanging(object sender, PnPDataManagerProjectPartChangingEventArgs args)
        {
            if (args.Before is Autodesk.ProcessPower.P3dProjectParts.PipingProject)
            {
                this.SwitchToDefaultMode(args.DataManager);
                this.RenameDefaultMode(args.DataManager, args.After, false);
            }
            if (args.After is Autodesk.ProcessPower.P3dProjectParts.PipingProject)
            {
                this.SwitchTo3dMode(args.DataManager, args.After);
            }
        }

        /// <summary>
        /// Runs before another drawing becomes active. The project-mode label and the view-type
        /// control are set from whether the drawing belongs to the P&amp;ID part, and this happens
        /// for any project part, before the piping check below.
        /// </summary>
        private void dm_ActiveDocumentChanging(object sender, PnPDataManagerActiveDocumentChangingEventArgs args)
        {
            // Get current DataManager
            PnPDataManager.PnPDataManager dm = args.DataManager;
            if (dm == null)
                return;

            // Based on document reference set the directory schema table state
            if (DoesCurrentDwgBelongtoPnIDProject())
            {
                SetProjectDataItem(dm, false);
                this.ShowViewType(dm, false);
            }
            else
            {
                SetProjectDataItem(dm, true);
                this.ShowViewType(dm, true);
            }

            // Current Project Part
            if (this.GetCurrentDMProjectPart(dm) == null)
                return;

            // Only the 3D drawing mode needs a refresh, because RefreshView builds that tree from
            // the active drawing's row; the project tree does not depend on the active drawing.
            if (dm.DMModes.SelectedMode == PnP3dDataManagerApplication.DrawingMode3d)
                args.RefreshRequired = true;
        }

        /// <summary>
        /// Forwards to Refresh; args.Force lets the tree be rebuilt even while the data manager is
        /// hidden.
        /// </summary>
        private void dm_Refresh(object sender, DataManagerEventArgs args)
        {
            PnPDataManager.PnPDataManager dm = args.DataManager;
            Refresh(dm, args.Force);
            return;
        }

        /// <summary>
        /// Rebuilds the mode list for the project's area or classic setting, restores the user's
        /// selected mode, and then rebuilds the tree of the current mode. Non-piping parts are
        /// ignored.
        /// </summary>
        private void Refresh(PnPDataManager.PnPDataManager dataManager, bool bForce)
        {
            Autodesk.ProcessPower.ProjectManager.Project prj = this.GetCurrentDMProjectPart(dataManager);
            if (prj == null)
                return;

            // Adding and removing modes can change the selection, so the selected id is saved here
            // and restored below.
            string savedMode = dataManager.DMModes.SelectedMode;
            if (!this.IsClassicMode(prj))
            {
                // Area mode: removes classic modes and adds the 3D modes, re-adding the report
                // mode when 3D modes were newly added.
                SwitchTo3dMode2(dataManager);
            }
            else
            {
                // Classic mode: 3D modes and their trees are removed, classic modes restored, and
                // their labels set for the piping part.
                SwitchToDefaultMode(dataManager);
                this.RenameDefaultMode(dataManager, prj, true);
            }
            dataManager.DMModes.SelectedMode = savedMode;

            string modeId = string.Empty;
            if (dataManager.DMModes.CurrentMode != null)
            {
                modeId = dataManager.DMModes.CurrentMode.ModeId;
            }
            if (!string.IsNullOrEmpty(modeId) && dataManager.DMModes.Contains(modeId))
            {
                if (dataManager.DMModes.CurrentMode == null)
                {
                    dataManager.DMModes.SelectedIndex = dataManager.DMModes.GetModeIndex(modeId);
                    return;
                }
            }

            // An empty mode id, as when no mode is current, makes RefreshView return false without
            // touching any tree.
            this.RefreshView(dataManager, modeId, bForce);
        }

        /// <summary>
        /// Redirects a requested mode to its counterpart when the requested mode is not present.
        /// For a piping part with classic modes hidden, a request for "DrawingView" becomes "3d
        /// Drawing Node" with Overriden set; a request for a mode that is present passes through
        /// unchanged.
        /// </summary>
        private void DMModes_ModeBecomingCurrent(object sender, PnPModeChangingEventArgs args)
        {
            // Get current DataManager
            PnPDataManager.PnPDataManager dm = args.DataManager;
            if (this.GetCurrentDMProjectPart(dm) != null)
            {
                if (dm.DMModes.Contains(args.ModeId))
                    return;

                if (args.ModeId == "DrawingView")
                {
                    if (dm.DMModes.Contains(DrawingMode3d))
                    {
                        args.ModeId = DrawingMode3d;
                        args.Overriden = true;
                        return;
                    }
                }
                else if (args.ModeId == "ProjectView")
                {
                    if (dm.DMModes.Contains(ProjectMode3d))
                    {
                        args.ModeId = ProjectMode3d;
                        args.Overriden = true;
                        return;
                    }
                }
                else if (args.ModeId == ProjectMode3d)
                {
                    if (dm.DMModes.Contains("ProjectView"))
                    {
                        args.ModeId = "ProjectView";
                        args.Overriden = true;
                        return;
                    }
                }
                else if (args.ModeId == DrawingMode3d)
                {
                    if (dm.DMModes.Contains("DrawingView"))
                    {
                        args.ModeId = "DrawingView";
                        args.Overriden = true;
                        return;
                    }
                }
                else if (dm.DMModes.Contains(DrawingMode3d))
                {
                    args.ModeId = DrawingMode3d;
                    args.Overriden = true;
                    return;
                }
            }
            else
            {
                // For a non-piping part, requests for the 3D modes, for example from a saved
                // selection, fall back to the classic modes. The project label is reset to the
                // P&ID wording and the sync-symbols export button is enabled again.
                if (args.ModeId == DrawingMode3d && !dm.DMModes.Contains(DrawingMode3d))
                {
                    args.ModeId = "DrawingView";
                    args.Overriden = true;
                }
                else if (args.ModeId == ProjectMode3d && !dm.DMModes.Contains(ProjectMode3d))
                {
                    args.ModeId = "ProjectView";
                    args.Overriden = true;
                }

                PnPDataManager.PnPDataManager dm1 = args.DataManager;
                SetProjectDataItem(dm1, false);

                if (dm1.DMToolStripMenu.ExportToolStrip.Items.Contains(PnPDataManagerToolStripMenu.ExportButtonSyncSymbols))
                {
                    PnPDMToolStripButton btn = dm1.DMToolStripMenu.ExportToolStrip.Items[PnPDataManagerToolStripMenu.ExportButtonSyncSymbols]
                        as PnPDMToolStripButton;
                    if (btn != null)
                        btn.Enable = true;
                }
            }
        }

        /// <summary>
        /// Skips work another handler already did. For piping parts it disables the sync-symbols
        /// export button, which ModeBecomingCurrent re-enables for other parts, and rebuilds the
        /// tree. RefreshView's result becomes Handled.
        /// </summary>
        private void DMModes_ModeBecomeCurrent(object sender, PnPModeChangedArgs args)
        {
            if (args.Handled)
                return;

            if (this.GetCurrentDMLinksMananger(args.DataManager) == null)
                return;

            PnPDataManager.PnPDataManager dm1 = args.DataManager;
            if (dm1.DMToolStripMenu.ExportToolStrip.Items.Contains(PnPDataManagerToolStripMenu.ExportButtonSyncSymbols))
            {
                PnPDMToolStripButton btn = dm1.DMToolStripMenu.ExportToolStrip.Items[PnPDataManagerToolStripMenu.ExportButtonSyncSymbols]
                    as PnPDMToolStripButton;
                if (btn != null)
                    btn.Enable = false;
            }

            args.Handled = RefreshView(args.DataManager, args.Mode.ModeId, false);

            PnPDataManager.PnPDataManager dm = args.DataManager;

            // Selecting the first root node fires NodeBecomeCurrent, which fills the grid for that
            // node; with an empty tree the grid's data source is reset instead.
            if (dm.Visible)
            {
                PnPTagInfo[] nodes = dm.DMTreeView.GetChildrenNodes(null);
                if (nodes != null && nodes.Length > 0)
                    dm.DMTreeView.CurrentNodeTag = nodes[0];
                else
                    dm.DMDataView.ResetDataSource();
            }

            // The view-type control is shown only for the two 3D modes and the two classic tree
            // modes; for example, it is hidden in the report view.
            ShowViewType(args.DataManager, args.Mode.ModeId);
        }

        /// <summary>
        /// Three overloads set the tree's view-type control: from an explicit flag, from a mode id,
        /// or from whether the project is a piping part.
        /// </summary>
        private void ShowViewType(PnPDataManager.PnPDataManager datamanager, bool bVisible)
        {
            datamanager.DMTreeView.ShowViewType(bVisible);
        }

        private void ShowViewType(PnPDataManager.PnPDataManager datamanager, string strCurrentModeId)
        {
            if (strCurrentModeId == DrawingMode3d || strCurrentModeId == ProjectMode3d || strCurrentModeId == "DrawingView" || strCurrentModeId == "ProjectView")
            {
                datamanager.DMTreeView.ShowViewType(true);
            }
            else
            {
                datamanager.DMTreeView.ShowViewType(false);
            }
        }

        private void ShowViewType(PnPDataManager.PnPDataManager datamanager, Autodesk.ProcessPower.ProjectManager.Project project)
        {
            if (project is Autodesk.ProcessPower.P3dProjectParts.PipingProject)
            {
                datamanager.DMTreeView.ShowViewType(true);
            }
            else
            {
                datamanager.DMTreeView.ShowViewType(false);
            }
        }

        /// <summary>
        /// Only checks for a piping part; no further work is done when a node has expanded.
        /// </summary>
        private void DMTreeView_NodeExpanded(object sender, PnPNodeEventArgs args)
        {
            PnPDataManager.PnPDataManager dm = args.DataManager;
            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dm);

            if (dlm == null)
                return;
        }

        /// <summary>
        /// Main path from tree selection to the grid, for the two 3D modes only. The node type
        /// picks a query definition and a row-id list, and both go to SetDataGridViewDataSource
        /// under a view name. bClear stays true when no branch installs a data source, when a query
        /// definition cannot be built, or when an exception is thrown, and the grid is then reset.
        /// </summary>
        private void DMTreeView_NodeBecomeCurrent(object sender, PnPNodeEventArgs args)
        {
            PnPDataManager.PnPDataManager dm = args.DataManager;
            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dm);
            if (dlm == null)
                return;

            PnPDataManagerMode mode = dm.DMModes.CurrentMode;
            if (mode == null)
                return;
            if (!this.IsOurMode(mode))
                return;
            try
            {
                Autodesk.ProcessPower.ProjectManager.Project prj = dm.CurrentProjectPart;

                PnPTagInfo tagInfo = args.NodeTag;
                if (tagInfo == null)
                    return;

                PnP3dTreeNodeData nodeData = tagInfo.GetData(NodeData3d) as PnP3dTreeNodeData;
                if (nodeData == null)
                    return;

                bool bClear = true;
                try
                {
                    // Area node: the grid shows structural members, engineering items and pipe
                    // bend groups from the area's drawings. GetRowIdsToDisplay returns null when
                    // the area resolves to no drawing; the AddLast calls then throw, and the catch
                    // below resets the grid.
                    if (nodeData.NodeType == PnP3dTreeNodeType.Area)
                    {
                        PnPQueryDefinition queryDefinition = MakeAreaQueryDefinition(dm, tagInfo);
                        if (queryDefinition != null)
                        {
                            PnPDatabase db = dlm.GetPnPDatabase();
                            try
                            {
                                db.StartTransaction();

                                // Row ids are gathered as structural first, then engineering
                                // items, then pipe bend groups, all for the same area drawings.
                                // For example, drawings 12 and 15 contribute their structural rows
                                // before any engineering rows.
                                PnPRowIdArray ids = GetRowIdsToDisplay(dm, mode.ModeId, tagInfo, StructuralTable);
                                foreach (int id in GetRowIdsToDisplay(dm, mode.ModeId, tagInfo, EngineeringItemsTable))
                                {
                                    ids.AddLast(id);
                                }
                                foreach (int id in GetRowIdsToDisplay(dm, mode.ModeId, tagInfo, "PipeBendGroup"))
                                {
                                    ids.AddLast(id);
                                }
                                PnPQuery query = new PnPQuery(db, queryDefinition);
                                dm.DMDataView.SetDataGridViewDataSource(AreaProperty, query, ids);
                            }
                            finally
                            {
                                db.CommitTransaction();
                            }

                            bClear = false;
                        }
                    }
                    else if (nodeData.NodeType == PnP3dTreeNodeType.Equipment)
                    {
                        // Equipment node: the query may attach the P&ID database and join its
                        // drawing-by-tag data (see MakeEquipmentQueryDefinition); rows are limited
                        // to equipment linked in the area's drawings.
                        PnPQueryDefinition queryDefinition = MakeEquipmentQueryDefinition(dm, mode.ModeId);
                        if (queryDefinition != null)
                        {
                            PnPDatabase db = dlm.GetPnPDatabase();

                            db.StartTransaction();

                            try
                            {
                                PnPRowIdArray ids = GetRowIdsToDisplay(dm, mode.ModeId, tagInfo, EquipmentTable);

                                PnPQuery query = new PnPQuery(db, queryDefinition);
                                dm.DMDataView.SetDataGridViewDataSource(EquipmentTable, query, ids);
                            }
                            finally
                            {
                                db.CommitTransaction();
                            }

                            bClear = false;
                        }
                    }
                    else if (nodeData.NodeType == PnP3dTreeNodeType.Structural)
                    {
                        // Structural node: the node's class name, such as a derived steel table,
                        // is both the query target and the data view name, so each structural
                        // class keeps its own column layout.
                        PnPQueryDefinition queryDefinition = MakeStructuralQueryDefinition(dm, tagInfo);
                        if (queryDefinition != null)
                        {
                            PnPRowIdArray ids = GetRowIdsToDisplay(dm, mode.ModeId, tagInfo, nodeData.ClassName);

                            PnPDatabase db = dlm.GetPnPDatabase();
                            PnPQuery query = new PnPQuery(db, queryDefinition);

                            dm.DMDataView.SetDataGridViewDataSource(nodeData.ClassName, query, ids);

                            bClear = false;
                        }
                    }
                    else if (nodeData.NodeType == PnP3dTreeNodeType.Pipelines)
                    {
                        PnPQueryDefinition queryDefinition = MakePipelinesQueryDefinition(dm, tagInfo);
                        if (queryDefinition != null)
                        {
                            PnPDatabase db = dlm.GetPnPDatabase();
                            db.StartTransaction();

                            try
                            {
                                // Pipelines node: only line groups with at least one part drawn in
                                // the area's drawings are listed; see GetLineGroupIdsInDwg.
                                PnPRowIdArray ids = GetLineGroupIdsInDwg(dm, mode.ModeId, tagInfo);

                                PnPQuery query = new PnPQuery(db, queryDefinition);
                                dm.DMDataView.SetDataGridViewDataSource(LineGroupTable, query, ids);
                                PnPDataView dataView = dm.DMDataView.GetDataGridDataSource() as PnPDataView;
                                if (dataView != null)
                                    dataView.Disconnected = true;
                            }
                            finally
                            {
                                // bClear is cleared in the finally block. If the try block threw,
                                // the exception still reaches the catch below, which sets bClear
                                // back to true and resets the grid.
                                bClear = false;
                                db.CommitTransaction();
                            }
                        }
                    }
                    else if (nodeData.NodeType == PnP3dTreeNodeType.Pipeline)
                    {
                        PnPQueryDefinition queryDefinition = MakePipelineQueryDefinition(dm, tagInfo);
                        if (queryDefinition != null)
                        {
                            PnPDatabase db = dlm.GetPnPDatabase();
                            db.StartTransaction();

                            try
                            {
                                // Pipeline node: the parts of this line group that have a link in
                                // one of the area's drawings, adjusted for pipe bends by
                                // FilterOutPipeBends.
                                PnPRowIdArray ids = GetLineGroupPartsIdsInDwg(dm, mode.ModeId, tagInfo);

                                PnPQuery query = new PnPQuery(db, queryDefinition);
                                dm.DMDataView.SetDataGridViewDataSource(EngineeringItemsTable, query, ids);
                                PnPDataView dataView = dm.DMDataView.GetDataGridDataSource() as PnPDataView;
                                if (dataView != null)
                                    dataView.Disconnected = true;
                            }
                            finally
                            {
                                bClear = false;
                                db.CommitTransaction();
                            }
                        }
                    }
                    else if (nodeData.NodeType == PnP3dTreeNodeType.PipeBend)
                    {
                        // Pipe bend node: uses the structural query builder, which only needs a
                        // class name, here "PipeBendGroup" as set in AddAreaChildrenNodes.
                        PnPQueryDefinition queryDefinition = MakeStructuralQueryDefinition(dm, tagInfo);
                        if (queryDefinition != null)
                        {
                            PnPRowIdArray ids = GetRowIdsToDisplay(dm, mode.ModeId, tagInfo, nodeData.ClassName);

                            PnPDatabase db = dlm.GetPnPDatabase();
                            PnPQuery query = new PnPQuery(db, queryDefinition);

                            dm.DMDataView.SetDataGridViewDataSource(nodeData.ClassName, query, ids);
                            bClear = false;
                        }
                    }

                    // Runs after a data source has been installed, so the implied-selection
                    // display refers to the rows now in the grid.
                    dm.ShowImpliedSelection();
                }
                catch (Exception exc)
                {
                    bClear = true;
                }
                if (bClear)
                    dm.DMDataView.ResetDataSource();

                // Children are added after the grid has been filled, so selecting a pipelines node
                // also re-syncs its pipeline children with the drawing contents.
                if (this.IsOurMode(mode))
                {
                    AddChildrenNodes(
                        dm,
                        args.NodeTag);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                dm.DMDataView.ResetDataSource();
            }
        }

        /// <summary>
        /// Expanding a node in a 3D mode fills its children on demand. AddChildrenNodes does work
        /// only for pipelines and structural nodes; other node types return unchanged.
        /// </summary>
        private void DMTreeView_NodeExpanding(object sender, PnPNodeEventArgs args)
        {
            PnPDataManager.PnPDataManager dm = args.DataManager;
            DataLinksManager lm = GetCurrentDMLinksMananger(dm);
            if (lm == null)
                return;

            PnPDataManagerMode mode = dm.DMModes.CurrentMode;
            if (mode == null)
                return;
            if (this.IsOurMode(mode))
            {
                AddChildrenNodes(
                    dm,
                    args.NodeTag);
            }
        }

        /// <summary>
        /// Looks up the links manager and current mode and does nothing more on a double-click.
        /// </summary>
        private void DMTreeView_NodeDoubleClicked(object sender, PnPNodeEventArgs args)
        {
            PnPDataManager.PnPDataManager dm = args.DataManager;
            DataLinksManager lm = this.GetCurrentDMLinksMananger(dm);
            if (lm == null)
                return;

            PnPDataManagerMode mode = dm.DMModes.CurrentMode;
            if (mode == null)
                return;
        }

        /// <summary>
        /// The tree asks for a node that does not exist yet, by full path. With at least three
        /// segments, the first two locate the pipelines node under an area, for example {"12",
        /// "P3dLineGroup", "345"} for line group 345 in drawing row 12. That node's pipeline
        /// children are then rebuilt so the requested node can be found.
        /// </summary>
        private void DMTreeView_TreeNodeNeeded(object sender, PnPTreeTagInfoNeededEventArgs arg)
        {
            PnPDataManager.PnPDataManager dataManager = arg.DataManager;
            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dataManager);
            if (dlm == null)
                return;

            StringCollection fullPath = arg.NodeTag.FullPath;
            if (fullPath.Count < 3)
                return;
            // CurrentMode is read without a null check; this handler relies on a mode being
            // current whenever the tree asks for a node.
            string modeId = dataManager.DMModes.CurrentMode.ModeId;
            StringCollection areaPath = new StringCollection();
            areaPath.Add(fullPath[0]);
            areaPath.Add(fullPath[1]);
            PnPTagInfo areaInfo = dataManager.DMTreeView.GetNodeTagInfo(modeId, areaPath);
            if (areaInfo != null)
            {
                PnP3dTreeNodeData nodeData = areaInfo.GetData(NodeData3d) as PnP3dTreeNodeData;
                if (nodeData == null)
                    return;
                if (nodeData.NodeType == PnP3dTreeNodeType.Pipelines)
                    AddPipelineNodes(dataManager, modeId, areaInfo, false);
            }
        }

        /// <summary>
        /// Area nodes get their fixed child groups with real content checks (placeholders off); all
        /// other node types go through AddChildrenNodes, which handles pipelines and structural
        /// nodes.
        /// </summary>
        private void DMTreeView_ChildrenNodesNeeded(object sender, PnPChildrenNodesNeededEventArgs args)
        {
            PnPDataManager.PnPDataManager dataManager = args.DataManager;
            DataLinksManager dlm = GetCurrentDMLinksMananger(dataManager);
            if (dlm == null)
                return;

            PnPTagInfo tagInfo = args.NodeTag;
            PnP3dTreeNodeData nodeData = tagInfo.GetData(NodeData3d) as PnP3dTreeNodeData;
            if (nodeData == null)
                return;

            if (nodeData.NodeType == PnP3dTreeNodeType.Area)
            {
                PnPDataManagerMode mode = dataManager.DMModes.CurrentMode;

                this.AddAreaChildrenNodes(dataManager, mode.ModeId, tagInfo, false);
            }
            else
            {
                this.AddChildrenNodes(
                    dataManager,
                    tagInfo);
            }
        }

        /// <summary>
        /// Supplies a standalone data view for a node without showing it in the grid. When
        /// MakeDataViewForNode returns null, args are left unchanged so the manager uses its own
        /// default.
        /// </summary>
        private void DMTreeView_DataViewNeeded(object sender, PnPDataManagerDataViewForTreeNodeNeededEventArgs args)
        {
            PnPDataManager.PnPDataManager dataManager = args.DataManager;
            string name = string.Empty;
            PnPDataView dataView = this.MakeDataViewForNode(dataManager, args.NodeTag, out name);
            if (dataView == null)
                return;

            args.DataView = dataView;
            args.ViewName = name;
        }

        /// <summary>
        /// Replaces each selected line-group row with its parts before zooming, so the zoom targets
        /// drawn parts. For example, a selection {line group 40, pipe 77} becomes the parts of 40
        /// followed by 77. Exceptions are swallowed and the result list is left as it was at that
        /// point.
        /// </summary>
        private void dm_ZoomToSelection(object sender, PnPDataManagerZoomToSelectionEventArgs args)
        {
            try
            {
                // Get current DataManager
                PnPDataManager.PnPDataManager dm = args.DataManager;
                DataLinksManager dlm = GetCurrentDMLinksMananger(dm);
                if (dlm == null)
                    return;

                PnPRowIdArray rsel = TransformRowSelection(dlm, args.SelectedRowIds);
                args.ResultRowIds.Clear();
                foreach (int rowId in rsel)
                    args.ResultRowIds.AddLast(rowId);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same line-group-to-parts expansion as zoom, used to choose which rows to highlight.
        /// </summary>
        private void dm_HighlightRowIdsNeeded(object sender, PnPDataManagerHighlightRowIdsNeededEventArgs args)
        {
            try
            {
                PnPDataManager.PnPDataManager dm = args.DataManager;
                DataLinksManager dlm = this.GetCurrentDMLinksMananger(dm);
                if (dlm == null)
                    return;

                PnPRowIdArray rsel = TransformRowSelection(dlm, args.SelectedRowIds);
                args.ResultRowIds.Clear();
                foreach (int rowId in rsel)
                    args.ResultRowIds.AddLast(rowId);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the current node's data and returns; no change is made to args on any path.
        /// </summary>
        private void dm_ShowImpliedSelectionEntities(object sender, PnPDataManagerShowImpliedSelectionEventArgs args)
        {
            try
            {
                PnPDataManager.PnPDataManager dm = args.DataManager;
                DataLinksManager dlm = this.GetCurrentDMLinksMananger(dm);
                if (dlm == null)
                    return;

                PnP3dTreeNodeData currentNodeData = dm.DMTreeView.CurrentNodeTag.GetData(NodeData3d) as PnP3dTreeNodeData;
                if (currentNodeData == null)
                    return;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Moves the 3D tree to the node that shows the given rows and selects them in the grid.
        /// First it works out which drawing the last selected object lives in. If the current node
        /// already covers it, it returns without handling. Otherwise it jumps to the matching class
        /// node under that drawing. On a pipelines node it selects line groups instead of parts.
        /// </summary>
        private void dm_CustomViewSelectRows(object sender, PnPDMCustomViewSelectRowsEventArgs args)
        {
            try
            {
                PnPDataManager.PnPDataManager dm = args.DataManager;
                DataLinksManager dlm = GetCurrentDMLinksMananger(dm);
                if (dlm == null)
                    return;

                PnPTagInfo currentTagInfo = dm.DMTreeView.CurrentNodeTag;
                PnP3dTreeNodeData currentNodeData = currentTagInfo.GetData(NodeData3d) as PnP3dTreeNodeData;
                if (currentNodeData == null)
                    return;

                if (args.Handled)
                    return;

                PnPDatabase db = dlm.GetPnPDatabase();
                PnPRelationshipType rt = db.RelationshipTypes[P3dLineGroupPartRelationship];
                PnPTable rt1 = null;

                int lastSelectedId = args.LastRowId;
                string className = string.Empty;
                int selDwgId = -1;
                Autodesk.AutoCAD.DatabaseServices.Database acadDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                int currentDwgId = dlm.GetDrawingId(acadDb);
                // Drawing choice for the last selected row. A link in the current drawing is
                // recorded but the search goes on; a link in the current area node's drawing wins
                // at once. For example, with links in drawings 5 and 9 and current drawing 9: an
                // area drawing of 5 picks 5, an area drawing of 7 picks 9, and with current
                // drawing 3 and area drawing 7 the first link, 5, is used.
                if (lastSelectedId > 0)
                {
                    int dwgId = -1;
                    PnPRowIdArray areaDwgs = this.GetAreaDwgId(dm, dm.DMModes.CurrentMode.ModeId, currentTagInfo);
                    if (areaDwgs.Count > 0)
                        dwgId = areaDwgs.First.Value;

                    if (dlm.HasLinks(lastSelectedId, false))
                    {
                        className = dlm.GetObjectClassname(lastSelectedId);
                        rt1 = db.Tables[className];

                        PpObjectIdArray ppids = dlm.FindAcPpObjectIds(lastSelectedId, false);
                        foreach (PpObjectId ppid in ppids)
                        {
                            if (ppid.DwgId == currentDwgId)
                            {
                                selDwgId = ppid.DwgId;
                            }
                            if (ppid.DwgId == dwgId)
                            {
                                selDwgId = ppid.DwgId;
                                break;
                            }
                        }
                        // No link matched either drawing, so the object's first linked drawing is
                        // used. An object with no links leaves selDwgId at -1 and rt1 null, so no
                        // navigation happens below.
                        if (selDwgId <= 0 && ppids.First != null)
                        {
                            PpObjectId ppid = ppids.First.Value;
                            selDwgId = ppid.DwgId;
                        }
                    }
                }
                else
                {
                    // No last row to go by, so the active drawing's row id is used.
                    selDwgId = currentDwgId;
                }

                if (currentNodeData.NodeType == PnP3dTreeNodeType.Area)
                {
                    if (rt1 != null)
                    {
                        // Already on an area node of the same drawing for an equipment,
                        // structural, pipe run, fastener or pipe bend row: nothing to move and
                        // nothing selected here.
                        if (rt1.IsKindOf(EquipmentTable) || rt1.IsKindOf(StructuralTable) || rt1.IsKindOf(PipeRunComponentTable) || rt1.IsKindOf(FastenersTable) || rt1.IsKindOf("PipeBendGroup"))
                        {
                            if (currentNodeData.RowId == selDwgId)
                                return;
                        }
                    }
                }
                // Already on a pipeline node that owns one of the selected parts: the current node
                // already shows them, so this handler stops.
                if (currentNodeData.NodeType == PnP3dTreeNodeType.Pipeline)
                {
                    foreach (int rowId in args.RowIds)
                    {
                        int[] lRowIds = rt.FindRelatedRows(new KeyValuePair<string, int>(PartRole, rowId), LineGroupRole);
                        if (lRowIds != null)
                        {
                            foreach (int lRowId in lRowIds)
                            {
                                if (lRowId == currentNodeData.RowId)
                                    return;
                            }
                        }
                    }
                }
                // Builds the two-segment tree path {drawing row id, group node}. Equipment,
                // structural and pipe bend rows go to their own groups; every other class goes to
                // the pipelines group. For example, a pipe in drawing 12 leads to {"12",
                // "P3dLineGroup"}. The current node is read again afterwards, because setting
                // CurrentNode changes it.
                if (rt1 != null)
                {
                    StringCollection name = new StringCollection();
                    if (rt1.IsKindOf(EquipmentTable))
                    {
                        name.Add(selDwgId.ToString());
                        name.Add(EquipmentTable);
                    }
                    else if (rt1.IsKindOf(StructuralTable))
                    {
                        name.Add(selDwgId.ToString());
                        name.Add(StructuralTable);
                    }
                    else if (rt1.IsKindOf("PipeBendGroup"))
                    {
                        name.Add(selDwgId.ToString());
                        name.Add("PipeBendGroup");
                    }
                    else
                    {
                        name.Add(selDwgId.ToString());
                        name.Add(LineGroupTable);
                    }
                    dm.DMTreeView.CurrentNode = name;

                    currentTagInfo = dm.DMTreeView.CurrentNodeTag;
                    currentNodeData = currentTagInfo.GetData(NodeData3d) as PnP3dTreeNodeData;
                }

                if (currentNodeData.NodeType == PnP3dTreeNodeType.Pipelines)
                {
                    PnPRowIdArray lrowids = new PnPRowIdArray();
                    Dictionary<int, bool> ht = new Dictionary<int, bool>();
                    if (args.LastRowId > 0)
                    {
                        int[] lRowIds = rt.FindRelatedRows(new KeyValuePair<string, int>(PartRole, args.LastRowId), LineGroupRole);
                    }

                    foreach (int rowId in args.RowIds)
                    {
                        int[] lRowIds = rt.FindRelatedRows(new KeyValuePair<string, int>(PartRole, rowId), LineGroupRole);
                        if (lRowIds != null)
                        {
                            foreach (int lRowId in lRowIds)
                            {
                                if (!ht.ContainsKey(lRowId))
                                {
                                    ht[lRowId] = true;
                                    lrowids.AddLast(lRowId);
                                }
                            }
                        }
                    }
                    if (lrowids.Count > 0)
                    {
                        dm.DMDataView.SelectRows(lrowids);
                        args.Handled = true;
                    }
                }
                else
                {
                    // Any other node lists the rows themselves, so the incoming ids are selected
                    // as given.
                    dm.DMDataView.SelectRows(args.RowIds);
                    args.Handled = true;
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Decides whether the grid edit goes ahead (Cancel false) or is stopped. Before a document
        /// opens: allowed. With no document: allowed only in the report view or on the line-group
        /// grid. No PnPID column or a null id: allowed. Locked line group: alert and cancel. Tag
        /// column: the tag assignment runs instead and the grid edit is cancelled. Any other
        /// column: allowed.
        /// </summary>
        private void PnPDataManager_BeginCellEdit(object sender, PnPDataManagerBeginCellEditEventArgs args)
        {
            try
            {
                PnPDataManager.PnPDataManager dm = args.DataManager;
                DataLinksManager dlm = GetCurrentDMLinksMananger(dm);
                if (dlm == null)
                    return;

                if (args.BeforeDocumentOpen)
                {
                    args.Cancel = false;
                    return;
                }

                if (args.Document == null)
                {
                    if (dm.DMModes.CurrentMode.ModeId == "ReportView")
                    {
                        args.Cancel = false;
                    }
                    else
                    {
                        if (String.Compare(dm.DMDataView.ViewName, LineGroupTable, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            args.Cancel = false;
                        }
                        else
                        {
                            args.Cancel = true;
                            return;
                        }
                    }
                }

                if (!dm.DMDataView.Columns.Contains(PnPDatabase.PnPID))
                {
                    args.Cancel = false;
                    return;
                }

                object o = dm.DMDataView.Rows[args.RowIndex][PnPDatabase.PnPID];
                if (o == null || o == System.DBNull.Value)
                {
                    args.Cancel = false;
                    return;
                }

                int rowId = Convert.ToInt32(o);
                // A negative row id returns with Cancel left as the event supplied it.
                if (rowId < 0)
                    return;
                // Finds the line group whose lock status governs this row. On a pipelines node the
                // row is a line group itself; on a pipeline node it is the node's line group.
                // Otherwise the part's related line group is looked up, and it is used only when
                // there is exactly one.
                int lGRRowId = -1;
                PnP3dTreeNodeData nodeData = null;
                if (dm.DMTreeView.CurrentNodeTag != null)
                    nodeData = (PnP3dTreeNodeData)dm.DMTreeView.CurrentNodeTag.GetData(NodeData3d);

                if (nodeData != null)
                {
                    if (nodeData.NodeType == PnP3dTreeNodeType.Pipelines)
                    {
                        lGRRowId = rowId;
                    }
                    else if (nodeData.NodeType == PnP3dTreeNodeType.Pipeline)
                    {
                        lGRRowId = nodeData.RowId;
                    }
                }
                if (lGRRowId == -1)
                {
                    PnPRowIdArray ids = dlm.GetRelatedRowIds(P3dLineGroupPartRelationship, PartRole, rowId, LineGroupRole);
                    if (ids != null && ids.Count == 1)
                    {
                        lGRRowId = ids.First.Value;
                    }
                }
                if (lGRRowId != -1)
                {
                    var pPrj = GetCurrentDMProjectPart(dm) as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
                    if (pPrj != null && pPrj.DataLinksManager3d.IsLineGroupLocked(lGRRowId))
                    {
                        Autodesk.ProcessPower.PnP3dCommonUIMgd.TaskDialogs.ShowLineLockedAlertDialog(null);
                        args.Cancel = true;
                        return;
                    }
                }

                // Only the Tag column, matched even when qualified such as "PnId.Tag", is routed
                // to the tag assignment; every other column edits normally.
                if (!IsTagProperty(dm, args.ColumnIndex))
                {
                    args.Cancel = false;
                    return;
                }

                // The tag assignment runs as a modeless operation on the data view. The finally
                // block ends the modeless operation even if the assignment throws. Cancel is then
                // set so the grid does not apply its own edit to the tag cell.
                dm.DMDataView.StartModelessOperation();
                try
                {
                    Autodesk.ProcessPower.PnP3dPipeRoutingUI.P3dTagInvokeUtil.acppAssignPlantTag(rowId);
                }
                finally
                {
                    dm.DMDataView.EndModelessOperation();
                }
                args.Cancel = true;

            }
            catch (Exception exc)
            {
                // Any failure in these checks lets the edit proceed rather than blocking the user.
                args.Cancel = false;
            }
        }

        /// <summary>
        /// Applies side effects after a grid edit. COG columns are passed to UpdateCOG. A
        /// LinearWeight edit recomputes Weight from a length, and a Weight edit updates the COG.
        /// The early returns leave Cancel as they set it, or untouched for a negative row id; every
        /// other path falls through to Cancel = true at the end.
        /// </summary>
        private void PnPDataManager_EndCellEdit(object sender, PnPDataManagerEndCellEditEventArgs args)
        {
            try
            {
                PnPDataManager.PnPDataManager dm = args.DataManager;
                DataLinksManager dlm = GetCurrentDMLinksMananger(dm);
                if (dlm == null)
                {
                    args.Cancel = false;
                    return;
                }

                if (args.RowIndex < 0 || args.ColumnIndex < 0)
                {
                    args.Cancel = false;
                    return;
                }

                PnPDataGridViewRow row = dm.DMDataView.Rows[args.RowIndex];

                if (!dm.DMDataView.Columns.Contains(PnPDatabase.PnPID))
                {
                    args.Cancel = false;
                    return;
                }

                object o = dm.DMDataView.Rows[args.RowIndex][PnPDatabase.PnPID];
                if (o == null || o == System.DBNull.Value)
                {
                    args.Cancel = false;
                    return;
                }
                int rowId = Convert.ToInt32(o);
                if (rowId < 0)
                    return;

                string columnName = dm.DMDataView.Columns[args.ColumnIndex].DataPropertyName;

                // Centre-of-gravity columns: the new cell text is passed to PartUtils.UpdateCOG
                // with the column name as given.
                if (columnName.Equals("COG X") || columnName.Equals("COG Y") || columnName.Equals("COG Z"))
                {
                    object cellVal = row[args.ColumnIndex];
                    if (cellVal != null)
                    {
                        PartUtils.UpdateCOG(rowId, columnName, cellVal.ToString());
                    }
                }

                // LinearWeight is handled only for objects that have a Weight property to derive.
                if (dm.DMDataView.Columns[args.ColumnIndex].DataPropertyName.Equals("LinearWeight") && dlm.HasProperty(rowId, "Weight"))
                {
                    StringCollection lProp = new StringCollection();
                    StringCollection lVal = new StringCollection();
                    object obj = row[args.ColumnIndex];
                    // A cleared linear weight sets Weight to "0".
                    if (obj == null || obj == System.DBNull.Value)
                    {
                        lProp.Add("Weight");
                        lVal.Add("0");
                        dlm.SetProperties(rowId, lProp, lVal);
                    }
                    else
                    {
                        // CutLength is preferred over Length. If neither exists, no property is
                        // requested, and Weight is written only when a value comes back.
                        if (dlm.HasProperty(rowId, "CutLength"))
                            lProp.Add("CutLength");
                        else if (dlm.HasProperty(rowId, "Length"))
                            lProp.Add("Length");
                        StringCollection nVal = dlm.GetProperties(rowId, lProp, true);
                        if (nVal != null && nVal.Count > 0)
                        {
                            try
                            {
                                double lwVal = 0;
                                double.TryParse(obj.ToString(), out lwVal);
                                double lVal1 = 0;
                                double.TryParse(nVal[0], out lVal1);
                                var pPrj = GetCurrentDMProjectPart(dm) as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
                                if (pPrj != null)
                                {
                                    // Weight = linear weight × length ÷ factor, where the factor
                                    // is 12 for fractional-inch projects and 1000 otherwise. For
                                    // example, 2.5 with a CutLength of 4000 in a metric project
                                    // gives 2.5 × 4000 ÷ 1000 = 10; 3 with a length of 24 in a
                                    // fractional-inch project gives 3 × 24 ÷ 12 = 6. Text that
                                    // fails to parse counts as 0.
                                    double convfactor = pPrj.ProjectUnitsType.Equals(Autodesk.ProcessPower.ProjectManager.ProjectUnitsType.kFractionalInch) ? 12 : 1000;
                                    double wVal = lwVal * lVal1 / convfactor;
                                    lProp.Clear();
                                    lProp.Add("Weight");
                                    lVal.Add(wVal.ToString());
                                    dlm.SetProperties(rowId, lProp, lVal);
                                    args.Cancel = true;
                                }
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                    }
                    // Runs even when the Weight recomputation above was skipped. A DBNull cell
                    // converts to an empty string here.
                    PartUtils.UpdateCOG(rowId, "LinearWeight", row[args.ColumnIndex].ToString());
                }
                // A direct Weight edit also updates the centre of gravity.
                if (dm.DMDataView.Columns[args.ColumnIndex].DataPropertyName.Equals("Weight"))
                {
                    PartUtils.UpdateCOG(rowId, "Weight", row[args.ColumnIndex].ToString());
                }
            }
            catch (Exception exc)
            {
            }
            // Runs after the try/catch, so exceptions and completed edits both end with Cancel
            // set; only the early returns skip it.
            args.Cancel = true;

        }

        /// <summary>
        /// Weight columns: any value whose text starts with "-" is refused. Spec column: when the
        /// value really changes on a part drawn in the active drawing, the pending substitution is
        /// stored in the static fields and PLANTDMSUBSTITUTE is queued, and the grid's own edit is
        /// cancelled; the command refreshes the frame after substituting.
        /// </summary>
        private void DMDataView_CellValidating(object sender, PnPDMCellValidatingEventArgs args)
        {
            PnPDataManager.PnPDataManager dm = args.DataManager;

            Autodesk.ProcessPower.P3dProjectParts.PipingProject prj = this.GetCurrentDMProjectPart(dm) as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
            if (prj == null)
                return;

            if (args.RowIndex < 0 || args.ColumnIndex < 0)
                return;

            DataLinksManager dlm = prj.DataLinksManager;
            PnPDataGridViewRow row = dm.DMDataView.Rows[args.RowIndex];
            string columnName = dm.DMDataView.Columns[args.ColumnIndex].DataPropertyName;

            // Column names are compared ignoring case, so "weight" and "LINEARWEIGHT" are checked
            // too. A DBNull value is accepted, for example when a cell is cleared.
            if (string.Compare(columnName, "LinearWeight", StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(columnName, "Weight", StringComparison.OrdinalIgnoreCase) == 0)
            {
                string str = string.Empty;
                if (args.Value != System.DBNull.Value)
                {
                    if (args.Value.ToString().StartsWith("-", StringComparison.Ordinal))
                    {
                        args.Cancel = true;
                    }
                }
                return;
            }

            // Only the Spec column drives substitution; every other column returns without
            // changing args.
            if (string.Compare(columnName, SpecProperty, StringComparison.OrdinalIgnoreCase) != 0)
                return;

            Document dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (dwg == null)
                return;

            try
            {
                int rowId = -1;
                if (dm.DMDataView.Columns.Contains(PnPDatabase.PnPID))
                    rowId = Convert.ToInt32(row[PnPDatabase.PnPID]);

                Autodesk.AutoCAD.DatabaseServices.Database db = dwg.Database;
                int dwgId = dlm.GetDrawingId(db);
                if (dwgId <= 0)
                    return;

                // Reset before the search, so only an object id from the active drawing is kept;
                // when none is found, validation ends without queuing anything.
                s_ppid = PpObjectId.Null;
                if (dlm.HasLinks(rowId, false))
                {
                    PpObjectIdArray ppids = dlm.FindAcPpObjectIds(rowId, false);
                    foreach (PpObjectId ppid in ppids)
                    {
                        if (ppid.DwgId == dwgId)
                        {
                            s_ppid = ppid;
                            break;
                        }
                    }
                }

                if (s_ppid.Equals(PpObjectId.Null))
                    return;

                string curval = string.Empty;
                object objVal = row[columnName];
                if (objVal != System.DBNull.Value)
                    curval = objVal.ToString();
                string newval = string.Empty;

                if (args.Value != System.DBNull.Value)
                    newval = args.Value.ToString();
                // The comparison ignores case, so changing "CS150" to "cs150" counts as no change
                // and queues nothing.
                if (string.Compare(newval, curval, StringComparison.OrdinalIgnoreCase) == 0)
                    return;

                // These fields are the hand-off to SubstitutePart, which runs later as a command
                // and clears them in its finally block.
                s_value = newval;
                s_classname = dlm.GetObjectClassname(rowId);
                s_colname = columnName;
                s_rowid = rowId;
                s_dm = dm;

                // When the editor is not quiescent, an extra string is queued ahead of the
                // command.
                if (!dwg.Editor.IsQuiescent)
                    dwg.SendStringToExecute("\x0003\x0003", true, false, false);

                // The command is queued instead of run directly, so it executes after this grid
                // event has returned.
                dwg.SendStringToExecute("_.PLANTDMSUBSTITUTE\n", true, false, false);

                args.Cancel = true;
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Formats a grid cell through FormatValue. The row id comes from the PnPID column and is
        /// -1 when that column is missing or null; FormatValue only needs it for the Size column.
        /// </summary>
        private void PnPDataManager_CellFormatting(object sender, PnPDataManagerCellFormattingEventArgs args)
        {
            if (args.ColumnIndex < 0 || args.RowIndex < 0)
                return;

            PnPDataManager.PnPDataManager dm = args.DataManager;
            Autodesk.ProcessPower.P3dProjectParts.PipingProject pp = this.GetCurrentDMProjectPart(dm) as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
            if (pp == null)
                return;

            PnPDataGridViewRow r = dm.DMDataView.Rows[args.RowIndex];
            PnPDataGridViewColumn c = dm.DMDataView.Columns[args.ColumnIndex];
            int rowid = -1;

            if (dm.DMDataView.Columns.Contains(PnPDatabase.PnPID))
            {
                object o = r[PnPDatabase.PnPID];
                if (!Convert.IsDBNull(o))
                    rowid = Convert.ToInt32(o);
            }

            string colname = c.DataPropertyName;
            object val = r[args.ColumnIndex];
            string fval = string.Empty;
            if (FormatValue(pp, rowid, colname, val, out fval))
            {
                args.Value = fval;
                args.FormattingApplied = true;
            }
        }

        /// <summary>
        /// Export uses the same FormatValue as the grid, so exported values for Size,
        /// LockedTimestamp and Locked match what the grid displays.
        /// </summary>
        private void dm_ExportValueFormatting(object sender, ExportValueFormattingEventArgs e)
        {
            Autodesk.ProcessPower.P3dProjectParts.PipingProject pp = e.Project as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
            if (pp == null || e.Column == null)
                return;

            string fval;
            if (FormatValue(pp, e.RowId, e.Column.Name, e.Value, out fval))
            {
                e.Value = fval;
                e.FormattingApplied = true;
            }
            return;
        }

        /// <summary>
        /// Returns true with fval filled when it rewrote the value, and false to keep the original.
        /// Size is rewritten only with native-size display on and the part found. LockedTimestamp
        /// is rewritten when not null. Locked is always rewritten, with null shown as unlocked. Any
        /// exception gives false.
        /// </summary>
        private bool FormatValue(Autodesk.ProcessPower.P3dProjectParts.PipingProject pipingProject, int rowid, string colname, object val, out string fval)
        {
            fval = string.Empty;
            try
            {
                if (string.Compare(colname, SizeProp, StringComparison.Ordinal) == 0)
                {
                    if (m_settings != null && m_settings.DisplayNativeSize)
                    {
                        var p3dDLM = pipingProject.DataLinksManager3d;
                        var part = p3dDLM.ProjectPartsRepository.FindPart(rowid);
                        if (part != null)
                        {
                            fval = Part.FormatSizeDisplay(part[SizeProp] as string, p3dDLM.NDUnits, m_settings.DisplayNativeSize, part.NominalDiameter.EUnits);
                            return true;
                        }
                    }
                }
                else if (string.Compare(colname, LockedTimeProp, StringComparison.Ordinal) == 0)
                {
                    if (!Convert.IsDBNull(val))
                    {
                        // The stored value is a tick count. DateTime(ticks) has an Unspecified
                        // kind, which ToLocalTime treats as UTC, and "G" then gives the short date
                        // plus the long time in the current culture.
                        var ticks = Convert.ToInt64(val);
                        DateTime dt = new DateTime(ticks);
                        fval = dt.ToLocalTime().ToString("G");
                        return true;
                    }
                }
                else if (string.Compare(colname, LockedProp, StringComparison.Ordinal) == 0)
                {
                    bool lockedStatus = false;
                    if (!Convert.IsDBNull(val))
                    {
                        lockedStatus = Convert.ToBoolean(val);
                    }
                    fval = string.Empty;
                    if (lockedStatus)
                    {
                        fval = PnP3dDataManagerResources.Locked;
                    }
                    else
                    {
                        fval = PnP3dDataManagerResources.Unlocked;
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Area mode exists only when DMViewType equals "Area" ignoring case. For example, "area"
        /// gives false (area mode), while "Classic" or a missing variable gives true (classic
        /// mode).
        /// </summary>
        private bool IsClassicMode(Autodesk.ProcessPower.ProjectManager.Project prj)
        {
            string mode = string.Empty;
            if (s_bIgnoreProjectModeSetting)
                return s_bClassicMode;
            if (!prj.GetProjectVariable(DMViewType, ref mode))
                return true;
            if (string.Compare(mode, AreaMode, StringComparison.OrdinalIgnoreCase) == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Gives true only for DMViewType "Area". A missing variable gives false here and true from
        /// IsClassicMode, so such a project keeps its classic modes and gets no 3D modes.
        /// </summary>
        private bool HideClassicModes(Autodesk.ProcessPower.ProjectManager.Project prj)
        {
            if (s_bIgnoreProjectModeSetting)
                return s_bHideClassicModes;
            string mode = string.Empty;
            if (!prj.GetProjectVariable(DMViewType, ref mode))
                return false;
            if (string.Compare(mode, AreaMode, StringComparison.OrdinalIgnoreCase) == 0)
                return true;
            return false;
        }

        /// <summary>
        /// In area mode, when the 3D modes are not yet present, the classic and report modes are
        /// removed before the 3D modes are added. The report mode is added again after the 3D
        /// modes. Classic labels are then adjusted, which only affects classic modes still present,
        /// and the view-type control is shown for the piping part.
        /// </summary>
        private void SwitchTo3dMode(PnPDataManager.PnPDataManager dataManager, Autodesk.ProcessPower.ProjectManager.Project prj)
        {
            if (!dataManager.DMModes.Contains(DrawingMode3d) && this.HideClassicModes(prj))
            {
                this.RemoveDefaultModes(dataManager);
                this.RemoveReportMode(dataManager);
            }

            if (!IsClassicMode(prj))
            {
                this.Add3dModes(dataManager);
                this.AddReportMode(dataManager);
            }

            this.RenameDefaultMode(dataManager, prj, true);
            this.ShowViewType(dataManager, prj);
        }

        /// <summary>
        /// Area-mode refresh path: removing any classic mode also removes the report mode, and the
        /// report mode is added back only when the 3D modes had to be added.
        /// </summary>
        private void SwitchTo3dMode2(PnPDataManager.PnPDataManager dataManager)
        {
            if (this.HideClassicModesIn3d(dataManager))
            {
                this.RemoveReportMode(dataManager);
            }
            if (this.Add3dModes(dataManager))
                this.AddReportMode(dataManager);

        }

        /// <summary>
        /// Mirror of SwitchTo3dMode2: removing any 3D mode also removes the report mode, and the
        /// report mode is added back only when classic modes had to be added.
        /// </summary>
        private void SwitchToDefaultMode(PnPDataManager.PnPDataManager dataManager)
        {
            if (this.Remove3dModes(dataManager))
            {
                this.RemoveReportMode(dataManager);
            }

            if (this.AddDefaultModes(dataManager))
                this.AddReportMode(dataManager);
        }

        /// <summary>
        /// Sets the classic mode labels. For 3D use, the labels are the 3D drawing and project
        /// names, with " - classic" appended when the project is in area mode, where they sit
        /// beside the 3D modes. Otherwise the drawing mode gets the standard text, and the project
        /// mode gets the standard text only when the active drawing belongs to the P&amp;ID part.
        /// </summary>
        private void RenameDefaultMode(PnPDataManager.PnPDataManager dataManager, Autodesk.ProcessPower.ProjectManager.Project prj, bool bFor3dMode)
        {
            if (dataManager == null)
                return;

            if (dataManager.DMModes.Contains("DrawingView"))
            {
                PnPDataManagerMode mode = dataManager.DMModes["DrawingView"];
                string newtext = string.Empty;
                if (bFor3dMode)
                {
                    newtext = PnP3dDataManagerResources.DrawingModeName;
                    if (prj != null && !this.IsClassicMode(prj))
                    {
                        newtext = string.Format("{0} - classic", PnP3dDataManagerResources.DrawingModeName);
                    }
                }
                else
                {
                    newtext = PnPDataManagerModes.DrawingModeText;
                }
                mode.ModeText = newtext;
            }

            if (dataManager.DMModes.Contains("ProjectView"))
            {
                PnPDataManagerMode mode = dataManager.DMModes["ProjectView"];
                string newtext = PnP3dDataManagerResources.ProjectModelName;
                if (bFor3dMode)
                {
                    if (prj != null && !this.IsClassicMode(prj))
                    {
                        newtext = string.Format("{0} - classic", PnP3dDataManagerResources.ProjectModelName);
                    }
                }
                else
                {
                    if (this.DoesCurrentDwgBelongtoPnIDProject())
                        newtext = PnPDataManagerModes.ProjectModeText;
                }
                mode.ModeText = newtext;
            }
            dataManager.DMModes.Refresh();
        }

        /// <summary>
        /// Sets only the project view label: the 3D project name when bFor3d is true, the standard
        /// project text otherwise. A null mode, or any SystemException from the lookup, leaves the
        /// label unchanged.
        /// </summary>
        private void SetProjectDataItem(PnPDataManager.PnPDataManager dataManager, bool bFor3d)
        {
            if (dataManager == null)
                return;

            try
            {
                PnPDataManagerMode mode = dataManager.DMModes["ProjectView"];
                if (mode == null)
                    return;
                if (bFor3d)
                    mode.ModeText = PnP3dDataManagerResources.ProjectModelName;
                else
                    mode.ModeText = PnPDataManagerModes.ProjectModeText;
                dataManager.DMModes.Refresh();
            }
            catch (SystemException exc)
            {
                // ignored
            }
        }

        /// <summary>
        /// Returns true when at least one 3D mode was added. Callers use that to decide whether to
        /// add the report mode again after the 3D modes.
        /// </summary>
        private bool Add3dModes(PnPDataManager.PnPDataManager dataManager)
        {
            bool bChanged = false;
            if (!dataManager.DMModes.Contains(DrawingMode3d))
            {
                Bitmap bitmap = PnPDataManagerModes.DrawingModeBitmap;
                dataManager.DMModes.AddMode(DrawingMode3d,
                    PnP3dDataManagerResources.DrawingModeName, PnPModeType.BuiltIn,
                    bitmap);
                bChanged = true;
            }
            if (!dataManager.DMModes.Contains(ProjectMode3d))
            {
                Bitmap bitmap = PnPDataManagerModes.ProjectModeBitmap;
                dataManager.DMModes.AddMode(ProjectMode3d,
                    PnP3dDataManagerResources.ProjectModelName, PnPModeType.BuiltIn,
                    bitmap);
                bChanged = true;
            }
            return bChanged;
        }

        /// <summary>
        /// Each 3D mode's tree view is removed before the mode itself. Returns true when either
        /// mode was removed.
        /// </summary>
        private bool Remove3dModes(PnPDataManager.PnPDataManager dataManager)
        {
            bool bChanged = false;
            if (dataManager.DMModes.Contains(DrawingMode3d))
            {
                dataManager.DMTreeView.RemoveTreeView(DrawingMode3d);
                dataManager.DMModes.RemoveMode(DrawingMode3d);
                bChanged = true;
            }
            if (dataManager.DMModes.Contains(ProjectMode3d))
            {
                dataManager.DMTreeView.RemoveTreeView(ProjectMode3d);
                dataManager.DMModes.RemoveMode(ProjectMode3d);
                bChanged = true;
            }
            return bChanged;
        }

        private void RemoveReportMode(PnPDataManager.PnPDataManager dataManager)
        {
            if (dataManager.DMModes.Contains("ReportView"))
            {
                dataManager.DMModes.RemoveMode("ReportView");
            }
        }

        /// <summary>
        /// Adds the report view only when it is absent, so repeated switching does not add it
        /// twice.
        /// </summary>
        private void AddReportMode(PnPDataManager.PnPDataManager dataManager)
        {
            if (!dataManager.DMModes.Contains("ReportView"))
                dataManager.DMModes.AddDefaultMode("ReportView");
        }

        /// <summary>
        /// Returns true when at least one classic mode was added; SwitchToDefaultMode uses that to
        /// re-add the report mode.
        /// </summary>
        private bool AddDefaultModes(PnPDataManager.PnPDataManager dataManager)
        {
            bool bChanged = false;
            if (!dataManager.DMModes.Contains("DrawingView"))
            {
                dataManager.DMModes.AddDefaultMode("DrawingView");
                bChanged = true;
            }
            if (!dataManager.DMModes.Contains("ProjectView"))
            {
                dataManager.DMModes.AddDefaultMode("ProjectView");
                bChanged = true;
            }
            return bChanged;
        }

        private bool RemoveDefaultModes(PnPDataManager.PnPDataManager dataManager)
        {
            bool bChanged = false;
            if (dataManager.DMModes.Contains("DrawingView"))
            {
                dataManager.DMModes.RemoveMode("DrawingView");
                bChanged = true;
            }
            if (dataManager.DMModes.Contains("ProjectView"))
            {
                dataManager.DMModes.RemoveMode("ProjectView");
                bChanged = true;
            }
            return bChanged;
        }

        /// <summary>
        /// Hiding classic modes in 3D means removing them; the result tells the caller whether any
        /// were removed.
        /// </summary>
        private bool HideClassicModesIn3d(PnPDataManager.PnPDataManager dataManager)
        {
            return this.RemoveDefaultModes(dataManager);
        }

        /// <summary>
        /// Full reset order: 3D and report modes out, classic modes in, 3D modes back only in area
        /// mode, report mode last, then the labels.
        /// </summary>
        private void AddClassicModesIn3d(PnPDataManager.PnPDataManager dataManager, Autodesk.ProcessPower.ProjectManager.Project prj)
        {
            this.Remove3dModes(dataManager);
            this.RemoveReportMode(dataManager);
            this.AddDefaultModes(dataManager);
            if (!this.IsClassicMode(prj))
                this.Add3dModes(dataManager);
            this.AddReportMode(dataManager);
            this.RenameDefaultMode(dataManager, prj, true);
        }


        /// <summary>
        /// Rebuilds the tree of modeId and returns whether a 3D tree was built. Non-piping parts
        /// give false. A hidden manager without bForce gives true with no work, so the mode change
        /// counts as handled. An empty id gives false. Any other mode id is cleared and shown, and
        /// gives false.
        /// </summary>
        private bool RefreshView(PnPDataManager.PnPDataManager dataManager, string modeId, bool bForce)
        {
            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dataManager);
            if (dlm == null)
                return false;

            if (!dataManager.Visible && !bForce)
            {
                return true;
            }

            if (string.IsNullOrEmpty(modeId))
            {
                return false;
            }
            if (dataManager.DMModes.CurrentMode != null)
            {
                if (dataManager.DMModes.CurrentMode.ModeId == modeId)
                {
                    // The tree view and its context menu are created only the first time the
                    // current mode is shown; later refreshes reuse both.
                    if (!dataManager.DMTreeView.DoesTreeExist(dataManager.DMModes.CurrentMode.ModeId))
                    {
                        dataManager.DMTreeView.CreateAndAppendTreeView(dataManager.DMModes.CurrentMode.ModeId);
                        this.AddContextMenuIn3d(dataManager);
                    }
                }
            }

            dataManager.DMTreeView.ClearCustomTreeView(modeId);

            PnPDatabase dataLinksDB = dlm.GetPnPDatabase();
            bool bAdded = false;

            if (modeId == DrawingMode3d)
            {

                // 3D drawing mode: one root node built from the active drawing's row in the
                // drawings table. The node is named by that row id and labelled with the drawing's
                // Area value.
                Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                int dwgId = dlm.GetDrawingId(db);
                PnPRow dwgRow = dataLinksDB.GetRow(dwgId);
                this.AddAreaNode(dataManager, modeId, dwgRow, null);
                bAdded = true;
            }
            else if (modeId == ProjectMode3d)
            {
                // 3D project mode: drawings of type 'DWG', sorted by Area, are grouped. A drawing
                // without an area gets its own node, named by its row id. Consecutive drawings
                // sharing an area collapse into one node named by the area, which is emitted when
                // the area changes or after the last row.
                List<PnPSortItem> sortItems = new List<PnPSortItem>();
                sortItems.Add(new PnPSortItem(AreaProperty, ListSortDirection.Ascending));
                PnPSelectFilter filter = dataLinksDB.Tables[DrawingsTable].PrepareFilter("PnPType='DWG'", sortItems);
                PnPRow[] rows = filter.Execute(null, true, false);
                string curArea = string.Empty;
                string nodename;
                ArrayList arl = new ArrayList(rows.Length);
                // Trace for areas ["", "Unit1", "Unit1", "Unit2"]: the blank drawing gets a row
                // node; "Unit1" is held while it repeats and emitted when "Unit2" arrives; "Unit2"
                // is emitted after the loop. A blank row that follows an area first emits the held
                // area.
                foreach (PnPRow r in rows)
                {
                    if (r.IsNull(AreaProperty) || string.IsNullOrEmpty((string)r[AreaProperty]))
                    {
                        if (!string.IsNullOrEmpty(curArea))
                        {
                            nodename = MakeAreaOrderingName(null, curArea);
                            if (nodename != null)
                                arl.Add(new AreaNode(nodename, null, curArea));
                        }
                        nodename = MakeAreaOrderingName(r, null);
                        if (nodename != null)
                            arl.Add(new AreaNode(nodename, r, null));
                        curArea = string.Empty;
                        continue;
                    }
                    string area = (string)r[AreaProperty];
                    if (!string.IsNullOrEmpty(curArea) && string.Compare(curArea, area, StringComparison.Ordinal) != 0)
                    {
                        nodename = MakeAreaOrderingName(null, curArea);
                        if (nodename != null)
                            arl.Add(new AreaNode(nodename, null, curArea));
                    }
                    curArea = area;
                }
                if (!string.IsNullOrEmpty(curArea))
                {
                    nodename = MakeAreaOrderingName(null, curArea);
                    if (nodename != null)
                        arl.Add(new AreaNode(nodename, null, curArea));
                }
                filter.Dispose();

                // Nodes are put in order with AreaNode's own comparison before being added to the
                // tree.
                arl.Sort();

                foreach (AreaNode an in arl)
                {
                    this.AddAreaNode(dataManager, modeId, an.row, an.area);
                }
                bAdded = true;
            }
            dataManager.DMTreeView.ShowTreeView(modeId);
            this.ShowViewType(dataManager, modeId);
            return bAdded;
        }

        /// <summary>
        /// Gives the current mode's tree an image list holding only the lock icon.
        /// </summary>
        private void SetImageList(PnPDataManager.PnPDataManager dataManager)
        {
            ImageList list = new ImageList();

            list.Images.Add(PnP3dDataManagerResources.lock_16);
            string mode = dataManager.DMModes.CurrentMode.ModeId;
            dataManager.DMTreeView.SetImageList(mode, list);
        }

        /// <summary>
        /// The display name from MakeAreaAttributes is used as the AreaNode ordering key; it is
        /// null only when both row and area are null.
        /// </summary>
        private string MakeAreaOrderingName(PnPRow row, string area)
        {
            string dispname = string.Empty;
            string nodename = string.Empty;
            int rowid = -1;
            if (!MakeAreaAttributes(row, area, out nodename, out dispname, out rowid))
                return null;
            return dispname;
        }

        /// <summary>
        /// With a row: the node name is the row id, and the display name is the cleaned Area or
        /// UndefinedArea. For example, row 12 with Area "Unit/1" gives "12" and "Unit1". With only
        /// an area: both names are the cleaned area and rowid is -1. With neither: false.
        /// </summary>
        private bool MakeAreaAttributes(PnPRow row, string area, out string nodename, out string dispname, out int rowid)
        {
            dispname = string.Empty;
            nodename = string.Empty;
            rowid = -1;
            if (row != null)
            {
                if (row.IsNull(AreaProperty) || string.IsNullOrEmpty((string)row[AreaProperty]))
                {
                    dispname = PnP3dDataManagerResources.UndefinedArea;
                }
                else
                {
                    dispname = MakeValidName((string)row[AreaProperty], PnP3dDataManagerResources.UndefinedArea);
                }
                nodename = row.RowId.ToString();
                rowid = row.RowId;
            }
            else if (area != null)
            {
                area = MakeValidName(area, PnP3dDataManagerResources.UndefinedArea);
                dispname = area;
                nodename = area;
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Adds a root node and stores PnP3dAreaTreeNodeData with the row id and the area as passed
        /// in, not the cleaned display name, so GetAreaDwgId can filter drawings on the exact
        /// stored value. Child groups are added in placeholder form.
        /// </summary>
        private PnPTagInfo AddAreaNode(PnPDataManager.PnPDataManager dataManager, string modeId, PnPRow row, string area)
        {
            string dispname = string.Empty;
            string nodename = string.Empty;
            int rowid = -1;
            if (!MakeAreaAttributes(row, area, out nodename, out dispname, out rowid))
                return null;

            PnPTagInfo areaInfo = dataManager.DMTreeView.AddChildNode(modeId, null, nodename, dispname);
            if (areaInfo != null)
            {
                areaInfo.SetData(NodeData3d, new PnP3dAreaTreeNodeData(rowid, area));

                if (areaInfo != null)
                {
                    this.AddAreaChildrenNodes(dataManager, modeId, areaInfo, true);
                }
            }
            return areaInfo;
        }

        /// <summary>
        /// Only pipelines and structural nodes are repopulated; any other node with 3D data returns
        /// true unchanged, and a node without it returns false. It reads the current mode's id, so
        /// a mode must be current.
        /// </summary>
        private bool AddChildrenNodes(PnPDataManager.PnPDataManager dataManager, PnPTagInfo tagInfo)
        {
            Autodesk.ProcessPower.ProjectManager.Project prj = dataManager.CurrentProjectPart;
            PnPDataManagerMode mode = dataManager.DMModes.CurrentMode;
            PnP3dTreeNodeData nodeData = tagInfo.GetData(NodeData3d) as PnP3dTreeNodeData;
            if (nodeData == null)
                return false;

            if (nodeData.NodeType == PnP3dTreeNodeType.Pipelines)
                AddPipelineNodes(dataManager, mode.ModeId, tagInfo, false);
            if (nodeData.NodeType == PnP3dTreeNodeType.Structural)
                AddStructureNodes(dataManager, mode.ModeId, tagInfo, false);
            return true;
        }

        /// <summary>
        /// Adds the fixed child groups of an area node, skipping any group already present:
        /// equipment, pipelines, pipe bends (only when that table exists) and structural. The
        /// pipelines node always has its children re-synced. Structural subclasses are added only
        /// when the structural node is created here.
        /// </summary>
        private void AddAreaChildrenNodes(PnPDataManager.PnPDataManager dataManager, string modeId, PnPTagInfo ownerTagInfo, bool bPlaceholders)
        {
            PnPTagInfo[] exNodes = dataManager.DMTreeView.GetChildrenNodes(ownerTagInfo);
            {
                if (this.FindChildByType(dataManager, ownerTagInfo, PnP3dTreeNodeType.Equipment) == null)
                {
                    PnPTagInfo equipNode = dataManager.DMTreeView.AddChildNode(modeId, ownerTagInfo, EquipmentTable, PnP3dDataManagerResources.EquipmentNodeText);
                    if (equipNode != null)
                    {
                        equipNode.SetData(NodeData3d, new PnP3dTreeNodeData(PnP3dTreeNodeType.Equipment));
                    }
                }
            }

            {
                PnPTagInfo exTagInfo = this.FindChildByType(dataManager, ownerTagInfo, PnP3dTreeNodeType.Pipelines);
                if (exTagInfo == null)
                    exTagInfo = dataManager.DMTreeView.AddChildNode(modeId, ownerTagInfo, LineGroupTable, PnP3dDataManagerResources.PipeLinesNodeText);
                if (exTagInfo != null)
                {
                    // Node data is set again on an existing pipelines node as well, so its type is
                    // Pipelines however the node was created.
                    exTagInfo.SetData(NodeData3d, new PnP3dTreeNodeData(PnP3dTreeNodeType.Pipelines));
                    AddPipelineNodes(dataManager, modeId, exTagInfo, bPlaceholders);
                }
            }

            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dataManager);
            if (dlm != null && dlm.GetPnPDatabase().Tables.Contains("PipeBendGroup"))
            {
                if (this.FindChildByType(dataManager, ownerTagInfo, PnP3dTreeNodeType.PipeBend) == null)
                {
                    PnPTagInfo equipNode = dataManager.DMTreeView.AddChildNode(modeId, ownerTagInfo, "PipeBendGroup", PnP3dDataManagerResources.PipeBendNodeText);
                    if (equipNode != null)
                    {
                        equipNode.SetData(NodeData3d, new PnP3dTreeNodeData(PnP3dTreeNodeType.PipeBend, "PipeBendGroup"));
                    }
                }
            }

            {
                if (this.FindChildByType(dataManager, ownerTagInfo, PnP3dTreeNodeType.Structural) == null)
                {
                    PnPTagInfo structuralNode = dataManager.DMTreeView.AddChildNode(modeId, ownerTagInfo, StructuralTable, PnP3dDataManagerResources.StructuralNodeText);
                    if (structuralNode != null)
                    {
                        structuralNode.SetData(NodeData3d, new PnP3dTreeNodeData(PnP3dTreeNodeType.Structural, StructuralTable));
                        AddStructuralChildrenNodes(dataManager, modeId, structuralNode, bPlaceholders);
                    }
                }
            }
        }

        /// <summary>
        /// With placeholders, every table derived from SteelStructure is added. Otherwise only
        /// classes that GetClassesWithContent reports for the area's drawings are added. The whole
        /// subtree is skipped when SteelStructure itself has no content there.
        /// </summary>
        private void AddStructuralChildrenNodes(PnPDataManager.PnPDataManager dataManager, string modeId, PnPTagInfo tagInfo, bool bPlaceholders)
        {
            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dataManager);
            if (dlm == null)
                return;

            PnPDatabase db = dlm.GetPnPDatabase();
            if (db.Tables.Contains(StructuralTable))
            {
                Dictionary<string, bool> classes = null;
                PnPRowIdArray rowIds = this.GetAreaDwgId(dataManager, modeId, tagInfo);
                if (!bPlaceholders)
                {
                    classes = dlm.GetClassesWithContent(rowIds, false);
                }
                if (classes == null || classes.ContainsKey(StructuralTable))
                {
                    foreach (string derivedTable in db.Tables[StructuralTable].DerivedTables)
                    {
                        this.AddDerivedStructuralNode(dataManager, modeId, derivedTable, tagInfo, classes);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one class node under tagInfo and then recurses into its derived tables, skipping
        /// classes not in classes when a filter is given. The label is the localized part-table
        /// name when the project string table has one, and the table's display-name attribute
        /// otherwise.
        /// </summary>
        private PnPTagInfo AddDerivedStructuralNode(PnPDataManager.PnPDataManager dataManager, string modeId, string s,
            PnPTagInfo tagInfo, Dictionary<string, bool> classes)
        {
            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dataManager);
            if (dlm == null)
                return null;

            PnPTagInfo exTagInfo = null;
            PnPDatabase db = dlm.GetPnPDatabase();
            if (db.Tables.Contains(s))
            {
                if (classes == null || classes.ContainsKey(s))
                {
                    PnPTable table = db.Tables[s];
                    Autodesk.ProcessPower.ProjectManager.Project prj = dataManager.CurrentProjectPart;
                    string displayname = null;
                    if (prj != null)
                        prj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.kPartTables, s, ref displayname);

                    if (displayname == null)
                        displayname = table.GetTableAttributeValue(PnPDatabase.DisplayNameAttribute);

                    exTagInfo = dataManager.DMTreeView.AddChildNode(modeId, tagInfo, s, displayname);
                    if (exTagInfo != null)
                    {
                        exTagInfo.SetData(NodeData3d, new PnP3dTreeNodeData(PnP3dTreeNodeType.Structural, s));
                        foreach (string derivedTable in table.DerivedTables)
                        {
                            this.AddDerivedStructuralNode(dataManager, modeId, derivedTable, exTagInfo, classes);
                        }
                    }
                }
            }
            return exTagInfo;
        }

        /// <summary>
        /// Placeholder mode replaces the children with one "dummy" node (row id -1) without
        /// querying the drawings. Full mode compares the existing children with the line groups
        /// drawn in the area, and rebuilds only when they differ.
        /// </summary>
        private void AddPipelineNodes(PnPDataManager.PnPDataManager dataManager, string modeId, PnPTagInfo ownerTagInfo, bool bPlaceholder)
        {
            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dataManager);
            if (dlm == null)
                return;
            PnPDatabase db = dlm.GetPnPDatabase();
            if (!db.Tables.Contains(LineGroupTable))
                return;

            if (bPlaceholder)
            {
                dataManager.DMTreeView.RemoveChildrenNodes(ownerTagInfo);
                PnPTagInfo spi2 = dataManager.DMTreeView.AddChildNode(modeId, ownerTagInfo, "dummy", "dummy");
                if (spi2 != null)
                    spi2.SetData(NodeData3d, new PnP3dTreeNodeData(PnP3dTreeNodeType.Pipeline, LineGroupTable, -1));
            }
            else
            {
                // Rebuild triggers: an Area-type child, a different count, a row id with no child,
                // a child whose text differs from the row's pipeline text, or children left over.
                // For example, children {40:"L-100", 41:"L-101"} against rows 40 "L-100" and 41
                // "L-102" trigger a rebuild. The "dummy" placeholder, with row id -1, never
                // matches a row, so it is always replaced.
                bool bChange = false;
                Dictionary<int, PnPTagInfo> htTags = new Dictionary<int, PnPTagInfo>();
                PnPTagInfo[] children = dataManager.DMTreeView.GetChildrenNodes(ownerTagInfo);
                foreach (PnPTagInfo ch in children)
                {
                    PnP3dTreeNodeData nd = ch.GetData(NodeData3d) as PnP3dTreeNodeData;
                    if (nd.NodeType == PnP3dTreeNodeType.Area)
                    {
                        bChange = true;
                        break;
                    }
                    else if (nd != null)
                        htTags[nd.RowId] = ch;
                }
                PnPRow[] rows = this.GetLineGroupRowsInDwg(dataManager, modeId, ownerTagInfo);

                if (!bChange)
                {
                    if (rows.Length != htTags.Count)
                    {
                        bChange = true;
                    }
                    else
                    {
                        foreach (PnPRow row in rows)
                        {
                            string tag = this.MakePipelineNodeText(row);
                            PnPTagInfo ch = null;
                            if (htTags.TryGetValue(row.RowId, out ch))
                            {
                                if (string.Compare(ch.Text, tag, StringComparison.Ordinal) != 0)
                                {
                                    bChange = true;
                                    break;
                                }
                                htTags.Remove(row.RowId);
                            }
                            else
                            {
                                bChange = true;
                                break;
                            }
                        }
                        if (!bChange)
                            if (htTags.Count > 0)
                                bChange = true;
                    }
                }

                // The rebuild names each child by its line-group row id, which TreeNodeNeeded and
                // CustomViewSelectRows paths rely on, and labels it with the tag plus any lock
                // suffix.
                if (bChange)
                {
                    dataManager.DMTreeView.RemoveChildrenNodes(ownerTagInfo);
                    foreach (PnPRow row in rows)
                    {
                        string nodeName = row.RowId.ToString();
                        string tag = this.MakePipelineNodeTextWithLockStatus(row);
                        PnPTagInfo spi2 = dataManager.DMTreeView.AddChildNode(modeId, ownerTagInfo, nodeName, tag);
                        if (spi2 != null)
                            spi2.SetData(NodeData3d, new PnP3dTreeNodeData(PnP3dTreeNodeType.Pipeline, LineGroupTable, row.RowId));
                    }
                }
            }
        }

        /// <summary>
        /// A null, empty or "?" Tag is shown as the unassigned line number text; any other tag is
        /// shown as is.
        /// </summary>
        private string MakePipelineNodeText(PnPRow r)
        {
            string text = string.Empty;
            if (r.IsNull(TagProperty))
            {
                text = PnP3dDataManagerResources.UnassignedLineNumber;
            }
            else
            {
                text = (string)r[TagProperty];
                if (string.IsNullOrEmpty(text) || string.Compare(text, "?", StringComparison.Ordinal) == 0)
                {
                    text = PnP3dDataManagerResources.UnassignedLineNumber;
                }
            }
            return text;
        }

        /// <summary>
        /// Appends the locked-status text when the Locked column is true; null or false leaves the
        /// text unchanged.
        /// </summary>
        private string MakePipelineNodeTextWithLockStatus(PnPRow r)
        {
            string nodeText = this.MakePipelineNodeText(r);
            if (!r.IsNull(LockedProp) && (bool)r[LockedProp])
            {
                nodeText += " " + PnP3dDataManagerResources.LockedStatus;
            }
            return nodeText;
        }

        /// <summary>
        /// Unlike pipelines, the children are always removed and rebuilt. Classes are filtered by
        /// content in the area's drawings unless placeholders are requested, and the node's own
        /// class must pass that filter for any subclass to appear.
        /// </summary>
        private void AddStructureNodes(PnPDataManager.PnPDataManager dataManager, string modeId, PnPTagInfo ownerTagInfo, bool bPlaceholders)
        {
            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dataManager);
            if (dlm == null)
                return;

            PnPDatabase db = dlm.GetPnPDatabase();
            dataManager.DMTreeView.RemoveChildrenNodes(ownerTagInfo);
            PnP3dTreeNodeData nodeData = ownerTagInfo.GetData(NodeData3d) as PnP3dTreeNodeData;
            if (nodeData == null)
                return;
            string className = nodeData.ClassName;
            if (db.Tables.Contains(className))
            {
                Dictionary<string, bool> classes = null;
                if (!bPlaceholders)
                {
                    PnPRowIdArray rowIds = this.GetAreaDwgId(dataManager, modeId, ownerTagInfo);
                    classes = dlm.GetClassesWithContent(rowIds, false);
                }
                if (classes == null || classes.ContainsKey(className))
                {
                    foreach (string derivedTable in db.Tables[nodeData.ClassName].DerivedTables)
                    {
                        this.AddDerivedStructuralNode(dataManager, modeId, derivedTable, ownerTagInfo, classes);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first child whose 3D data has the requested type, or null. Children without
        /// 3D data are skipped.
        /// </summary>
        private PnPTagInfo FindChildByType(PnPDataManager.PnPDataManager dataManager, PnPTagInfo ownerTagInfo, PnP3dTreeNodeType ntype)
        {
            PnPTagInfo[] exChildren = dataManager.DMTreeView.GetChildrenNodes(ownerTagInfo);
            PnPTagInfo exTagInfo = null;
            foreach (PnPTagInfo ch in exChildren)
            {
                PnP3dTreeNodeData nd = ch.GetData(NodeData3d) as PnP3dTreeNodeData;
                if (nd != null && nd.NodeType == ntype)
                {
                    exTagInfo = ch;
                    break;
                }
            }
            return exTagInfo;
        }

        /// <summary>
        /// Menu items are found by their resource text key; nothing happens when the current mode
        /// has no tree or no menu strip.
        /// </summary>
        private void EnableContextMenu(PnPDataManager.PnPDataManager dataManager, string key, bool bEnable)
        {
            string modeId = dataManager.DMModes.CurrentMode.ModeId;
            if (!dataManager.DMTreeView.DoesTreeExist(modeId))
                return;
            PnPDataManagerContextMenuStrip cms = dataManager.DMTreeView.GetContextMenuStrip(modeId);
            if (cms == null)
                return;
            cms.GetMenuItem(key).Enabled = bEnable;
        }

        private void SetVisibleForMenuItem(PnPDataManager.PnPDataManager dataManager, string key, bool bVisible)
        {
            string modeId = dataManager.DMModes.CurrentMode.ModeId;
            if (!dataManager.DMTreeView.DoesTreeExist(modeId))
                return;
            PnPDataManagerContextMenuStrip cms = dataManager.DMTreeView.GetContextMenuStrip(modeId);
            if (cms == null)
                return;
            cms.GetMenuItem(key).Visible = bVisible;
        }

        /// <summary>
        /// Lock/unlock, quick iso, production iso and PCF export share one enable flag, which
        /// menu_Opening sets true only for pipeline nodes.
        /// </summary>
        private void EnableIsoContextMenuItems(PnPDataManager.PnPDataManager dataManager, bool bEnable)
        {
            PnPDataManagerMode mode = dataManager.DMModes.CurrentMode;
            if (!this.IsOurMode(mode))
                return;
            EnableLinkLockContextMenu(dataManager, dataManager.DMTreeView.CurrentNodeTag, bEnable);
            EnableContextMenu(dataManager, PnP3dDataManagerResources.CreateQuickIso, bEnable);
            EnableContextMenu(dataManager, PnP3dDataManagerResources.CreateProdIso, bEnable);
            EnableContextMenu(dataManager, PnP3dDataManagerResources.ExportToPCF, bEnable);
        }

        /// <summary>
        /// For a named line, lock and unlock are enabled as opposites from the line group's lock
        /// state. For an empty or unassigned line number, both are disabled.
        /// </summary>
        private void EnableLinkLockContextMenu(PnPDataManager.PnPDataManager dataManager, PnPTagInfo lineNode, bool bEnable)
        {
            bEnable = bEnable && (!string.IsNullOrEmpty(lineNode.Text) && lineNode.Text != PnP3dDataManagerResources.UnassignedLineNumber);
            if (bEnable)
            {
                bool locked = false;
                PnP3dTreeNodeData nodeData = (PnP3dTreeNodeData)lineNode.GetData(NodeData3d);
                if (nodeData != null || nodeData.NodeType == PnP3dTreeNodeType.Pipeline)
                {
                    var pPrj = GetCurrentDMProjectPart(dataManager) as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
                    if (pPrj != null && pPrj.DataLinksManager3d.IsLineGroupLocked(nodeData.RowId))
                    {
                        locked = true;
                    }
                }
                EnableContextMenu(dataManager, PnP3dDataManagerResources.LockLine, !locked);
                EnableContextMenu(dataManager, PnP3dDataManagerResources.UnlockLine, locked);
            }
            else
            {
                EnableContextMenu(dataManager, PnP3dDataManagerResources.LockLine, false);
                EnableContextMenu(dataManager, PnP3dDataManagerResources.UnlockLine, false);
            }
        }

        #region context_menu

        /// <summary>
        /// Builds the context menu for the current 3D tree; RefreshView calls it once, when that
        /// tree is first created. The resource texts used as item keys here are the same keys
        /// EnableContextMenu and SetVisibleForMenuItem look up, so they must match.
        /// </summary>
        private void AddContextMenuIn3d(PnPDataManager.PnPDataManager dataManager)
        {
            PnPDataManagerMode mode = dataManager.DMModes.CurrentMode;
            if (!this.IsOurMode(mode))
                return;

            PnPDataManagerContextMenuStrip cms = dataManager.DMTreeView.NewContextMenuStrip();
            cms.Opening += new PnPDMMenuStripEventHandler(menu_Opening);
            cms.AddMenuItem(PnP3dDataManagerResources.CollapseAll,
                new PnPDMMenuStripItemEventHandler(CollapseAll_Click));
            cms.AddMenuItem(PnP3dDataManagerResources.ExpandAll,
                new PnPDMMenuStripItemEventHandler(ExpandAll_Click));
            cms.AddSeparator();
            cms.AddMenuItem(PnP3dDataManagerResources.Export,
            new PnPDMMenuStripItemEventHandler(Export_Click));
            cms.AddMenuItem(PnP3dDataManagerResources.Import,
                new PnPDMMenuStripItemEventHandler(Import_click));
            cms.AddMenuItem(PnP3dDataManagerResources.Print,
                new PnPDMMenuStripItemEventHandler(Print_click));
            cms.AddSeparator();
            cms.AddMenuItem(PnP3dDataManagerResources.RemoveFilter,
                new PnPDMMenuStripItemEventHandler(RemoveFilter_click));
            cms.AddSeparator();
            cms.AddMenuItem(PnP3dDataManagerResources.ResetNodeColumnOrder,
                new PnPDMMenuStripItemEventHandler(ResetNodeColumnOrder_click));
            cms.AddMenuItem(PnP3dDataManagerResources.ResetAllChildNodeColumnOrders,
                new PnPDMMenuStripItemEventHandler(ResetChildNodeColumnOrders_click));
            cms.AddSeparator();
            cms.AddMenuItem(PnP3dDataManagerResources.LockLine,
                new PnPDMMenuStripItemEventHandler(LockLineItem_click));
            cms.AddMenuItem(PnP3dDataManagerResources.UnlockLine,
                new PnPDMMenuStripItemEventHandler(UnlockLineItem_click));
            cms.AddMenuItem(PnP3dDataManagerResources.CreateQuickIso,
                new PnPDMMenuStripItemEventHandler(QuickIsoItem_click));
            cms.AddMenuItem(PnP3dDataManagerResources.CreateProdIso,
                new PnPDMMenuStripItemEventHandler(ProdIsoItem_click));
            cms.AddMenuItem(PnP3dDataManagerResources.ExportToPCF,
                new PnPDMMenuStripItemEventHandler(PCFIsoItem_click));

            if (dataManager.DMTreeView.DoesTreeExist(mode.ModeId))
                dataManager.DMTreeView.AddTreeContextMenuStrip(mode.ModeId, cms);
        }

        /// <summary>
        /// Returns true, with the tag and row id as strings, only when the current node of a 3D
        /// mode is a pipeline. On any earlier exit sRowId stays "-1" and sTag stays empty.
        /// </summary>
        private bool GetCurrent3dLineGroupInfo(PnPDataManager.PnPDataManager dm, out string sTag, out string sRowId)
        {
            sTag = string.Empty;
            sRowId = Convert.ToString(-1);
            PnPDataManagerMode mode = dm.DMModes.CurrentMode;
            if (!this.IsOurMode(mode))
                return false;

            StringCollection path = dm.DMTreeView.CurrentNode;
            if (path == null || path.Count == 0)
                return false;
            PnPTagInfo ti = dm.DMTreeView.GetNodeTagInfo(mode.ModeId, path);
            if (ti == null)
                return false;
            PnP3dTreeNodeData nodeData = ti.GetData(NodeData3d) as PnP3dTreeNodeData;
            if (nodeData == null || nodeData.NodeType != PnP3dTreeNodeType.Pipeline)
                return false;

            DataLinksManager dlm = GetCurrentDMLinksMananger(dm);
            sTag = GetTagValueByRowId(dlm, nodeData.RowId);
            sRowId = Convert.ToString(nodeData.RowId);

            return true;
        }

        /// <summary>
        /// Empty on a null manager, a row id of -1, or no returned value; otherwise the first value
        /// returned for the Tag property.
        /// </summary>
        private string GetTagValueByRowId(DataLinksManager dlm, int rowId)
        {
            if (dlm == null || rowId == -1)
                return string.Empty;
            StringCollection propers = new StringCollection();
            propers.Add(TagProperty);
            StringCollection vals = dlm.GetProperties(rowId, propers, true);
            if (vals == null || vals.Count == 0)
                return string.Empty;
            return vals[0];
        }

        /// <summary>
        /// Sets menu state for the current node each time the menu opens. Exactly one of expand-all
        /// and collapse-all is visible. Remove-filter is enabled only for a filtered grid,
        /// reset-order only for a non-default column order, the line items only for pipeline nodes,
        /// and reset-children only when the node has children.
        /// </summary>
        void menu_Opening(object sender, PnPDMMenuStripEventArgs args)
        {
            PnPDataManagerMode mode = args.DataManager.DMModes.CurrentMode;
            if (!this.IsOurMode(mode))
                return;

            PnPDataManagerTreeView tv = args.DataManager.DMTreeView;
            if (tv == null)
                return;

            // Set menu item status based on tree contents
            PnPTagInfo current = args.DataManager.DMTreeView.CurrentNodeTag;
            if (current == null)
                return;
            PnP3dTreeNodeData nodeData = current.GetData(NodeData3d) as PnP3dTreeNodeData;
            if (nodeData == null)
                return;

            this.SetVisibleForMenuItem(args.DataManager, PnP3dDataManagerResources.ExpandAll, !tv.IsAllExpanded(mode.ModeId));
            this.SetVisibleForMenuItem(args.DataManager, PnP3dDataManagerResources.CollapseAll, tv.IsAllExpanded(mode.ModeId));

            this.EnableContextMenu(args.DataManager, PnP3dDataManagerResources.RemoveFilter, args.DataManager.DMDataView.Filtered);
            this.EnableContextMenu(args.DataManager, PnP3dDataManagerResources.ResetNodeColumnOrder, !args.DataManager.DMDataView.IsDefaultColumnOrder);

            this.EnableIsoContextMenuItems(args.DataManager, nodeData.NodeType == PnP3dTreeNodeType.Pipeline);

            // Children are read through m_dm, the manager received in Initialize, rather than
            // args.DataManager.
            PnPTagInfo[] childrenInfos = m_dm.DMTreeView.GetChildrenNodes(current);
            bool bEnable = childrenInfos != null && childrenInfos.Length != 0;
            this.EnableContextMenu(args.DataManager, PnP3dDataManagerResources.ResetAllChildNodeColumnOrders, bEnable);
        }

        /// <summary>
        /// The click handlers below ignore clicks unless the current mode is one of the 3D modes.
        /// </summary>
        void CollapseAll_Click(object sender, PnPDMMenuStripEventArgs e)
        {
            PnPDataManager.PnPDataManager dm = e.DataManager;
            PnPDataManagerMode mode = dm.DMModes.CurrentMode;
            if (!this.IsOurMode(mode))
                return;
            dm.DMTreeView.CollapseAll(mode.ModeId);
        }

        void ExpandAll_Click(object sender, PnPDMMenuStripEventArgs e)
        {
            PnPDataManager.PnPDataManager dm = e.DataManager;
            PnPDataManagerMode mode = dm.DMModes.CurrentMode;
            if (!this.IsOurMode(mode))
                return;
            dm.DMTreeView.ExpandAll(mode.ModeId);
        }

        void Export_Click(object sender, PnPDMMenuStripEventArgs e)
        {
            PnPDataManager.PnPDataManager dm = e.DataManager;
            PnPDataManagerMode mode = dm.DMModes.CurrentMode;
            if (!this.IsOurMode(mode))
                return;
            dm.ExportCurrentNode();
        }

        void Import_click(object sender, PnPDMMenuStripEventArgs e)
        {
            PnPDataManager.PnPDataManager dm = e.DataManager;
            PnPDataManagerMode mode = dm.DMModes.CurrentMode;
            if (!this.IsOurMode(mode))
                return;
            dm.ImportCurrentNode();
        }

        void Print_click(object sender, PnPDMMenuStripEventArgs e)
        {
            PnPDataManager.PnPDataManager dm = e.DataManager;
            PnPDataManagerMode mode = dm.DMModes.CurrentMode;
            if (!this.IsOurMode(mode))
                return;
            dm.PrintDataView();
        }

        void RemoveFilter_click(object sender, PnPDMMenuStripEventArgs e)
        {
            PnPDataManager.PnPDataManager dm = e.DataManager;
            PnPDataManagerMode mode = dm.DMModes.CurrentMode;
            if (!this.IsOurMode(mode))
                return;
            dm.RemoveDataViewFilter();
        }

        void ResetNodeColumnOrder_click(object sender, PnPDMMenuStripEventArgs e)
        {
            PnPDataManager.PnPDataManager dm = e.DataManager;
            PnPDataManagerMode mode = dm.DMModes.CurrentMode;
            if (!this.IsOurMode(mode))
                return;
            dm.ResetCurrentNodeColumnOrder();
        }

        /// <summary>
        /// After the user confirms, the current node's column order is reset, followed by every
        /// descendant's.
        /// </summary>
        void ResetChildNodeColumnOrders_click(object sender, PnPDMMenuStripEventArgs e)
        {
            PnPDataManager.PnPDataManager dm = e.DataManager;
            PnPDataManagerMode mode = dm.DMModes.CurrentMode;
            if (!this.IsOurMode(mode))
                return;
            if (!PnPDataManager.PnPDataManager.PromptResetColumnOrder())
                return;
            dm.ResetCurrentNodeColumnOrder();
            PnPTagInfo tinfo = dm.DMTreeView.CurrentNodeTag;
            this.ResetDerivedNodeOrder(dm, tinfo);
        }

        /// <summary>
        /// Depth-first over the node's children. Each node type maps to the view name its grid
        /// used: Area to "Area", pipelines to P3dLineGroup, a pipeline to EngineeringItems,
        /// equipment to Equipment, structural to its class name, pipe bends to PipeBendGroup.
        /// </summary>
        void ResetDerivedNodeOrder(PnPDataManager.PnPDataManager dm, PnPTagInfo tinfo)
        {
            PnPDataManagerMode mode = dm.DMModes.CurrentMode;
            PnPTagInfo[] tinfos = dm.DMTreeView.GetChildrenNodes(tinfo);
            if (tinfos == null || tinfos.Length == 0)
                return;
            foreach (PnPTagInfo ti in tinfos)
            {
                PnP3dTreeNodeData nodeData = ti.GetData(NodeData3d) as PnP3dTreeNodeData;
                string tableName = null;
                if (nodeData.NodeType == PnP3dTreeNodeType.Area)
                    tableName = AreaProperty;
                else if (nodeData.NodeType == PnP3dTreeNodeType.Pipelines)
                    tableName = LineGroupTable;
                else if (nodeData.NodeType == PnP3dTreeNodeType.Pipeline)
                    tableName = EngineeringItemsTable;
                else if (nodeData.NodeType == PnP3dTreeNodeType.Equipment)
                    tableName = EquipmentTable;
                else if (nodeData.NodeType == PnP3dTreeNodeType.Structural)
                    tableName = nodeData.ClassName;
                else if (nodeData.NodeType == PnP3dTreeNodeType.PipeBend)
                    tableName = "PipeBendGroup";
                if (tableName != null)
                    dm.ResetNodeColumnOrder(mode.ModeId, tableName);
                ResetDerivedNodeOrder(dm, ti);
            }
        }

        /// <summary>
        /// Locks the current pipeline only when it is unlocked, then rewrites the node text to show
        /// the locked suffix.
        /// </summary>
        void LockLineItem_click(object sender, PnPDMMenuStripEventArgs e)
        {
            var pPrj = GetCurrentDMProjectPart(e.DataManager) as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
            if (pPrj != null)
            {
                string sTag = string.Empty;
                string sRowId = string.Empty;
                if (this.GetCurrent3dLineGroupInfo(e.DataManager, out sTag, out sRowId))
                {
                    var iRowId = Convert.ToInt32(sRowId);
                    var p3dDLM = pPrj.DataLinksManager3d;
                    if (!p3dDLM.IsLineGroupLocked(iRowId))
                    {
                        p3dDLM.LockLineGroup(iRowId, true, true);
                        this.SetLineLockStatus(e.DataManager, e.DataManager.DMTreeView.CurrentNodeTag);
                    }
                }
            }
        }

        /// <summary>
        /// Unlocks the current pipeline only when it is locked, then rewrites the node text without
        /// the suffix.
        /// </summary>
        void UnlockLineItem_click(object sender, PnPDMMenuStripEventArgs e)
        {
            var pPrj = GetCurrentDMProjectPart(e.DataManager) as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
            if (pPrj != null)
            {
                string sTag = string.Empty;
                string sRowId = string.Empty;
                if (this.GetCurrent3dLineGroupInfo(e.DataManager, out sTag, out sRowId))
                {
                    int iRowId = Convert.ToInt32(sRowId);
                    var p3dDLM = pPrj.DataLinksManager3d;
                    if (p3dDLM.IsLineGroupLocked(iRowId))
                    {
                        p3dDLM.LockLineGroup(iRowId, false, true);
                        this.SetLineLockStatus(e.DataManager, e.DataManager.DMTreeView.CurrentNodeTag);
                    }
                }
            }
        }

        /// <summary>
        /// Passes a one-entry line list "tag;rowId", for example "L-100;40", with the unassigned
        /// text standing in for an empty tag. It sets the iso context, then calls the dialog steps
        /// in this order: create the dialog, fill the line list and the checked list, enable the
        /// filter, set up iso types, show the dialog. Exceptions are swallowed.
        /// </summary>
        void QuickIsoItem_click(object sender, PnPDMMenuStripEventArgs e)
        {
            try
            {
                string sTag = string.Empty;
                string sRowId = string.Empty;
                if (!this.GetCurrent3dLineGroupInfo(e.DataManager, out sTag, out sRowId))
                    return;
                if (string.IsNullOrEmpty(sTag))
                    sTag = PnP3dDataManagerResources.Unassigned;
                var lgI = sTag + ";" + sRowId;
                var lList = new List<string> { lgI };
                IsoUserSettings.IsoUIContext_Current = IsoUserSettings.IsoUIContext.QuickIso;
                Commands.arx_dialogSelectQuickIsoCreate();
                Commands.arx_setupLinesListUI(lList);
                Commands.arx_setupCheckedLinesListUI(lList);
                Commands.arx_setupFilterCheckedUI(true);
                Commands.arx_setupIsoTypesUI();
                Commands.arx_invokeQuickIsoLineNumberDialog();
            }
            catch { }
        }

        /// <summary>
        /// Same sequence as quick iso, with the production iso context and dialog.
        /// </summary>
        void ProdIsoItem_click(object sender, PnPDMMenuStripEventArgs e)
        {
            try
            {
                string sTag = string.Empty;
                string sRowId = string.Empty;
                if (!this.GetCurrent3dLineGroupInfo(e.DataManager, out sTag, out sRowId))
                    return;

                if (string.IsNullOrEmpty(sTag))
                    sTag = PnP3dDataManagerResources.Unassigned;
                var lgI = sTag + ";" + sRowId;
                var lList = new List<string> { lgI };
                IsoUserSettings.IsoUIContext_Current = IsoUserSettings.IsoUIContext.ProdIso;
                Commands.arx_dialogProductionIsoCreate();
                Commands.arx_setupLinesListUI(lList);
                Commands.arx_setupCheckedLinesListUI(lList);
                Commands.arx_setupFilterCheckedUI(true);
                Commands.arx_setupIsoTypesUI();
                Commands.arx_invokeProdIsoDialog();
            }
            catch { }
        }

        /// <summary>
        /// Same sequence as quick iso, with the PCF export context and dialog.
        /// </summary>
        void PCFIsoItem_click(object sender, PnPDMMenuStripEventArgs e)
        {
            try
            {
                string sTag = string.Empty;
                string sRowId = string.Empty;
                if (!this.GetCurrent3dLineGroupInfo(e.DataManager, out sTag, out sRowId))
                    return;

                if (string.IsNullOrEmpty(sTag))
                    sTag = PnP3dDataManagerResources.Unassigned;
                var lgI = sTag + ";" + sRowId;
                var lList = new List<string> { lgI };
                IsoUserSettings.IsoUIContext_Current = IsoUserSettings.IsoUIContext.ExportPcf;
                Commands.arx_dialogExportPCFCreate();
                Commands.arx_setupLinesListUI(lList);
                Commands.arx_setupCheckedLinesListUI(lList);
                Commands.arx_setupFilterCheckedUI(true);
                Commands.arx_setupIsoTypesUI();
                Commands.arx_invokeExportPCFDialog();
            }
            catch { }
        }

        #endregion context_menu
        #region common_code
        /// <summary>
        /// Builds a standalone data view for a node with the same node-type branches as
        /// NodeBecomeCurrent and returns its view name in name. Returns null outside the 3D modes,
        /// for nodes without 3D data, or when the query definition cannot be built.
        /// </summary>
        private PnPDataView MakeDataViewForNode(PnPDataManager.PnPDataManager dataManager, PnPTagInfo tagInfo, out string name)
        {
            name = string.Empty;
            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dataManager);
            if (dlm == null)
                return null;

            PnPDataManagerMode mode = dataManager.DMModes.CurrentMode;
            if (mode == null)
                return null;
            if (!this.IsOurMode(mode))
                return null;
            PnP3dTreeNodeData nodeData = tagInfo.GetData(NodeData3d) as PnP3dTreeNodeData;
            if (nodeData == null)
                return null;

            PnPDataView dataView = null;
            if (nodeData.NodeType == PnP3dTreeNodeType.Area)
            {
                PnPQueryDefinition queryDefinition = MakeAreaQueryDefinition(dataManager, tagInfo);
                if (queryDefinition != null)
                {
                    // Area rows here are structural, pipe run components, equipment and pipe bend
                    // groups from the area's drawings. A null from GetRowIdsToDisplay, for an area
                    // with no drawing, throws on AddLast.
                    PnPRowIdArray ids = this.GetRowIdsToDisplay(dataManager, mode.ModeId, tagInfo, StructuralTable);
                    foreach (int id in this.GetRowIdsToDisplay(dataManager, mode.ModeId, tagInfo, PipeRunComponentTable))
                    {
                        ids.AddLast(id);
                    }
                    foreach (int id in this.GetRowIdsToDisplay(dataManager, mode.ModeId, tagInfo, EquipmentTable))
                    {
                        ids.AddLast(id);
                    }
                    foreach (int id in this.GetRowIdsToDisplay(dataManager, mode.ModeId, tagInfo, "PipeBendGroup"))
                    {
                        ids.AddLast(id);
                    }
                    dataView = new PnPDataView(new PnPQuery(dlm.GetPnPDatabase(), queryDefinition), null, ids);
                    name = AreaProperty;
                }
            }
            else if (nodeData.NodeType == PnP3dTreeNodeType.Equipment)
            {
                PnPQueryDefinition queryDefinition = MakeEquipmentQueryDefinition(dataManager, mode.ModeId);
                if (queryDefinition != null)
                {
                    PnPRowIdArray ids = this.GetRowIdsToDisplay(dataManager, mode.ModeId, tagInfo, EquipmentTable);
                    dataView = new PnPDataView(new PnPQuery(dlm.GetPnPDatabase(), queryDefinition), null, ids);
                    dataView.Disconnected = true;
                    name = EquipmentTable;
                }
            }
            else if (nodeData.NodeType == PnP3dTreeNodeType.Structural)
            {
                PnPQueryDefinition queryDefinition = MakeStructuralQueryDefinition(dataManager, tagInfo);
                if (queryDefinition != null)
                {
                    PnPRowIdArray ids = this.GetRowIdsToDisplay(dataManager, mode.ModeId, tagInfo, nodeData.ClassName);

                    dataView = new PnPDataView(new PnPQuery(dlm.GetPnPDatabase(), queryDefinition), null, ids);
                    dataView.Disconnected = true;
                    name = nodeData.ClassName;
                }
            }
            else if (nodeData.NodeType == PnP3dTreeNodeType.Pipelines)
            {
                PnPQueryDefinition queryDefinition = MakePipelinesQueryDefinition(dataManager, tagInfo);
                if (queryDefinition != null)
                {
                    PnPRowIdArray ids = this.GetLineGroupIdsInDwg(dataManager, mode.ModeId, tagInfo);
                    dataView = new PnPDataView(new PnPQuery(dlm.GetPnPDatabase(), queryDefinition), null, ids);
                    dataView.Disconnected = true;
                    name = LineGroupTable;
                }
            }
            else if (nodeData.NodeType == PnP3dTreeNodeType.Pipeline)
            {
                PnPQueryDefinition queryDefinition = MakePipelineQueryDefinition(dataManager, tagInfo);
                if (queryDefinition != null)
                {
                    PnPRowIdArray ids = this.GetLineGroupPartsIdsInDwg(dataManager, mode.ModeId, tagInfo);
                    dataView = new PnPDataView(new PnPQuery(dlm.GetPnPDatabase(), queryDefinition), null, ids);
                    dataView.Disconnected = true;
                    name = EngineeringItemsTable;
                }
            }
            else if (nodeData.NodeType == PnP3dTreeNodeType.PipeBend)
            {
                PnPQueryDefinition queryDefinition = MakeStructuralQueryDefinition(dataManager, tagInfo);
                if (queryDefinition != null)
                {
                    PnPRowIdArray ids = this.GetRowIdsToDisplay(dataManager, mode.ModeId, tagInfo, "PipeBendGroup");

                    dataView = new PnPDataView(new PnPQuery(dlm.GetPnPDatabase(), queryDefinition), null, ids);
                    dataView.Disconnected = true;
                    name = "PipeBendGroup";
                }
            }
            return dataView;
        }

        /// <summary>
        /// Collects, drawing by drawing, the rows of className that SelectTableRows finds in each
        /// of the area's drawings. For example, drawings {12, 15} give 12's rows followed by 15's.
        /// Returns null when the node has no area drawing.
        /// </summary>
        private PnPRowIdArray GetRowIdsToDisplay(PnPDataManager.PnPDataManager dm, string modeId, PnPTagInfo ownerTagInfo, string className)
        {
            PnPRowIdArray areaDwgs = this.GetAreaDwgId(dm, modeId, ownerTagInfo);
            if (areaDwgs.Count > 0)
            {
                DataLinksManager dlm = dm.CurrentProjectPart.DataLinksManager;
                PnPRowIdArray tmp = new PnPRowIdArray();
                foreach (int dwgId in areaDwgs)
                {
                    var ids = Autodesk.ProcessPower.DataGrid.Utils.SelectTableRows(dwgId, dlm, className);
                    foreach (int rowId in ids)
                    {
                        tmp.AddLast(rowId);
                    }
                }
                return tmp;
            }
            return null;
        }

        /// <summary>
        /// Walks up from the node to the nearest Area ancestor, the node itself included. A
        /// positive row id means the node is a single drawing. Otherwise the stored area text
        /// selects every drawing whose Area equals it, for example Area = 'Unit1' returning
        /// drawings 12 and 15. With no Area ancestor the list is empty.
        /// </summary>
        private PnPRowIdArray GetAreaDwgId(PnPDataManager.PnPDataManager dm, string modeId, PnPTagInfo ownerTagInfo)
        {
            PnPTagInfo curTag = ownerTagInfo;
            PnPRowIdArray areaDwgs = new PnPRowIdArray();
            while (curTag != null)
            {
                PnP3dTreeNodeData nodeData = curTag.GetData(NodeData3d) as PnP3dTreeNodeData;
                if (nodeData != null && nodeData.NodeType == PnP3dTreeNodeType.Area)
                {
                    if (nodeData.RowId > 0)
                    {
                        areaDwgs.AddLast(nodeData.RowId);
                        break;
                    }
                    PnP3dAreaTreeNodeData aNData = nodeData as PnP3dAreaTreeNodeData;
                    if (aNData == null)
                        break;
                    DataLinksManager dlm = this.GetCurrentDMLinksMananger(dm);
                    if (dlm == null)
                        break;
                    PnPDatabase db = dlm.GetPnPDatabase();
                    // The area value goes through ToSQLLiteral and the column through
                    // ToSQLIdentifier, so quotes or spaces in the area name do not break the
                    // filter.
                    string fltr = string.Format("{0}={1}",
                       PnPDatabase.ToSQLIdentifier(AreaProperty),
                        PnPDatabase.ToSQLLiteral(aNData.Area));
                    using (PnPSelectFilter filter = db.Tables[DrawingsTable].PrepareFilter(fltr))
                    {
                        PnPRow[] rows = filter.Execute(null, true, false);
                        foreach (PnPRow r in rows)
                            areaDwgs.AddLast(r.RowId);
                    }
                    break;
                }
                curTag = curTag.Parent;
            }
            return areaDwgs;
        }

        /// <summary>
        /// For each area drawing, takes the line groups related to that drawing and keeps one only
        /// when at least one of its parts has a link in that same drawing. Results are not
        /// de-duplicated, so a line group drawn in two area drawings is listed twice.
        /// </summary>
        private PnPRowIdArray GetLineGroupIdsInDwg(PnPDataManager.PnPDataManager dm, string modeId, PnPTagInfo ownerTagInfo)
        {
            DataLinksManager dlm = dm.CurrentProjectPart.DataLinksManager;
            PnPDatabase db = dlm.GetPnPDatabase();
            ArrayList exTagInfos = new ArrayList();
            PnPRelationshipType relType = db.RelationshipTypes[P3dDrawingLineGroupRelationship];

            PnPRowIdArray areaDwgId = this.GetAreaDwgId(dm, modeId, ownerTagInfo);
            PnPRowIdArray prids = new PnPRowIdArray();

            foreach (int dwgId in areaDwgId)
            {
                int[] lgRowIds = relType.FindRelatedRows(new KeyValuePair<string, int>(DrawingRole, dwgId), LineGroupRole);
                foreach (int rowid in lgRowIds)
                {
                    bool bShow = false;
                    PnPRowIdArray enRowIds = dlm.GetRelatedRowIds(P3dLineGroupPartRelationship, LineGroupRole, rowid, PartRole);
                    foreach (int enRowId in enRowIds)
                    {
                        if (dlm.HasLinks(enRowId, false))
                        {
                            PpObjectIdArray enEnts = dlm.FindAcPpObjectIds(enRowId, false);
                            foreach (PpObjectId enId in enEnts)
                            {
                                if (enId.DwgId == dwgId)
                                {
                                    bShow = true;
                                    break;
                                }
                            }
                        }
                        if (bShow)
                            break;
                    }
                    if (bShow)
                        prids.AddLast(rowid);
                }
            }
            return prids;
        }

        /// <summary>
        /// Fetches the line-group rows for those ids, sorted by Tag; an empty array avoids running
        /// the filter when no line group is drawn.
        /// </summary>
        private PnPRow[] GetLineGroupRowsInDwg(PnPDataManager.PnPDataManager dm, string modeId, PnPTagInfo ownerTagInfo)
        {
            PnPRowIdArray prids = this.GetLineGroupIdsInDwg(dm, modeId, ownerTagInfo);

            if (prids.Count == 0)
                return new PnPRow[0];

            PnPDatabase db = dm.CurrentProjectPart.DataLinksManager.GetPnPDatabase();

            List<PnPSortItem> sortItems = new List<PnPSortItem>();
            sortItems.Add(new PnPSortItem(TagProperty, ListSortDirection.Ascending));

            PnPSelectFilter filter = db.Tables[LineGroupTable].PrepareFilter(null, sortItems);
            try
            {
                return filter.Execute(prids, false, true);
            }
            finally
            {
                filter.Dispose();
            }
        }

        /// <summary>
        /// Returns null unless the node is a pipeline. The line-group row is re-read before its
        /// parts are looked up. A part is added once per link found in an area drawing, so two
        /// links in area drawings add it twice. Errors for a single part are ignored, and the loop
        /// goes on.
        /// </summary>
        private PnPRowIdArray GetLineGroupPartsIdsInDwg(PnPDataManager.PnPDataManager dm, string modeId, PnPTagInfo ownerTagInfo)
        {
            PnPRowIdArray prids = new PnPRowIdArray();
            DataLinksManager dlm = dm.CurrentProjectPart.DataLinksManager;
            PnPDatabase db = dlm.GetPnPDatabase();
            PnPRelationshipType relType = db.RelationshipTypes[P3dLineGroupPartRelationship];

            PnP3dTreeNodeData nodeData = ownerTagInfo.GetData(NodeData3d) as PnP3dTreeNodeData;
            if (nodeData == null || nodeData.NodeType != PnP3dTreeNodeType.Pipeline)
                return null;

            PnPRowIdArray areaDwgId = this.GetAreaDwgId(dm, modeId, ownerTagInfo);

            int lgRowId = nodeData.RowId;
            db.RegetRow(lgRowId);
            int[] enRowIds = relType.FindRelatedRows(new KeyValuePair<string, int>(LineGroupRole, lgRowId), PartRole);
            foreach (int enRowId in enRowIds)
            {
                try
                {
                    PpObjectIdArray ppids = dlm.FindAcPpObjectIds(enRowId, false);
                    foreach (PpObjectId ppid in ppids)
                    {
                        foreach (int dwgId in areaDwgId)
                        {
                            if (ppid.DwgId == dwgId)
                            {
                                prids.AddLast(enRowId);
                            }
                        }
                    }
                }
                catch { }
            }
            // FilterOutPipeBends may change prids through the ref parameter and returns further
            // ids, which are appended after the remaining parts.
            PnPRowIdArray rjnts = Autodesk.ProcessPower.DataGrid.Utils.FilterOutPipeBends(dlm, ref prids);
            if (rjnts != null)
            {
                foreach (int rjnt in rjnts)
                    prids.AddLast(rjnt);
            }
            return prids;
        }

        /// <summary>
        /// Union of the structural and engineering-item tables, with PartSizeLongDesc and PnPID
        /// passed in the column lists, sorted by long description. Pipe bend groups are added by a
        /// second union when their table exists. Returns null unless both base tables exist.
        /// </summary>
        private PnPQueryDefinition MakeAreaQueryDefinition(PnPDataManager.PnPDataManager dataManager, PnPTagInfo node)
        {
            PnP3dTreeNodeData pnp3dData = node.GetData(NodeData3d) as PnP3dTreeNodeData;
            if (pnp3dData == null)
                return null;

            PnPDatabase db = this.GetCurrentDMLinksMananger(dataManager).GetPnPDatabase();

            if (!db.Tables.Contains(StructuralTable) || !db.Tables.Contains(EngineeringItemsTable))
                return null;

            PnPTableQuerySpecification DefaultQuery1 = new PnPTableQuerySpecification(StructuralTable);
            PnPTableQuerySpecification DefaultQuery2 = new PnPTableQuerySpecification(EngineeringItemsTable);
            StringCollection ColumnsToExclude = new StringCollection();
            StringCollection ColumnsToInclude = new StringCollection();
            ColumnsToExclude.Add(LongDescriptionProperty);
            ColumnsToExclude.Add(PnPDatabase.PnPID);
            ColumnsToInclude.Add(LongDescriptionProperty);
            ColumnsToInclude.Add(PnPDatabase.PnPID);

            PnPQuerySpecification qSpec = new PnPSetQuerySpecification(DefaultQuery1, DefaultQuery2,
                SetOpType.Union, true, ColumnsToExclude, ColumnsToInclude);
            if (db.Tables.Contains("PipeBendGroup"))
            {
                PnPTableQuerySpecification DefaultQuery3 = new PnPTableQuerySpecification("PipeBendGroup");
                StringCollection ColumnsToExclude1 = new StringCollection();
                ColumnsToExclude1.Add(LongDescriptionProperty);
                ColumnsToExclude1.Add(PnPDatabase.PnPID);

                qSpec = new PnPSetQuerySpecification(qSpec, DefaultQuery3,
                SetOpType.Union, true, ColumnsToExclude, ColumnsToExclude1);
            }

            List<PnPSortItem> sortItems = new List<PnPSortItem>();
            sortItems.Add(new PnPSortItem(LongDescriptionProperty, ListSortDirection.Ascending));

            return new PnPQueryDefinition(null, qSpec, null,
                sortItems);
        }

        /// <summary>
        /// Table query over the node's class table, with no column list or sort passed to the
        /// definition. Returns null without a class name or when the class table is missing.
        /// </summary>
        private PnPQueryDefinition MakeStructuralQueryDefinition(PnPDataManager.PnPDataManager dataManager, PnPTagInfo node)
        {
            PnP3dTreeNodeData nodeData = node.GetData(NodeData3d) as PnP3dTreeNodeData;
            if (nodeData == null)
                return null;

            if (string.IsNullOrEmpty(nodeData.ClassName))
                return null;

            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dataManager);
            if (dlm == null)
                return null;

            PnPDatabase db = dlm.GetPnPDatabase();

            if (!db.Tables.Contains(nodeData.ClassName))
                return null;
            PnPTable table = db.Tables[nodeData.ClassName];

            StringCollection colNames = new StringCollection();
            foreach (PnPColumn columnInfo in table.AllColumns)
            {
                if (!IsHiddenProperty(table, columnInfo))
                    colNames.Add(columnInfo.Name);
            }
            colNames.Add(PnPDatabase.PnPID);

            PnPTableQuerySpecification qSpec = new PnPTableQuerySpecification(nodeData.ClassName);
            return new PnPQueryDefinition(null, qSpec, null);
        }

        /// <summary>
        /// Line-group query over the visible columns plus PnPID, sorted by Tag when Tag is among
        /// the visible columns.
        /// </summary>
        private PnPQueryDefinition MakePipelinesQueryDefinition(PnPDataManager.PnPDataManager dataManager, PnPTagInfo node)
        {
            PnP3dTreeNodeData nodeData = node.GetData(NodeData3d) as PnP3dTreeNodeData;
            if (nodeData == null)
                return null;

            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dataManager);
            if (dlm == null)
                return null;

            PnPDatabase db = dlm.GetPnPDatabase();

            if (!db.Tables.Contains(LineGroupTable))
                return null;
            PnPTable table = db.Tables[LineGroupTable];

            StringCollection colNames = new StringCollection();
            foreach (PnPColumn columnInfo in table.AllColumns)
            {
                if (!IsHiddenProperty(table, columnInfo))
                    colNames.Add(columnInfo.Name);
            }
            colNames.Add(PnPDatabase.PnPID);

            List<PnPSortItem> sortItems = new List<PnPSortItem>();
            if (colNames.Contains(TagProperty))
                sortItems.Add(new PnPSortItem(TagProperty, ListSortDirection.Ascending));

            PnPTableQuerySpecification qSpec =
                new PnPTableQuerySpecification(LineGroupTable);
            return new PnPQueryDefinition(colNames, qSpec, null, sortItems);
        }

        /// <summary>
        /// Relationship query for the parts of one line group, selected by a filter such as
        /// "{PnPID}=40" on the line-group table. The column list starts with Number and Service,
        /// followed by the visible engineering-item columns and PnPID.
        /// </summary>
        private PnPQueryDefinition MakePipelineQueryDefinition(PnPDataManager.PnPDataManager dataManager, PnPTagInfo node)
        {
            PnP3dTreeNodeData nodeData = node.GetData(NodeData3d) as PnP3dTreeNodeData;
            if (nodeData == null)
                return null;

            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dataManager);
            if (dlm == null)
                return null;

            PnPDatabase db = dlm.GetPnPDatabase();

            if (!db.Tables.Contains(EngineeringItemsTable))
                return null;
            if (!db.Tables.Contains(LineGroupTable))
                return null;

            string q1 = string.Format("{0}={1}", PnPDatabase.PnPID, nodeData.RowId);

            StringCollection rn = new StringCollection();
            rn.Add(P3dLineGroupPartRelationship);

            PnPQuerySpecification qSpec2 = new PnPTableQuerySpecification(EngineeringItemsTable);
            PnPTableQuerySpecification qSpec1 = new PnPTableQuerySpecification(LineGroupTable, q1);
            PnPQuerySpecification qSpec = new PnPRelationshipQuerySpecification(
                rn, PartRole, LineGroupRole, qSpec2, qSpec1);

            PnPTable table = db.Tables[EngineeringItemsTable];
            StringCollection addedNames = new StringCollection();
            addedNames.Add(LineNumberProperty);
            addedNames.Add(ServiceProperty);

            foreach (PnPColumn columnInfo in table.AllColumns)
            {
                if (!IsHiddenProperty(table, columnInfo))
                    addedNames.Add(columnInfo.Name);
            }
            addedNames.Add(PnPDatabase.PnPID);

            PnPQuerySpecification finalqQrySpec = qSpec;
            // When pipe bend groups exist, columns that table lacks are dropped from the list, and
            // the part query is unioned with it. The same list is passed to both sides, so the
            // union lines up column by column.
            if (db.Tables.Contains("PipeBendGroup"))
            {
                table = db.Tables["PipeBendGroup"];
                StringCollection rmNames = new StringCollection();
                foreach (string nm in addedNames)
                {
                    if (!table.AllColumns.Contains(nm))
                        rmNames.Add(nm);
                }
                foreach (string rmName in rmNames)
                {
                    addedNames.Remove(rmName);
                }
                PnPTableQuerySpecification qSpec3 =
                new PnPTableQuerySpecification("PipeBendGroup");
                StringCollection ri = new StringCollection();
                foreach (string nm in addedNames)
                {
                    ri.Add(nm);
                }
                finalqQrySpec = new PnPSetQuerySpecification(qSpec, qSpec3, SetOpType.Union, true, addedNames, ri);
            }
            return new PnPQueryDefinition(addedNames, finalqQrySpec);
        }

        /// <summary>
        /// Equipment query over the visible columns. When the project has a "PnId" part, that
        /// part's database is attached under that name and right-joined on Tag with its
        /// drawing-by-tag data, and the PnID column is added. PnPID is always added, and rows sort
        /// by Tag when it is visible.
        /// </summary>
        private PnPQueryDefinition MakeEquipmentQueryDefinition(PnPDataManager.PnPDataManager dataManager, string modeId)
        {
            Autodesk.ProcessPower.ProjectManager.Project prj = this.GetCurrentDMProjectPart(dataManager);
            if (prj == null)
                return null;

            DataLinksManager dlm = this.GetCurrentDMLinksMananger(dataManager);
            if (dlm == null)
                return null;

            PnPDatabase db = dlm.GetPnPDatabase();

            if (!db.Tables.Contains(EquipmentTable))
                return null;

            StringCollection colNames;
            PnPDatabase pidDB = null;
            PnPQuerySpecification qspec = null;
            PnPQuerySpecification finalqspec = null;

            PnPTableQuerySpecification tableqspec1 = new PnPTableQuerySpecification(EquipmentTable);
            finalqspec = tableqspec1;
            PnPTable table = db.Tables[EquipmentTable];
            colNames = new StringCollection();
            foreach (PnPColumn column in table.AllColumns)
            {
                if (!IsHiddenProperty(table, column))
                    colNames.Add(column.Name);
            }
            {
                if (prj.OwnerPlantProject.ProjectParts.Contains(PnIdPartName))
                {
                    pidDB = prj.OwnerPlantProject.ProjectParts[PnIdPartName].DataLinksManager.GetPnPDatabase();
                    db.AttachDatabase(PnIdPartName, pidDB);
                    qspec = PnIdDrawingInfoByTagQuery(PnIdPartName);
                }
            }

            if (qspec != null)
            {
                StringCollection names2 = new StringCollection();
                names2.Add(TagProperty);
                StringCollection names1 = new StringCollection();
                names1.Add(TagProperty);

                finalqspec = new PnPEqualJoinQuerySpecification(JoinType.Right, names2, names1, tableqspec1, qspec);
                colNames.Add(PnIDProperty);
            }
            else
                finalqspec = tableqspec1;

            colNames.Add(PnPDatabase.PnPID);

            List<PnPSortItem> sortItems = new List<PnPSortItem>();
            if (colNames.Contains(TagProperty))
                sortItems.Add(new PnPSortItem(TagProperty, ListSortDirection.Ascending));

            return new PnPQueryDefinition(colNames, finalqspec, null, sortItems);
        }

        /// <summary>
        /// Builds the P&amp;ID drawing-by-tag query in two right joins: data links to drawings on
        /// DwgId = PnPID, then the tag registry to that result on RowId. All tables are qualified
        /// by partID, the name under which the P&amp;ID database was attached.
        /// </summary>
        private PnPQuerySpecification PnIdDrawingInfoByTagQuery(string partID)
        {
            PnPTableQuerySpecification tableSpec1 = new PnPTableQuerySpecification(
                new PnPQualifiedName(partID, DataLinksTable), null);

            PnPTableQuerySpecification tableSpec2 = new PnPTableQuerySpecification(
                new PnPQualifiedName(partID, DrawingsTable), null);

            StringCollection dLNames = new StringCollection();
            dLNames.Add(DwgIdProperty);

            StringCollection dNames = new StringCollection();
            dNames.Add(PnPDatabase.PnPID);

            PnPEqualJoinQuerySpecification joineddl = new PnPEqualJoinQuerySpecification(
                JoinType.Right, dLNames, dNames, tableSpec1, tableSpec2);

            // (2)Join DataLinks and Tags based on RowId            
            PnPTableQuerySpecification tableSpec3 = new PnPTableQuerySpecification(
                new PnPQualifiedName(partID, TagRegistryTable), null);

            StringCollection jNames1 = new StringCollection();
            jNames1.Add(RowIdProperty);
            StringCollection jNames2 = new StringCollection();
            jNames2.Add(RowIdProperty);
            PnPEqualJoinQuerySpecification joinedtags = new PnPEqualJoinQuerySpecification(
                JoinType.Right, jNames1, jNames2, tableSpec3, joineddl);

            return joinedtags;
        }




        /// <summary>
        /// Strips a qualifier before the first dot, for example "PnId.Tag" to "Tag", then compares
        /// with the database's identifier comparison. A leading dot at position 0 is not stripped.
        /// </summary>
        private bool IsTagProperty(PnPDataManager.PnPDataManager dm, int colIndex)
        {
            PnPDataGridViewColumn col = dm.DMDataView.Columns[colIndex];
            string dataprop = col.DataPropertyName;
            string name = col.DataPropertyName;

            int dotpos = dataprop.IndexOf(".", StringComparison.Ordinal);
            if (dotpos > 0)
            {
                name = dataprop.Substring(dotpos + 1);
            }
            else
                name = dataprop;

            return PnPDatabase.CompareIdentifiers(name, TagProperty) == 0;
        }
        #endregion


        /// <summary>
        /// System columns are always hidden; other columns are hidden only when their
        /// ISHIDDENINAREAVIEW attribute equals "true" ignoring case.
        /// </summary>
        private static bool IsHiddenProperty(PnPTable tab, PnPColumn col)
        {
            if (col.IsSystem)
                return true;
            string val = tab.GetColumnAttribute(col.Name, ISHIDDENINOBJECTVIEW);
            if (!string.IsNullOrEmpty(val))
            {
                if (string.Compare(val, "true", StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces each line-group row with its related parts and keeps every other row as is, in
        /// input order. On an exception the ids gathered so far are returned.
        /// </summary>
        private PnPRowIdArray TransformRowSelection(DataLinksManager dlm, PnPRowIdArray input)
        {
            PnPRowIdArray output = new PnPRowIdArray();
            try
            {
                foreach (int rowid in input)
                {
                    if (PnPDatabase.CompareIdentifiers(dlm.GetObjectClassname(rowid), LineGroupTable) == 0)
                    {
                        foreach (int rrowId in dlm.GetRelatedRowIds(P3dLineGroupPartRelationship, LineGroupRole, rowid, PartRole))
                        {
                            output.AddLast(rrowId);
                        }
                        continue;
                    }
                    output.AddLast(rowid);
                }
            }
            catch (Exception exc)
            {
            }
            return output;
        }

        /// <summary>
        /// Rewrites a pipeline node's text as its raw Tag value plus the locked suffix when the
        /// line group is locked; other node types are left unchanged.
        /// </summary>
        private void SetLineLockStatus(PnPDataManager.PnPDataManager dataManager, PnPTagInfo node)
        {
            var pPrj = GetCurrentDMProjectPart(dataManager) as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
            if (pPrj != null)
            {
                PnP3dTreeNodeData nodeData = (PnP3dTreeNodeData)node.GetData(NodeData3d);
                if (nodeData.NodeType == PnP3dTreeNodeType.Pipeline)
                {
                    string lineNum = GetLineNumber(pPrj.DataLinksManager, nodeData.RowId);
                    if (pPrj.DataLinksManager3d.IsLineGroupLocked(nodeData.RowId))
                    {
                        lineNum = lineNum + " " + PnP3dDataManagerResources.LockedStatus;
                    }
                    node.Text = lineNum;
                }
            }
        }

        /// <summary>
        /// Returns the Tag property of the line group, or an empty string for a null manager or a
        /// row id of -1.
        /// </summary>
        private string GetLineNumber(DataLinksManager dlm, int lgRowId)
        {
            if (dlm == null || lgRowId == -1)
                return string.Empty;
            StringCollection Pnames = new StringCollection();
            Pnames.Add(TagProperty);
            return dlm.GetProperties(lgRowId, Pnames, true)[0];
        }

        /// <summary>
        /// Removes file-name-invalid characters one at a time, falls back to nameDefault when
        /// nothing is left, and cuts the result to 31 characters. For example, "Unit:A*" becomes
        /// "UnitA", ":*" becomes nameDefault, and a 40-character name keeps its first 31
        /// characters.
        /// </summary>
        private string MakeValidName(string name, string nameDefault)
        {
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            while (!string.IsNullOrEmpty(name))
            {
                int iPos = name.IndexOfAny(invalidFileNameChars);
                if (iPos < 0)
                    break;
                name = name.Remove(iPos, 1);
            }
            if (string.IsNullOrEmpty(name))
                return nameDefault;
            if (name.Length > 31)
                name = name.Substring(0, 31);
            return name;
        }
    }

}
