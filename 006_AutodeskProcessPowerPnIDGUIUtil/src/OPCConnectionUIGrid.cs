/*
 * Builds the list of off-page connectors that a source connector could be joined to, limited to a
 * set of drawings. InitializeDataContext creates the source row and calls GetApplicableConnectors.
 * That method reads every row of the source's class table and keeps those whose first drawing
 * object lies in a chosen drawing. CacheConnectedLines then resolves each connector to its line
 * and line group, IsApplicable filters the candidates, and CacheConnectedStatus marks connectors
 * that are already joined. Line properties are cached afterwards and the rows sorted, and
 * FormatRow greys out and adds tooltips to rows that OPCConnectableUtil rejects. Models on the
 * shared view model record whether each link has been looked up, so repeat queries are skipped
 * until ClearModels runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Windows;
using Autodesk.Windows.Themes;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    class OPCConnectionUIGrid : BaseOPCListGrid
    {
        /// <summary>
        /// Drawing row ids whose connectors are listed when bAllDwgs is false; if this is null, no
        /// connector passes that filter. Refresh replaces it.
        /// </summary>
        public List<int> m_dwgRowIds;
        /// <summary>
        /// Created on first use by GetSourceDataRow and then reused, including across Refresh
        /// calls.
        /// </summary>
        private OPCListDataRow m_sourceDataRow;

        public OPCConnectionUIGrid(int opcSourceId, List<int> dwgIds, DataGridView gridView, OPCViewModel ovm) : base(opcSourceId, gridView, ovm)
        {
            m_dwgRowIds = dwgIds;
            m_sourceDataRow = null;
        }

        protected override List<Tuple<string,string>> GetProperties()
        {
            return GetUIProperties();
        }

        protected override void InitializeDataContext()
        {
            // If there is no P&ID project part or no data links manager, DataContext is left
            // unchanged.
            Autodesk.ProcessPower.ProjectManager.Project proj = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("PnId");
            if (proj == null)
                return;
            
            DataLinksManager dlm = proj.DataLinksManager;
            if (dlm == null)
                return;

            // create the source data row
            OPCListDataRow sourceRow = GetSourceDataRow();

            // populate the applicable connectors
            DataContext = GetApplicableConnectors(dlm, sourceRow, false, false, false);
            
            // cache line properties first
            System.Collections.Specialized.StringCollection properties = new System.Collections.Specialized.StringCollection();
            // Only properties in the line category are gathered here, so that they can be read for
            // each row in a single GetProperties call.
            foreach (Tuple<string,string> tup in GetProperties())
            {
                if (tup.Item2 == LINECATEGORY)
                    properties.Add(tup.Item1);
            }

            foreach (OPCListDataRow r in DataContext)
            {
                try
                {
                    // Values are paired with names by index, so they are cached only when the
                    // counts match: with 3 names and 3 values, names[i] gets values[i]. If the
                    // read throws, that row's line values stay uncached but the row is still kept.
                    System.Collections.Specialized.StringCollection values = dlm.GetProperties(r.LineRowId, properties, true);
                    if (values.Count == properties.Count)
                    {
                        for (int i = 0; i < properties.Count; ++i)
                        {
                            r.LineModel.CachePropertyValue(properties[i], values[i]);
                        }
                    }
                }
                catch
                {
                }

                // cache other properties next
                FillOPCListDataRowProperties(r);
            }

            // then sort the rows
            OPCListDataRowSorter sorter = new OPCListDataRowSorter(sourceRow, DataContext);
            // The sorter is given the source row as well as the list, so the order can depend on
            // the source.
            DataContext.Sort(sorter);
        }

        /// <summary>
        /// Returns candidate rows for sourceRow. The result is empty if there is no database, if
        /// the source has no class name, or if anything in the main block throws. bAllDwgs skips
        /// the drawing filter. bUnconnected drops connectors that are already joined. bClearCache
        /// clears the view model's models so that links are queried again instead of being taken
        /// from the cache.
        /// </summary>
        public List<OPCListDataRow> GetApplicableConnectors(DataLinksManager dlm, OPCListDataRow sourceRow, bool bAllDwgs, bool bUnconnected, bool bClearCache)
        {
            List<OPCListDataRow> dataContext = new List<OPCListDataRow>();

            // get the database
            PnPDatabase database = dlm.GetPnPDatabase();
            if (database == null)
                return dataContext;

            int sourceId = sourceRow.OPCRowId;
            // The source's class name picks the table that is scanned, so only connectors of the
            // same class as the source become candidates.
            string sClassname = dlm.GetObjectClassname(sourceId);

            if (String.IsNullOrEmpty(sClassname))
                return dataContext;

            if (bClearCache)
            {
                // clear model cache here
                ViewModel.ClearModels();
            }

            // properties that are cached
            System.Collections.Specialized.StringCollection cacheProperties = new System.Collections.Specialized.StringCollection();
            // Only OPC-category properties are copied from the table rows onto the connector
            // models.
            foreach (Tuple<string,string> tup in GetProperties())
            {
                if (tup.Item2 == OPCCATEGORY)
                    cacheProperties.Add(tup.Item1);
            }
            
            try
            {
                // get the full table first
                PnPRow[] rows = database.Tables[sClassname].Select();

                foreach (PnPRow r in rows)
                {
                    int targetId = r.RowId;
                    PpObjectIdArray ids = new PpObjectIdArray();
                    try
                    {
                        // Rows with no drawing objects are skipped, and so are rows where the
                        // lookup throws.
                        ids = dlm.FindAcPpObjectIds(targetId);
                        if (ids.Count <= 0)
                            continue;
                    }
                    catch
                    {
                        continue;
                    }
                    
                    // Only the first object's drawing is used for the drawing filter and for the
                    // drawing model.
                    PpObjectId id = ids.First.Value;
                    int dwgId = id.DwgId;

                    if (bAllDwgs || (m_dwgRowIds != null && m_dwgRowIds.Contains(dwgId)))
                    {
                        OPCListDataRow targetRow = new OPCListDataRow(targetId, ViewModel);
                        // The source connector's own row is kept in the list and flagged, and it
                        // still has to pass IsApplicable below.
                        if (targetId == sourceId)
                            targetRow.IsSource = true;

                        // The drawing model is set only once for each model. A model already
                        // cached keeps its drawing.
                        if (!targetRow.ConnectorModel.IsDrawingModelSet())
                            targetRow.ConnectorModel.SetDrawingModel(dwgId);
                        
                        foreach (String prop in cacheProperties)
                        {
                            try
                            {
                                // A property that cannot be read from this table row is skipped
                                // for this row only.
                                targetRow.ConnectorModel.CachePropertyValue(prop, r[prop].ToString());
                            }
                            catch
                            {
                            }
                        }
                        
                        dataContext.Add(targetRow);
                    }
                }

                // cache all the connected OPC lines
                CacheConnectedLines(dataContext, dlm, database);

                // erase bad connectable lines based on the line tags
                List<OPCListDataRow> dataContext1 = new List<OPCListDataRow>();
                // Filtering runs after CacheConnectedLines because IsApplicable needs the group
                // type, tag and class name that it fills in.
                foreach (OPCListDataRow r in dataContext)
                {
                    if (IsApplicable(sourceRow, r))
                        dataContext1.Add(r);
                }

                // cache all the connected chain status
                CacheConnectedStatus(dataContext1, database);

                // Connected status is cached before this early return, because FormatRow and
                // GetConnectableState read IsConnected for every row.
                if (!bUnconnected)
                    return dataContext1;
                
                // erase all the connected lines
                List<OPCListDataRow> dataContext2 = new List<OPCListDataRow>();
                foreach (OPCListDataRow r in dataContext1)
                {
                    if (!r.IsConnected)
                        dataContext2.Add(r);
                }

                return dataContext2;
            }
            catch
            {
                // Any failure in the table scan or in the filtering discards the whole list.
                return new List<OPCListDataRow>();
            }
        }

        /// <summary>
        /// Resolves connector → line → line group in batches, with one relationship query per stage
        /// instead of one per row. Models that are not yet set are first given -1. This marks them
        /// as set, so a connector with no line, or a line with no group, is not queried again. Each
        /// dictionary maps a row id back to its model so that query results can be written onto it.
        /// </summary>
        protected void CacheConnectedLines(List<OPCListDataRow> opcs, DataLinksManager dlm, PnPDatabase database)
        {
            // row ids
            PnPRowIdArray connRowIds = new PnPRowIdArray();
            Dictionary<int, OPCViewModel.IConnectorModel> connToOPCModels = new Dictionary<int, OPCViewModel.IConnectorModel>();

            foreach (var r in opcs)
            {
                OPCViewModel.IConnectorModel m = r.ConnectorModel;
                if (!m.IsLineModelSet())
                {
                    int rowId = m.RowId;

                    // Only connectors whose line model is not yet set are queried. Their line
                    // model defaults to -1 just below, for the case where no relationship is
                    // found.
                    connRowIds.AddLast(rowId);
                    connToOPCModels[rowId] = m;

                    // default value
                    m.SetLineModel(-1);
                }
            }

            if (connRowIds.Count > 0)
            {
                PnPRowIdArray lineRowIds = new PnPRowIdArray();
                Dictionary<int, OPCViewModel.ILineModel> lineToOPCModels = new Dictionary<int, OPCViewModel.ILineModel>();

                try
                {
                    // One relationship query for all collected connectors.
                    PnPRelationship[] rels = database.RelationshipTypes["LineOffPageConnector"].RoleTypes["OffPageConnector"].SelectRelationships(connRowIds);
                    if (rels != null)
                    {
                        foreach (PnPRelationship rel in rels)
                        {
                            int connRowId = rel["OffPageConnector"];
                            int lineRowId = rel[LINECATEGORY];

                            // The loop sits in one try block, so an exception on any relationship
                            // ends processing of the ones after it.
                            connToOPCModels[connRowId].SetLineModel(lineRowId);
                            // Keyed by line row id, so a line shared by several connectors is
                            // queued for the group query only once.
                            if (!lineToOPCModels.ContainsKey(lineRowId))
                            {
                                // add to list to run line group queries
                                OPCViewModel.ILineModel m = connToOPCModels[connRowId].LineModel;
                                if (!m.IsLineGroupModelSet())
                                {
                                    lineRowIds.AddLast(lineRowId);
                                    lineToOPCModels[lineRowId] = m;

                                    // default value
                                    m.SetLineGroupModel(-1);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                // next find the mapping between lines and their groups
                if (lineRowIds.Count > 0)
                {
                    PnPRowIdArray groupRowIds = new PnPRowIdArray();
                    Dictionary<int, OPCViewModel.ILineGroupModel> groupToOPCModels = new Dictionary<int, OPCViewModel.ILineGroupModel>();

                    try
                    {
                        // The group query takes only the lines whose group model was unset. Their
                        // group model defaults to -1 until a relationship sets it.
                        PnPRelationship[] rels = database.RelationshipTypes["PipeLineGroupRelationship"].RoleTypes["PipeLine"].SelectRelationships(lineRowIds);
                        if (rels != null)
                        {
                            foreach (PnPRelationship rel in rels)
                            {
                                int lineRowId = rel["PipeLine"];
                                int groupRowId = rel["PipeLineGroup"];

                                lineToOPCModels[lineRowId].SetLineGroupModel(groupRowId);
                                if (!groupToOPCModels.ContainsKey(groupRowId))
                                {
                                    // add to list to run line group property queries
                                    OPCViewModel.ILineGroupModel m = lineToOPCModels[lineRowId].LineGroupModel;
                                    groupRowIds.AddLast(groupRowId);
                                    groupToOPCModels[groupRowId] = m;
                                    // The group type is set only the first time a group id
                                    // appears. Later lines in the same group share the model taken
                                    // from the dictionary.
                                    m.GroupType = GroupType.PIPELINEGROUP;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                    if (groupRowIds.Count > 0)
                    {
                        System.Collections.Specialized.StringCollection props = new System.Collections.Specialized.StringCollection();
                        // The values come back by position: 0 is Tag, 1 is LineNumber, 2 is
                        // Service.
                        props.Add("Tag");
                        props.Add("LineNumber");
                        props.Add("Service");

                        foreach (int rowId in groupRowIds)
                        {
                            try
                            {
                                System.Collections.Specialized.StringCollection vals = dlm.GetProperties(rowId, props, true);
                                string tag = String.Empty, number = String.Empty, serv = String.Empty;

                                // If the count is not exactly 3, all three fields are set to empty
                                // strings rather than left unset.
                                if (vals.Count == 3)
                                {
                                    tag = vals[0];
                                    number = vals[1];
                                    serv = vals[2];
                                }

                                OPCViewModel.ILineGroupModel m = groupToOPCModels[rowId];
                                m.Tag = tag;
                                m.LineNumber = number;
                                m.Service = serv;
                            }
                            catch
                            {
                            }
                        }
                    }
                    
                    // this last part is for lines connected to signal lines
                    try
                    {
                        // Runs on the same line ids even when no pipeline groups were found. A
                        // line matched here gets a signal group type with an empty line number and
                        // service, and this overwrites any pipeline result for that line.
                        PnPRelationship[] rels = database.RelationshipTypes["SignalLineGroupRelationship"].RoleTypes["SignalLine"].SelectRelationships(lineRowIds);
                        if (rels != null)
                        {
                            foreach (PnPRelationship rel in rels)
                            {
                                int lineRowId = rel["SignalLine"];
                                int groupRowId = rel["SignalLineGroup"];

                                lineToOPCModels[lineRowId].SetLineGroupModel(groupRowId);
                                OPCViewModel.ILineGroupModel m = lineToOPCModels[lineRowId].LineGroupModel;
                                m.GroupType = GroupType.SIGNALLINEGROUP;
                                m.LineNumber = String.Empty;
                                m.Service = String.Empty;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Every connector whose connected flag is not yet set is first marked as not connected.
        /// The whole ConnectorsRelationship table is then scanned, and either end that is in the
        /// list is marked connected and linked to the other end. Example: for the pair (12, 57)
        /// with only 12 in the list, 12 becomes connected with 57 as its other connector, and 57 is
        /// left untouched.
        /// </summary>
        protected void CacheConnectedStatus(List<OPCListDataRow> dataContext, PnPDatabase database)
        {
            // row ids
            Dictionary<int, OPCViewModel.IConnectorModel> connToOPCModels = new Dictionary<int, OPCViewModel.IConnectorModel>();
            
            foreach (var r in dataContext)
            {
                OPCViewModel.IConnectorModel m = r.ConnectorModel;
                if (!m.IsConnectedSet())
                {
                    int rowId = m.RowId;
                    connToOPCModels[rowId] = m;
                    m.IsConnected = false;
                }
            }

            if (connToOPCModels.Count > 0)
            {
                try
                {
                    PnPRelationship[] rels = database.RelationshipTypes["ConnectorsRelationship"].Select();
                    if (rels != null)
                    {
                        foreach (PnPRelationship rel in rels)
                        {
                            int conn1 = rel["Connector1"];
                            int conn2 = rel["Connector2"];
                            if (connToOPCModels.ContainsKey(conn1))
                            {
                                connToOPCModels[conn1].IsConnected = true;
                                connToOPCModels[conn1].SetOtherConnectorModel(conn2);
                            }
                            if (connToOPCModels.ContainsKey(conn2))
                            {
                                connToOPCModels[conn2].IsConnected = true;
                                connToOPCModels[conn2].SetOtherConnectorModel(conn1);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Wraps the comparison of the two OPCRelatedInfo snapshots, and returns false if building
        /// either snapshot, or comparing them, throws.
        /// </summary>
        public static bool IsApplicable(OPCListDataRow source, OPCListDataRow target)
        {
            bool ret = false;
            try
            {
                OPCRelatedInfo sourceInfo = new OPCRelatedInfo(source);
                OPCRelatedInfo targetInfo = new OPCRelatedInfo(target);

                ret = IsApplicable(sourceInfo, targetInfo);
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Both sides must have the same group type. For pipeline groups, if the source tag (the
        /// group's line number) is valid, the target must be in the same group or have the same
        /// tag. Example: source group 5 against target group 5 passes even when the tags differ,
        /// and target group 8 passes only with an equal tag. If the source tag is invalid, the
        /// target passes only when its own tag is valid. For signal lines, the class names must
        /// match without regard to case, and an empty source class name always fails.
        /// </summary>
        public static bool IsApplicable(OPCRelatedInfo sourceInfo, OPCRelatedInfo targetInfo)
        {
            if (sourceInfo == null || targetInfo == null)
                return false;

            // groups must be the same
            if (sourceInfo.LinegroupType != targetInfo.LinegroupType)
                return false;

            bool bReturn = false;

            // line group
            if (sourceInfo.LinegroupType == GroupType.PIPELINEGROUP)
            {
                // if source is valid
                if (PnIDTagGUIUtil.IsTagValid(sourceInfo.Tag))
                {
                    // targets must have the same group or have the same tag
                    if (sourceInfo.GroupRowId == targetInfo.GroupRowId || String.Compare(sourceInfo.Tag, targetInfo.Tag, StringComparison.InvariantCulture) == 0)
                        bReturn = true;
                }
                else
                {
                    // source is not valid, so the target must be valid
                    bReturn = PnIDTagGUIUtil.IsTagValid(targetInfo.Tag);
                }
            }
            // signal line group
            else
            {
                String cname = sourceInfo.LineClassName;
                if (!String.IsNullOrEmpty(cname))
                {
                    if (String.Compare(cname, targetInfo.LineClassName, StringComparison.OrdinalIgnoreCase) == 0)
                        bReturn = true;
                }
            }

            return bReturn;
        }
        
        /// <summary>
        /// Rows that GetConnectableState accepts keep their default style. Every other row gets the
        /// themed inactive colours. Only three failure states also get a tooltip, which is copied
        /// to every cell.
        /// </summary>
        protected override void FormatRow(OPCListDataRow dataRow, DataGridViewRow gridRow)
        {
            OPCListDataRow sourceDataRow = GetSourceDataRow();
            OPCListDataRow targetDataRow = dataRow;

            OPCConnectableUtil.ConnectableState state = OPCConnectableUtil.GetConnectableState(sourceDataRow, targetDataRow);
            if (state == OPCConnectableUtil.ConnectableState.eConnectable)
                return;

            gridRow.DefaultCellStyle.BackColor = PnPCommonUtilClass.FromMediaColor(ThemeManager.PaletteSettings.CurrentTheme.PushButtonBackgroundTopColor);
            gridRow.DefaultCellStyle.ForeColor = PnPCommonUtilClass.FromMediaColor(ThemeManager.PaletteSettings.CurrentTheme.ListBoxInactiveTextColor);
            String tooltip = null;
            switch (state)
            {
                case OPCConnectableUtil.ConnectableState.eFailedDifferentGroupTypes:
                    tooltip = Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_ATTACHEDLINE_TOOLTIPFORDIFFERENTGROUP;
                    break;
                case OPCConnectableUtil.ConnectableState.eFailedSourceAssignedTargetMismatch:
                    tooltip = Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_OPCCONNECT_ASSIGNEDTOUNASSIGNED;
                    break;
                case OPCConnectableUtil.ConnectableState.eFailedTargetAlreadyConnected:
                    var oppO = targetDataRow.ConnectorModel.OtherConnectorModel;
                    var oppOD = oppO.DrawingModel;
                    var oppOL = oppO.LineModel;

                    // For an already-connected target, the tooltip is built only when the other
                    // connector's drawing row id is 0 or above. It joins the "already connected
                    // to" text, the other line's tag, the "on" text and that drawing's name.
                    if (oppOD.RowId >= 0)
                        tooltip = String.Format("{0} {1} {2} {3}", Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_OPCISALREADYCONNECTEDTO, oppO.LineModel.Tag, Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_ON, oppO.DrawingModel.DwgName);
                    break;
            }
            if (!String.IsNullOrEmpty(tooltip))
            {
                foreach (DataGridViewCell cell in gridRow.Cells)
                {
                    cell.ToolTipText = tooltip;
                }
            }
        }

        /// <summary>
        /// Replaces the drawing filter, then rebuilds the data and the grid rows. Cached models are
        /// not cleared here, so link data loaded earlier is reused.
        /// </summary>
        public void Refresh(List<int> dwgIds)
        {
            m_dwgRowIds = dwgIds;

            InitializeDataContext();
            MakeDataGridViewRows();
        }

        public OPCListDataRow GetSourceDataRow()
        {
            if (m_sourceDataRow == null)
                m_sourceDataRow = CreateOPCListDataRow(m_sourceId);
            return m_sourceDataRow;
        }
    }

    /// <summary>
    /// Meant for a using block. The constructor saves the grid's header height mode and each
    /// column's autosize mode, then turns autosizing off, and Dispose restores the saved modes.
    /// Columns added in between are not in the saved map and keep their own mode. While m_enabled
    /// is false, both the constructor and Dispose do nothing.
    /// </summary>
    class OPCDataGridViewAutoSizeDisabler : IDisposable
    {
        private static bool m_enabled = true;

        private DataGridView m_dgv;
        private Dictionary<DataGridViewColumn, DataGridViewAutoSizeColumnMode> m_asm = new Dictionary<DataGridViewColumn, DataGridViewAutoSizeColumnMode>();
        private DataGridViewColumnHeadersHeightSizeMode m_chhsm;

        public OPCDataGridViewAutoSizeDisabler(DataGridView dgv)
        {
            if (!m_enabled)
                return;

            m_dgv = dgv;
            m_chhsm = dgv.ColumnHeadersHeightSizeMode;
            dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;

            foreach (DataGridViewColumn c in dgv.Columns)
            {
                m_asm[c] = c.AutoSizeMode;
                c.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            }
        }

        public void Dispose()
        {
            if (!m_enabled)
                return;

            m_dgv.ColumnHeadersHeightSizeMode = m_chhsm;
            foreach (DataGridViewColumn c in m_dgv.Columns)
            {
                DataGridViewAutoSizeColumnMode mode;
                if (m_asm.TryGetValue(c, out mode))
                    c.AutoSizeMode = mode;
            }
        }
    }
}
