/*
 * Builds and maintains two custom navigation modes in the plant data manager: one for
 * drawing-scoped data views and one for project-scoped data views. Each mode has a tree whose
 * nodes group rows by the property values named in a view's levels. InitializeCustomDataManager
 * stores clones of the project's views in the shared static list m_views, adds or removes the two
 * modes to match the scopes present, and on its first call subscribes the static event handlers.
 * When a custom mode becomes current or is refreshed, ReBuildCurrentCustomTree clears and refills
 * that mode's tree from m_views through BuildTree and AddChildNodes. Selecting a node, or asking
 * for its data view, turns the node's child row ids into a grid view over the narrowest table
 * shared by those rows. The node, data-view and cell-edit handlers act only while one of the two
 * custom modes is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.HiPPI;
using System.Collections.Specialized;
using System.Drawing;

namespace Autodesk.ProcessPower.DataGrid
{
    public class CustomDataView
    {
        /// <summary>
        /// Mode ids for the two custom modes; CheckCurrentModeType and the scope choice in
        /// GetViewIdsFromCurrentMode compare against them ordinally.
        /// </summary>
        public const string DrawingCustomViewsModeId = "DRAWING_CUSTOM_VIEWS_ID";
        public const string ProjectCustomViewsModeId = "PROJECT_CUSTOM_VIEWS_ID";

        /// <summary>
        /// Clones of the project's views, shared by every static method here; refilled on each
        /// InitializeCustomDataManager call and searched by view id when trees are built.
        /// </summary>
        private static List<ProjectDataView> m_views = new List<ProjectDataView>();

        /// <summary>
        /// bFirst must be true on exactly one call, because that call subscribes the handlers and
        /// repeated subscription would run each handler several times per event.
        /// </summary>
        public static void InitializeCustomDataManager(PnPDataManager.PnPDataManager dm, bool bFirst)
        {
            Project project = dm.CurrentProjectPart;
            if (project is null)
                return;

            // The current mode id is captured before any mode is removed or added, so the same
            // mode can be reselected at the end if it still exists.
            string strSelectedMode = string.Empty;
            if (dm.DMModes.CurrentMode != null)
                strSelectedMode = dm.DMModes.CurrentMode.ModeId;

            // Clearing before refilling means views deleted from the project disappear from later
            // tree builds.
            m_views.Clear();
            bool bDrawingViewsFound = false;
            bool bProjectViewsFound = false;
            for (int i = 0; i < project.Views.Count; i++)
            {
                ProjectDataView view = project.Views[i];

                if (view.Scope == ProjectDataViewScope.Drawing && !bDrawingViewsFound)
                    bDrawingViewsFound = true;
                else if (view.Scope == ProjectDataViewScope.Project && !bProjectViewsFound)
                    bProjectViewsFound = true;

                // A clone is stored rather than the project's own object, so later tree builds
                // read the state captured at this call.
                m_views.Add(view.Clone() as ProjectDataView);
            }

            // Reset the custom modes if they are not the last modes in the list
            bool bResetMode = false;
            // A custom mode counts as misplaced when its index lies before the last two positions;
            // for example, with 5 modes and the drawing mode at index 1, 1 < 3 sets bResetMode,
            // while indexes 3 and 4 leave it false.
            int nDrawingModeIndex = dm.DMModes.GetModeIndex(DrawingCustomViewsModeId);
            int nProjectModeIndex = dm.DMModes.GetModeIndex(ProjectCustomViewsModeId);

            if ((nDrawingModeIndex >= 0 && nDrawingModeIndex < (dm.DMModes.Count - 2)) ||
                (nProjectModeIndex >= 0 && nProjectModeIndex < (dm.DMModes.Count - 2)))
            {
                bResetMode = true;
            }

            // The drawing mode is dropped either to re-create it below or because no drawing-scope
            // views remain; its tree view is removed together with the mode.
            if (bResetMode || !bDrawingViewsFound)
            {
                if (dm.DMModes.Contains(DrawingCustomViewsModeId))
                {
                    dm.DMTreeView.RemoveTreeView(DrawingCustomViewsModeId);
                    dm.DMModes.RemoveMode(DrawingCustomViewsModeId);
                }
            }

            // The icon follows the current colour theme and is chosen each time the mode is
            // created.
            if (bDrawingViewsFound && (!dm.DMModes.Contains(DrawingCustomViewsModeId)))
            {
                Bitmap b;
                if (IsDarkTheme())
                    b = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_CUSTOMIZEDVIEWDRAWINGDATA_16");
                else
                    b = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_CUSTOMIZEDVIEWDRAWINGDATA_16");
                dm.DMModes.AddMode(DrawingCustomViewsModeId, PnPDataGrid.Properties.Resources.IDS_DRAWING_CUSTOMVIEWS, PnPModeType.DMModeCustom, b);
            }

            // Same removal rule as for the drawing mode, applied to project-scope views.
            if (bResetMode || !bProjectViewsFound)
            {
                if (dm.DMModes.Contains(ProjectCustomViewsModeId))
                {
                    dm.DMTreeView.RemoveTreeView(ProjectCustomViewsModeId);
                    dm.DMModes.RemoveMode(ProjectCustomViewsModeId);
                }
            }

            if (bProjectViewsFound && (!dm.DMModes.Contains(ProjectCustomViewsModeId)))
            {
                Bitmap b;
                if (IsDarkTheme())
                    b = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_CUSTOMIZEDVIEWPROJECTDATA_16");
                else
                    b = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_CUSTOMIZEDVIEWPROJECTDATA_16");
                dm.DMModes.AddMode(ProjectCustomViewsModeId, PnPDataGrid.Properties.Resources.IDS_PROJECT_CUSTOMVIEWS, PnPModeType.DMModeCustom, b);
            }

            // If the previously selected mode was removed and not re-added, selection falls back
            // to the first mode.
            if (!string.IsNullOrEmpty(strSelectedMode) && dm.DMModes.Contains(strSelectedMode))
            {
                dm.DMModes.SelectedIndex = dm.DMModes.GetModeIndex(strSelectedMode);
            }
            else
            {
                dm.DMModes.SelectedIndex = 0;
            }

            // All handlers are static and share m_views, so one subscription serves every later
            // reinitialisation.
            if (bFirst)
            {
                dm.ActiveDocumentChanging += new DataManagerActiveDocumentChanging(dm_ActiveDocumentChanging);
                dm.DMModes.ModeBecomeCurrent += new ModeBecomeCurrentEventHandler(DMModes_ModeBecomeCurrent);
                dm.DMTreeView.NodeBecomeCurrent += new EventHandler<PnPNodeEventArgs>(OnNodeSelected);
                dm.DMTreeView.NodeExpanded += new EventHandler<PnPNodeEventArgs>(OnNodeExpanded);
                dm.DMTreeView.DataViewNeeded += new DataViewForTreeNodeNeededEventHandler(DMTreeView_DataViewNeeded);
                dm.DMDataView.BeginCellEdit += new BeginCellEditEventHandler(DMDataView_BeginCellEdit);
            }
        }

        /// <summary>
        /// ColorTheme 0 is treated as the dark theme; the cast unboxes the system variable, so its
        /// value must be boxed as a short.
        /// </summary>
        internal static bool IsDarkTheme() => (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ColorTheme") == 0;

        /// <summary>
        /// Only acts in a custom mode. The node path is saved before the tree is cleared and
        /// rebuilt, then reapplied. If that path no longer exists after the rebuild, the exception
        /// is swallowed and no node is selected.
        /// </summary>
        public static void RefreshCurrentCustomTreeAndDataGrid(PnPDataManager.PnPDataManager dm)
        {
            if (!CheckCurrentModeType(dm))
                return;

            System.Collections.Specialized.StringCollection nodePath = dm.DMTreeView.CurrentNode;
            ReBuildCurrentCustomTree(dm);
            try
            {
                dm.DMTreeView.CurrentNode = nodePath;
            }
            catch { }
        }

        /// <summary>
        /// Returns true only when a current mode exists, is not the default type, and its id equals
        /// one of the two custom mode ids.
        /// </summary>
        private static bool CheckCurrentModeType(PnPDataManager.PnPDataManager dm)
        {
            PnPDataManagerMode currentMode = dm.DMModes.CurrentMode;
            if (currentMode == null)
                return false;

            if (currentMode.ModeType == PnPModeType.DMModeDefault)
                return false;

            if (0 != string.Compare(currentMode.ModeId, DrawingCustomViewsModeId, StringComparison.Ordinal)
                && 0 != string.Compare(currentMode.ModeId, ProjectCustomViewsModeId, StringComparison.Ordinal))
                return false;
            return true;
        }

        /// <summary>
        /// The drawing-scope tree is filled from the working database, so switching documents while
        /// that mode is selected has to trigger a refresh.
        /// </summary>
        private static void dm_ActiveDocumentChanging(object sender, PnPDataManagerActiveDocumentChangingEventArgs args)
        {
            if (args.DataManager.DMModes.SelectedMode == DrawingCustomViewsModeId)
                args.RefreshRequired = true;
        }

        /// <summary>
        /// Rebuilds the custom tree only when the reported mode is really the current one. For any
        /// other mode it just shows an existing tree. It then selects the node named after the
        /// first view of the rebuilt custom mode.
        /// </summary>
        private static void DMModes_ModeBecomeCurrent(object sender, PnPModeChangedArgs args)
        {
            if (args.Handled)
                return;

            PnPDataManager.PnPDataManager dm = args.DataManager;

            string strRowId = string.Empty;
            // strRowId holds the id of the first view in scope, or null when the tree was not
            // rebuilt.
            if (dm.DMModes.CurrentMode.ModeId == args.Mode.ModeId)
            {
                if (args.Mode.ModeId == DrawingCustomViewsModeId || args.Mode.ModeId == ProjectCustomViewsModeId)
                    strRowId = ReBuildCurrentCustomTree(dm);
                else if (dm.DMTreeView.DoesTreeExist(args.Mode.ModeId))
                    dm.DMTreeView.ShowTreeView(args.Mode.ModeId);
            }

            if (!CheckCurrentModeType(dm))
                return;

            if (string.IsNullOrEmpty(strRowId))
                return;

            try
            {
                int iViewIndex = -1;
                // The view's name is the first path segment of every node AddChildNodes creates,
                // so a one-segment path selects that view's top node.
                ProjectDataView view = GetProjectDataView(strRowId, m_views, ref iViewIndex);
                if (view != null)
                {
                    StringCollection nodePath = new StringCollection();
                    nodePath.Add(view.Name);
                    dm.DMTreeView.CurrentNode = nodePath;
                }
            }
            catch (PnPDMException ex)
            {
                // If the node is missing, the grid is emptied so it does not show data from the
                // previous mode; other PnPDMException codes are caught without further action.
                if (ex.ErrorCode == PnPDMStatus.DMTreeNodeNotFound)
                {
                    dm.DMDataView.ResetDataSource();
                }
            }
        }

        /// <summary>
        /// Returns null outside a custom mode. Otherwise it returns the ids of the stored views
        /// whose scope matches the mode, in m_views order: drawing scope for the drawing mode,
        /// project scope for anything else.
        /// </summary>
        private static StringCollection GetViewIdsFromCurrentMode(PnPDataManager.PnPDataManager dataManager)
        {
            if (!CheckCurrentModeType(dataManager))
                return null;

            ProjectDataViewScope modeScope;
            if (dataManager.DMModes.CurrentMode.ModeId == DrawingCustomViewsModeId)
                modeScope = ProjectDataViewScope.Drawing;
            else
                modeScope = ProjectDataViewScope.Project;

            StringCollection views = new StringCollection();
            foreach (ProjectDataView view in m_views)
            {
                if (view.Scope == modeScope)
                    views.Add(view.Id);
            }

            return views;
        }

        /// <summary>
        /// Requires a non-null current mode. It returns null and leaves the tree untouched for the
        /// default mode type or when no views match. Otherwise it creates the tree if needed,
        /// clears it, fills it and shows it, and returns the first view's id.
        /// </summary>
        private static string ReBuildCurrentCustomTree(PnPDataManager.PnPDataManager dataManager)
        {
            if (dataManager.DMModes.CurrentMode.ModeType == PnPModeType.DMModeDefault)
                return null;

            StringCollection views = GetViewIdsFromCurrentMode(dataManager);
            if (views == null || views.Count == 0)
                return null;

            string viewId = views[0];

            string modeId = dataManager.DMModes.CurrentMode.ModeId;
            if (!dataManager.DMTreeView.DoesTreeExist(modeId))
                CreateTreeView(dataManager, modeId);

            // Clearing before BuildTree is needed because BuildTree only adds nodes; without it a
            // rebuild would duplicate every path.
            dataManager.DMTreeView.ClearCustomTreeView(modeId);

            BuildTree(dataManager, modeId, views);

            dataManager.DMTreeView.ShowTreeView(modeId);

            return viewId;
        }

        /// <summary>
        /// Linear search by Id. iIndex is written only on a match, so callers see their initial
        /// value, here -1, when nothing is found. Null or empty input returns null.
        /// </summary>
        private static ProjectDataView GetProjectDataView(string viewId, List<ProjectDataView> targetViews, ref int iIndex)
        {
            if (targetViews == null || string.IsNullOrEmpty(viewId))
            {
                return null;
            }

            int i = 0;
            foreach (ProjectDataView v in targetViews)
            {
                if (v.Id == viewId)
                {
                    iIndex = i;
                    return v;
                }
                i++;
            }

            return null;
        }

        /// <summary>
        /// True when any stored view has an Id equal to modeId; null or empty input gives false.
        /// </summary>
        private static bool IsProjectDataView(string modeId, List<ProjectDataView> targetViews)
        {
            if (targetViews == null || string.IsNullOrEmpty(modeId))
                return false;

            foreach (ProjectDataView v in targetViews)
            {
                if (v.Id == modeId)
                    return true;
            }

            return false;
        }

        private static void CreateTreeView(PnPDataManager.PnPDataManager dataManager, string modeId)
        {
            dataManager.DMTreeView.CreateAndAppendTreeView(modeId);
        }

        /// <summary>
        /// Fills the grid for the selected node. A node without a tag resets the data source of the
        /// global data manager instead.
        /// </summary>
        private static void OnNodeSelected(object sender, PnPNodeEventArgs args)
        {
            PnPDataManager.PnPDataManager dm = args.DataManager;

            if (!CheckCurrentModeType(dm))
                return;

            Project project = dm.CurrentProjectPart;
            PnPTable dataTable = null;

            if (args == null || args.NodeTag == null)
            {
                PnPDataManager.PnPDataManager.DataManager.DMDataView.ResetDataSource();
                return;
            }

            // dataTable stays null and dataView is null when none of the node's child row ids
            // resolve to a row.
            PnPDataView dataView = CreateDataView(args.NodeTag, project.DataLinksManager, out dataTable);

            // The grid key joins every path segment followed by a dot; the path ["Valves", "Size -
            // 4"] becomes "Valves.Size - 4.".
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder(128);
            foreach (string str in args.NodeTag.FullPath)
            {
                strBuilder.Append(str);
                strBuilder.Append(".");
            }

            dm.DMDataView.SetDataGridViewDataSource(strBuilder.ToString(), dataTable, dataView);
        }

        private static void OnNodeExpanded(object sender, PnPNodeEventArgs args)
        {
        }

        /// <summary>
        /// Supplies a data view for a tree node only in a custom mode and only when the project has
        /// a DataLinksManager; the result is null if no child row resolves.
        /// </summary>
        private static void DMTreeView_DataViewNeeded(object sender, PnPDataManagerDataViewForTreeNodeNeededEventArgs arg)
        {
            PnPDataManager.PnPDataManager dm = arg.DataManager;
            if (!CheckCurrentModeType(dm))
                return;
            if (dm.CurrentProjectPart.DataLinksManager == null)
                return;

            arg.DataView = CreateDataView(arg.NodeTag, dm.CurrentProjectPart.DataLinksManager);
        }

        /// <summary>
        /// In a custom mode, edits before a document opens are explicitly allowed and edits with no
        /// document are cancelled. In every other case args.Cancel is left as the caller set it.
        /// </summary>
        private static void DMDataView_BeginCellEdit(object sender, PnPDataManagerBeginCellEditEventArgs args)
        {
            if (!CheckCurrentModeType(args.DataManager))
                return;

            if (args.BeforeDocumentOpen)
            {
                args.Cancel = false;
                return;
            }

            if (args.Document == null)
            {
                args.Cancel = true;
                return;
            }
        }
        /// <summary>
        /// Adds nodes for each view id in order to the tree of modeId. The tree is expected to have
        /// been cleared first, as ReBuildCurrentCustomTree does.
        /// </summary>
        public static void BuildTree(PnPDataManager.PnPDataManager dm, string modeId, StringCollection viewIds)
        {
            if (dm.CurrentProjectPart is null)
                return; // No active project.

            Project project = dm.CurrentProjectPart;
            DataLinksManager dlm = project.DataLinksManager;

            foreach (string viewId in viewIds)
                AddChildNodes(modeId, viewId, dlm, dm);
        }

        public static PnPDataView CreateDataView(PnPTagInfo nodeTag, DataLinksManager dlm)
        {
            // Same as the three-argument overload, with the resolved table discarded.
            return CreateDataView(nodeTag, dlm, out PnPTable table);
        }

        /// <summary>
        /// Throws ArgumentNullException for a null tag and ArgumentException when no database is
        /// available. A tag without child row ids is treated as empty, which yields null. Otherwise
        /// the view covers all the tag's ids on the narrowest table that every resolved row is a
        /// kind of.
        /// </summary>
        public static PnPDataView CreateDataView(PnPTagInfo nodeTag, DataLinksManager dlm, out PnPTable table)
        {
            if (nodeTag is null)
            {
                throw new ArgumentNullException();
            }

            PnPDatabase database = dlm.GetPnPDatabase();
            if (database is null)
            {
                throw new ArgumentException();
            }

            PnPRowIdArray iids = nodeTag.ChildRowIDs;
            if (iids is null)
            {
                iids = new PnPRowIdArray();
            }

            table = null;
            foreach (int iid in iids)
            {
                PnPRow row = database.GetRow(iid);

                if (row != null)
                {
                    // If the current table derives from the row's table, the broader row table
                    // replaces it. If the row's table derives from the current table, nothing
                    // changes. Only unrelated tables need the common-ancestor search.
                    if (table != null)
                    {
                        if (table.IsKindOf(row.Table.Name))
                            table = row.Table;
                        else if (!row.Table.IsKindOf(table.Name))
                        {
                            // Find common ancestor
                            StringCollection tableChain1 = new StringCollection();
                            // Each chain lists a table's ancestors, from the one just below the
                            // principal base down to its immediate parent, excluding the table
                            // itself. A table with bases A then B has chain [A, B].
                            StringCollection tableChain2 = new StringCollection();
                            PnPTable tab = table;
                            while (!(tab.BaseTable.IsPrincipalBase))
                            {
                                tab = tab.BaseTable;
                                tableChain1.Insert(0, tab.Name);
                            }

                            tab = row.Table;
                            while (!(tab.BaseTable.IsPrincipalBase))
                            {
                                tab = tab.BaseTable;
                                tableChain2.Insert(0, tab.Name);
                            }

                            // Walks both chains while names agree and keeps the deepest shared
                            // one. For chains [A, B] and [A, D] the result is A. If the chains
                            // differ at index 0, or either is empty, the table is left unchanged.
                            for (int i = 0; i < Math.Min(tableChain1.Count, tableChain2.Count); i++)
                            {
                                if (tableChain1[i] != tableChain2[i])
                                    break;

                                table = database.Tables[tableChain1[i]];
                            }
                        }
                    }
                    else
                        table = row.Table;
                }
            }
            // No id resolved to a row, so there is no table to build a view on.
            if (table is null)
            {
                return null;
            }

            return new PnPDataView(table, null, iids);
        }

        /// <summary>
        /// Adds one node per distinct value of the first level's property. Nothing is added when
        /// the view has no levels or the table or column is missing.
        /// </summary>
        private static void AddRootNodes(string modeId, ProjectDataView view, PnPDataManagerTreeView tree, DataLinksManager dlm)
        {
            if (view is null || tree is null || dlm is null)
            {
                throw new ArgumentNullException();
            }

            PnPDatabase database = dlm.GetPnPDatabase();
            if (database is null)
            {
                throw new ArgumentException();
            }

            if (view.Levels is null || view.Levels.Count == 0)
            {
                return;
            }

            ProjectDataViewLevel level = view.Levels[0];
            if (!database.Tables.Contains(level.Object))
            {
                return;
            }

            PnPTable table = database.Tables[level.Object];
            if (!table.AllColumns.Contains(level.Property))
            {
                return;
            }

            PnPRowIdArray iids = null;
            switch (view.Scope)
            {
                // Drawing-scope ids come from the working database; any failure there leaves an
                // empty id array instead of propagating.
                case ProjectDataViewScope.Drawing:
                    try
                    {
                        iids = dlm.SelectAcPpRowIds(HostApplicationServices.WorkingDatabase, level.Object);
                    }
                    catch
                    {
                        iids = new PnPRowIdArray();
                    }
                    break;

                case ProjectDataViewScope.Project:
                default:
                    iids = dlm.SelectAcPpRowIds(-1, level.Object);
                    break;
            }

            // The select expression asks the table for rows with distinct values of the level's
            // property, so each value gives one root node.
            string strSQL = "Distinct " + level.Property;
            PnPRow[] rows = table.Select(strSQL);
            if (rows.Length == 0)
            {
                return;
            }

            for (int nRow = 0; nRow < rows.Length; nRow++)
            {
                PnPRow row = rows[nRow];

                StringCollection nodePath = new StringCollection();

                // Null values and empty strings are shown as "???" so every row still gets a node.
                string nodeName = "???";
                if (!row.IsNull(level.Property))
                {
                    object value = row[level.Property];
                    if (value != null)
                    {
                        string strNodeName = value.ToString();
                        if (!string.IsNullOrEmpty(strNodeName))
                            nodeName = strNodeName;
                    }
                }

                string fullNodeName = level.Property + " - " + nodeName;
                nodePath.Add(fullNodeName);
                // Each node is tagged with the row id of the distinct-value row it came from.
                tree.AddNode(modeId, view.Id, nodePath, row.RowId);
            }

        }

        /// <summary>
        /// Adds one path per matching row under the view's name node. The view is looked up by id
        /// in m_views, so ids absent from the stored clones add nothing.
        /// </summary>
        private static void AddChildNodes(string modeId, string viewId, DataLinksManager dlm, PnPDataManager.PnPDataManager dataManager)
        {
            int iViewIndex = -1;
            Project project = dataManager.CurrentProjectPart;

            ProjectDataView view = GetProjectDataView(viewId, m_views, ref iViewIndex);
            if (view is null)
            {
                return;
            }

            if (dlm is null)
            {
                throw new ArgumentNullException();
            }

            PnPDatabase database = dlm.GetPnPDatabase();
            if (database is null)
            {
                throw new ArgumentException();
            }

            // A view without levels still appears as a single node named after the view, with row
            // id -1 meaning no row. It is added through the global data manager rather than the
            // dataManager argument.
            if (view.Levels is null || view.Levels.Count == 0)
            {
                StringCollection viewOnly = new StringCollection();
                viewOnly.Add(view.Name);
                PnPDataManager.PnPDataManager.DataManager.DMTreeView.AddNode(modeId, viewId, viewOnly, -1);
                return;
            }

            // Select all entities
            PnPRowIdArray iids = null;
            // Drawing scope reads only the working database; on failure it continues with an empty
            // set. Project scope passes -1 to select across the project.
            switch (view.Scope)
            {
                case ProjectDataViewScope.Drawing:
                    try
                    {
                        iids = dlm.SelectAcPpRowIds(HostApplicationServices.WorkingDatabase);
                    }
                    catch
                    {
                        iids = new PnPRowIdArray();
                    }
                    break;

                case ProjectDataViewScope.Project:
                default:
                    iids = dlm.SelectAcPpRowIds(-1);
                    break;
            }

            // Group row ids of the same scope are appended, or used alone when the entity
            // selection returned null, so groups are filtered and placed like other rows.
            PnPRowIdArray groupIds = project.GetGroupIds(view.Scope == ProjectDataViewScope.Drawing ? HostApplicationServices.WorkingDatabase : null, true);
            if (iids is null)
            {
                iids = groupIds;
            }
            else if (groupIds != null)
            {
                foreach (int iid in groupIds)
                {
                    iids.AddLast(iid);
                }
            }

            PnPRowIdArray targetIds = new PnPRowIdArray();
            // The rows are loaded in one call before the loop fetches each row with GetRow.
            dlm.EnsureRowsLoaded(iids);
            foreach (int iid in iids)
            {
                PnPRow row = database.GetRow(iid);
                if (row is null)
                {
                    continue;
                }

                // Check to see if the view defn has the same class and properties as row.
                bool bMatch = true;
                // A row is kept only if every level holds. The level's table must exist and the
                // row's table must be a kind of it. Both tables must have the property column, and
                // it must resolve to the very same column object, so a same-named but different
                // column fails the match.
                foreach (ProjectDataViewLevel level in view.Levels)
                {
                    if (!(database.Tables.Contains(level.Object)))
                    {
                        bMatch = false;
                        break;
                    }

                    if (!(row.Table.IsKindOf(level.Object)))
                    {
                        bMatch = false;
                        break;
                    }

                    PnPTable targetTable = database.Tables[level.Object];
                    if (!(targetTable.AllColumns.Contains(level.Property) && row.Table.AllColumns.Contains(level.Property)))
                    {
                        bMatch = false;
                        break;
                    }

                    PnPColumn col = targetTable.AllColumns[level.Property];
                    PnPColumn rowCol = row.Table.AllColumns[level.Property];
                    bMatch = bMatch && ReferenceEquals(col, rowCol);
                    if (!bMatch)
                    {
                        break;
                    }
                }
                if (bMatch)
                {
                    targetIds.AddLast(iid);
                }
            }

            iids = targetIds;

            // With no matching rows, the view shows one placeholder path: the view name, then
            // "Property - ???" for each level, tagged with row id -1.
            if (iids.Count == 0)
            {
                StringCollection noneFound = new StringCollection();
                noneFound.Add(view.Name);
                foreach (ProjectDataViewLevel level in view.Levels)
                {
                    string nodeName = level.Property + " - " + "???";
                    noneFound.Add(nodeName);
                }
                PnPDataManager.PnPDataManager.DataManager.DMTreeView.AddNode(modeId, viewId, noneFound, -1);
                return;
            }

            // Display names are resolved once per level, not once per row. The project's unique
            // column display name is tried first, then the column's display-name attribute, then
            // the raw property name.
            ArrayList boolColList = new ArrayList();
            Dictionary<ProjectDataViewLevel, string> columnDisplayTable = new Dictionary<ProjectDataViewLevel, string>();
            foreach (ProjectDataViewLevel level in view.Levels)
            {
                PnPTable targetTable = database.Tables[level.Object];
                string columnDisplayText = project.GetUniqueColumnDisplayName(targetTable.Name, level.Property);
                if (string.IsNullOrEmpty(columnDisplayText))
                    columnDisplayText = targetTable.GetColumnAttribute(level.Property, PnPDatabase.DisplayNameAttribute);

                string strColumnType = targetTable.GetColumnAttribute(level.Property, "type");
                // Boolean columns are recorded so a null value can later be shown as false, not as
                // "???".
                if (!string.IsNullOrEmpty(strColumnType) && 0 == string.Compare(strColumnType, "PnPBooleanType", StringComparison.OrdinalIgnoreCase))
                    boolColList.Add(level);

                if (string.IsNullOrEmpty(columnDisplayText))
                    columnDisplayText = level.Property;

                // When the same level object occurs twice, the display name from its first
                // occurrence is kept.
                if (!columnDisplayTable.ContainsKey(level))
                    columnDisplayTable.Add(level, columnDisplayText);
            }

            foreach (int iid in iids)
            {
                // Only ids for which GetRow returned a row reached targetIds, so row is not null
                // here.
                PnPRow row = database.GetRow(iid);
                StringCollection rowPath = new StringCollection();
                rowPath.Add(view.Name);

                foreach (ProjectDataViewLevel level in view.Levels)
                {
                    string nodeName = "???";
                    if (!row.IsNull(level.Property))
                    {
                        object value = row[level.Property];
                        if (value != null)
                        {
                            string strNodeName = null;
                            // Booleans use the localised true/false texts; all other values use
                            // ToString.
                            if (value is bool)
                            {
                                if ((bool)value)
                                    strNodeName = PnPDataGrid.Properties.Resources.IDS_TRUE;
                                else
                                    strNodeName = PnPDataGrid.Properties.Resources.IDS_FALSE;
                            }
                            else
                            {
                                strNodeName = value.ToString();
                            }

                            if (!string.IsNullOrEmpty(strNodeName))
                                nodeName = strNodeName;
                        }
                    }
                    else if (boolColList.Count > 0 && boolColList.IndexOf(level) != -1)
                    {
                        nodeName = PnPDataGrid.Properties.Resources.IDS_FALSE;
                    }

                    string fullNodeName = columnDisplayTable[level] + " - " + nodeName;
                    rowPath.Add(fullNodeName);
                }
                // Each path ends at a leaf tagged with the row's id.
                dataManager.DMTreeView.AddNode(modeId, viewId, rowPath, iid);
            }
        }
    }
}
