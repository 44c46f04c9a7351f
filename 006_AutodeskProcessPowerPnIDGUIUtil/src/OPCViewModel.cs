/*
 * Builds row-id-keyed model objects for off-page connectors and the drawings, lines and line
 * groups they link to, so the data grids can read connector data without repeating database
 * queries. Each model kind is created once per row id through GetCachedModel and held in its
 * dictionary. A model resolves its related models lazily on first access and keeps them in fields.
 * Property strings come from DataLinksManager through one shared PropertyValueMap, and each model
 * also keeps its own field copy. When a lookup throws or finds nothing, the row id falls back to
 * -1, which gets its own shared placeholder model.
 */
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDGUIUtil.CacheMaps;
using Autodesk.ProcessPower.PnIDObjects;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    class OPCViewModel
    {
        // collection of already created models
        Dictionary<int, ConnectorModelImp> m_connectors = new Dictionary<int, ConnectorModelImp>();
        Dictionary<int, DrawingModelImp> m_drawings = new Dictionary<int, DrawingModelImp>();
        Dictionary<int, LineGroupModelImp> m_lineGroups = new Dictionary<int, LineGroupModelImp>();
        Dictionary<int, LineModelImp> m_lines = new Dictionary<int, LineModelImp>();

        // needed Managers
        DataLinksManager m_dlm;
        /// <summary>
        /// Line-group manager, read only by LineGroupModelImp.GroupType; the off-page manager below
        /// supplies connection state and the connected connector's row id.
        /// </summary>
        LineGroupManager m_lgm;
        OffpageConnectionManager m_opcMgr;

        // caching mechanism for all GetPropertyValues calls
        PropertyValueMap m_pvm = new PropertyValueMap();

        public OPCViewModel(DataLinksManager dlm, LineGroupManager lgm, OffpageConnectionManager opcMgr)
        {
            m_dlm = dlm;
            m_lgm = lgm;
            m_opcMgr = opcMgr;
        }

        // discards all the cached models
        // should be called before filling any of the data grids
        public void ClearModels()
        {
            // The shared PropertyValueMap is not cleared here, so property strings fetched or set
            // before this call are reused by the new models created for the same row ids.
            m_connectors.Clear();
            m_drawings.Clear();
            m_lineGroups.Clear();
            m_lines.Clear();
        }

        // return the IConnectorModel instance for given rowId
        // do not new an instance of ConnectorModelImp anywhere else
        // otherwise the flow will become recursive and infinite
        public IConnectorModel GetConnectorModel(int rowId)
        {
            // Every connector whose partner lookup failed asks for row id -1, so all of them share
            // one placeholder ConnectorModelImp.
            return GetCachedModel(rowId, m_connectors, (rid, ovm) => { return new ConnectorModelImp(rid, ovm); });
        }

        /// <summary>
        /// Runs the action and discards any exception it throws, so callers set a default first and
        /// keep it when the call fails.
        /// </summary>
        static void CatchAction(Action action)
        {
            try { action(); }
            catch { }
        }

        // models are supposed to unique per row id, using this method will help us to accomplish it
        T_MODEL GetCachedModel<T_MODEL>(int rowId, Dictionary<int, T_MODEL> cache, Func<int, OPCViewModel, T_MODEL> creator)
        {
            // Only the first request for a row id runs the creator; later requests get the same
            // instance. For example, two connectors on drawing row 42 both hold one
            // DrawingModelImp. Because OtherConnectorModel resolves through here, a partner's
            // OtherConnectorModel hands back the cached connector instead of building a new chain
            // of models.
            if (cache.ContainsKey(rowId)) { return cache[rowId]; }
            cache[rowId] = creator(rowId, this);
            return cache[rowId];
        }

        // get property value by rowId and propertyName if cached
        // or else, query DataLinksManager to get the value and cache it for further reuse
        string GetPropertyValue(int rowId, string propertyName)
        {
            // Empty string is the result for negative row ids, an empty result set or an
            // exception; those misses are not stored, so a later call queries again.
            string propertyValue = string.Empty;
            if (rowId < 0) { return propertyValue; }
            if (m_pvm.TryGetValue(out propertyValue, rowId, propertyName)) { return propertyValue; }
            System.Collections.Specialized.StringCollection propertyNames = new System.Collections.Specialized.StringCollection() { propertyName };
            CatchAction(() => {
                // Only one property name is requested, so at most the first returned value is
                // used.
                System.Collections.Specialized.StringCollection propertyValues = m_dlm.GetProperties(rowId, propertyNames, true);
                if (propertyValues.Count > 0)
                {
                    if (propertyName.Equals("Dwg Name"))
                    {
                        // The drawing name is cut at its first dot, so "P-101.dwg" becomes
                        // "P-101", and "A.B.dwg" becomes just "A".
                        propertyValue = propertyValues[0].Split('.')[0];
                    }
                    else
                    {
                        propertyValue = propertyValues[0];
                    }
                    // Only successful lookups are stored in the shared map.
                    m_pvm.SetValue(rowId, propertyName, propertyValue);
                }
            });
            return propertyValue;
        }

        // caching property value via BaseModelImp's CachePropertyValue method
        public void CachePropertyValue(int rowId, string propertyName, string propertyValue) { m_pvm.SetValue(rowId, propertyName, propertyValue); }

        #region Model Interfaces
        /// <summary>
        /// The Is...Set methods report whether a lazy relation or flag is already loaded without
        /// triggering its lookup; the Set... methods let a caller supply a known row id and skip
        /// that lookup.
        /// </summary>
        internal interface IBaseModel
        {
            string GetPropertyValue(string propertyName);
            void CachePropertyValue(string propertyName, string propertyValue);
            int RowId { get; }
        }

        internal interface IConnectorModel : IBaseModel
        {
            bool IsDrawingModelSet();
            IDrawingModel DrawingModel { get; }
            void SetDrawingModel(int dwgRowId);
            bool IsConnectedSet();
            bool IsConnected { get; set; }
            bool IsLineModelSet();
            ILineModel LineModel { get; }
            void SetLineModel(int lineRowId);
            bool IsOtherConnectorModelSet();
            IConnectorModel OtherConnectorModel { get; }
            void SetOtherConnectorModel(int connectedRowId);
        }

        internal interface IDrawingModel : IBaseModel
        {
            string DwgName { get; }
        }

        internal interface ILineGroupModel : IBaseModel
        {
            GroupType GroupType { get; set; }
            string Tag { get; set; }
            string LineNumber { get; set; }
            string Service { get; set; }
        }

        internal interface ILineModel : IBaseModel
        {
            bool IsLineGroupModelSet();
            ILineGroupModel LineGroupModel { get; }
            void SetLineGroupModel(int lgId);
            string InsulationType { get; }
            string Service { get; }
            string Size { get; }
            string Spec { get; }
            string Tag { get; }
            string Tracing { get; }
            string ClassName { get; }
            string LoopNumber { get; }
        }

        #endregion

        #region Model Implementations

        /// <summary>
        /// Holds the row id and the owning view model; property reads and writes go through the
        /// view model's shared PropertyValueMap.
        /// </summary>
        class BaseModelImp : IBaseModel
        {
            OPCViewModel m_ovm;
            int m_rowId = -1;

            public BaseModelImp(int rowId, OPCViewModel ovm) { m_ovm = ovm; m_rowId = rowId; }

            public string GetPropertyValue(string propertyName) { return m_ovm.GetPropertyValue(RowId, propertyName); }

            public void CachePropertyValue(string propertyName, string propertyValue) { m_ovm.CachePropertyValue(RowId, propertyName, propertyValue); }

            public int RowId { get { return m_rowId; } }

            public OPCViewModel ViewModel { get { return m_ovm; } }

            // gets property value and cached it, helper for its subtypes
            protected string GetPropertyVar(ref string variable, string propertyName)
            {
                // Null means "not loaded yet". Once a non-null value, including an empty string,
                // is stored in the field, it is returned without another query. For example,
                // m_dwgName starts null and holds "P-101" after the first read of DwgName.
                if (variable == null)
                {
                    // upcoming calls for the same variable will use this
                    // and will not retrieve it again and again
                    variable = GetPropertyValue(propertyName);
                }
                return variable;
            }
        }

        class ConnectorModelImp : BaseModelImp, IConnectorModel
        {
            // cache a flag indicating whether the connector is connected
            bool? m_isConnected = null;

            // cache connected connector
            IConnectorModel m_otherCnModel = null;

            DrawingModelImp m_dwgModel = null;
            LineModelImp m_lineModel = null;

            public ConnectorModelImp(int rowId, OPCViewModel ovm) : base(rowId, ovm) { }

            public bool IsDrawingModelSet() { return m_dwgModel != null; }

            public IDrawingModel DrawingModel
            {
                get
                {
                    // First access takes the drawing id of the first object id found for this
                    // connector row. If nothing is found or the call throws, it uses -1, whose
                    // drawing model has an empty DwgName. The result is kept, so the lookup
                    // happens only once.
                    if (m_dwgModel == null)
                    {
                        OPCViewModel vm = ViewModel;
                        int dwgRowId = -1;
                        if (RowId >= 0)
                        {
                            CatchAction(() => {

                                PpObjectIdArray arIds = vm.m_dlm.FindAcPpObjectIds(RowId);
                                if (arIds.Count > 0)
                                {
                                    PpObjectId objId = arIds.First.Value;
                                    dwgRowId = objId.DwgId;
                                }
                            });
                        }
                        SetDrawingModel(dwgRowId);
                    }
                    return m_dwgModel;
                }
            }

            public void SetDrawingModel(int dwgRowId)
            {
                OPCViewModel vm = ViewModel;
                // The field is replaced without any check, so a caller-supplied drawing row id
                // overrides whatever the getter would have found.
                m_dwgModel = vm.GetCachedModel(dwgRowId, vm.m_drawings, (rid, ovm) => { return new DrawingModelImp(rid, ovm); });
            }

            public bool IsConnectedSet() { return m_isConnected != null; }

            public bool IsConnected
            {
                get
                {
                    if (!m_isConnected.HasValue)
                    {
                        // assume that the connector is not connected
                        m_isConnected = false;
                        // Negative row ids skip the query and stay not connected. A query that
                        // throws also leaves false, and that false is cached and not retried.
                        if (RowId >= 0)
                        {
                            CatchAction(() => {
                                m_isConnected = ViewModel.m_opcMgr.IsConnected(RowId);
                            });
                        }
                    }
                    return m_isConnected.Value;
                }

                set
                {
                    // A caller can set the flag directly, which also stops the manager query from
                    // ever running.
                    m_isConnected = value;
                }
            }

            public bool IsLineModelSet() { return m_lineModel != null; }

            public ILineModel LineModel
            {
                get
                {
                    if (m_lineModel == null)
                    {
                        OPCViewModel vm = ViewModel;
                        int lineRowId = -1;
                        if (RowId >= 0)
                        {
                            CatchAction(() => {
                                // Only the first related line is used; a connector with several
                                // lines maps to the lowest-positioned one in the returned array.
                                PnPRowIdArray arLineRowIds = vm.m_dlm.GetRelatedRowIds("LineOffPageConnector", "OffPageConnector", RowId, "Line");
                                if (arLineRowIds.Count > 0) { lineRowId = arLineRowIds.First.Value; }
                            });
                        }
                        SetLineModel(lineRowId);
                    }
                    return m_lineModel;
                }
            }

            public void SetLineModel(int lineRowId)
            {
                OPCViewModel vm = ViewModel;
                m_lineModel = vm.GetCachedModel(lineRowId, vm.m_lines, (rid, ovm) => { return new LineModelImp(rid, ovm); });
            }

            public bool IsOtherConnectorModelSet() { return m_otherCnModel != null; }

            public IConnectorModel OtherConnectorModel
            {
                get
                {
                    if (m_otherCnModel == null)
                    {
                        OPCViewModel vm = ViewModel;
                        int connectedRowId = -1;
                        if (RowId >= 0)
                        {
                            CatchAction(() => {
                                // Note: don't use another [view model method] to get the connector model.
                                // this will lead us to an infinite recursive path.
                                connectedRowId = vm.m_opcMgr.GetConnectedRowId(RowId);
                            });
                        }
                        // A failed lookup leaves -1, so the partner becomes the shared placeholder
                        // connector rather than null.
                        SetOtherConnectorModel(connectedRowId);
                    }
                    return m_otherCnModel;
                }
            }

            public void SetOtherConnectorModel(int connectedRowId)
            {
                OPCViewModel vm = ViewModel;
                // Resolving through GetConnectorModel means that, when two connectors report each
                // other, each one's OtherConnectorModel is the other's cached instance.
                m_otherCnModel = vm.GetConnectorModel(connectedRowId);
            }
        }

        class DrawingModelImp : BaseModelImp, IDrawingModel
        {
            string m_dwgName = null;

            public DrawingModelImp(int rowId, OPCViewModel ovm) : base(rowId, ovm) { }

            public string DwgName { get { return GetPropertyVar(ref m_dwgName, "Dwg Name"); } }
        }

        class LineGroupModelImp : BaseModelImp, ILineGroupModel
        {
            GroupType? m_groupType = null;

            string m_tag = null;
            string m_lineNumber = null;
            string m_service = null;

            public LineGroupModelImp(int rowId, OPCViewModel ovm) : base(rowId, ovm) { }

            public GroupType GroupType
            {
                get
                {
                    if (!m_groupType.HasValue)
                    {
                        // The enum default is stored before the query, so a failing Type call
                        // leaves that default cached.
                        m_groupType = default(Autodesk.ProcessPower.PnIDObjects.GroupType);
                        CatchAction(() => {
                            m_groupType = ViewModel.m_lgm.Type(RowId);
                        });
                    }
                    return m_groupType.Value;
                }
                set { m_groupType = value; }
            }

            public string Tag
            {
                get { return GetPropertyVar(ref m_tag, "Tag"); }
                // The setter updates both the field and the shared map. A model created for this
                // row after ClearModels then reads the new tag without querying the database.
                set { m_tag = value; CachePropertyValue("Tag", value); }
            }

            public string LineNumber
            {
                get { return GetPropertyVar(ref m_lineNumber, "LineNumber"); }
                set { m_lineNumber = value; CachePropertyValue("LineNumber", value); }
            }

            public string Service
            {
                get { return GetPropertyVar(ref m_service, "Service"); }
                set { m_service = value; CachePropertyValue("Service", value); }
            }
        }

        class LineModelImp : BaseModelImp, ILineModel
        {
            LineGroupModelImp m_lgModel = null;

            string m_insulationType = null;
            string m_service = null;
            string m_size = null;
            string m_spec = null;
            string m_tag = null;
            string m_tracing = null;
            string m_loopNumber = null;

            public LineModelImp(int rowId, OPCViewModel ovm) : base(rowId, ovm) { }

            public string InsulationType { get { return GetPropertyVar(ref m_insulationType, "InsulationType"); } }

            /// <summary>
            /// Not cached and not wrapped in CatchAction, so every read queries DataLinksManager
            /// and any exception reaches the caller.
            /// </summary>
            public string ClassName { get { return ViewModel.m_dlm.GetObjectClassname(RowId); } }

            public string LoopNumber { get { return GetPropertyVar(ref m_loopNumber, "LoopNumber"); } }

            public bool IsLineGroupModelSet() { return m_lgModel != null; }

            public ILineGroupModel LineGroupModel
            {
                get
                {
                    if (m_lgModel == null)
                    {
                        int lgId = -1;
                        OPCViewModel vm = ViewModel;
                        if (RowId >= 0)
                        {
                            CatchAction(() => {
                                // The helper fills lgId by reference; if it throws, lgId stays -1
                                // and the shared placeholder group is used.
                                TagUtil.getLineGroupRowId(ref lgId, RowId, vm.m_dlm);
                            });
                        }
                        SetLineGroupModel(lgId);
                    }
                    return m_lgModel;
                }
            }

            public void SetLineGroupModel(int lgId)
            {
                OPCViewModel vm = ViewModel;
                // Lines in the same group share one LineGroupModelImp, so setting Tag or Service
                // through one line's group is seen through the others.
                m_lgModel = vm.GetCachedModel(lgId, vm.m_lineGroups, (rid, ovm) => { return new LineGroupModelImp(rid, ovm); });
            }

            /// <summary>
            /// This is the line's own Service, read from the line row; the group's Service is a
            /// separate entry because it uses the group's row id.
            /// </summary>
            public string Service { get { return GetPropertyVar(ref m_service, "Service"); } }

            public string Size { get { return GetPropertyVar(ref m_size, "Size"); } }

            public string Spec { get { return GetPropertyVar(ref m_spec, "Spec"); } }

            public string Tag { get { return GetPropertyVar(ref m_tag, "Tag"); } }

            public string Tracing { get { return GetPropertyVar(ref m_tracing, "Tracing"); } }
        }
        #endregion
    }
}
