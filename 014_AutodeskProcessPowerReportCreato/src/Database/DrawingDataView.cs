/*
 * Presents the classes of the plant database as a tree of ClassNodeView nodes whose data is
 * limited to objects linked to a given set of drawings. GetRootNode starts the tree at the PnPBase
 * table, GetChildNodes adds a node for each derived table that has matching rows, and
 * PrepareDataTable loads a node's table. Both child discovery and PrepareDataTable go through
 * PreparePnPDataView. It joins the class table with PnPDrawings using an OR filter on drawing
 * GUIDs, built once and cached, and applies the inherited object id filter when one is present.
 */
using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ReportCreatorUtils.Resources;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    /// A <see cref="DataView">DataView</see> that shows the hierarchy of classes within the database.
    /// </summary>
    public class DrawingDataView : HierarchicalDataView
    {
        #region Construction

        /// <summary>
        /// Construct a DrawingDataView on the specified Database<br/>
        /// Since no selected drawing guids, no objects will be available.
        /// </summary>
        /// <param name="database">Database</param>
        /// <param name="readOnlyMode"></param>
        /// <param name="dwgGuids">Set of Drawings Guids</param>
        public DrawingDataView(PlantDatabase database, bool readOnlyMode, StringCollection dwgGuids)
            : base(database, readOnlyMode)
        {
            // An empty collection is allowed and means no drawing filter is applied, so objects
            // linked to any drawing are included.
            if (dwgGuids == null)
            {
                throw new System.ArgumentNullException("dwgGuids");
            }
            m_dwgGuids = dwgGuids;
        }

        /// <summary>
        /// Construct a DrawingDataView on the specified Database<br/>
        /// that's limited to the specified list of object Ids.
        /// </summary>
        /// <param name="listOfObjectIds">List of object Ids as ints.</param>
        /// <param name="database">Database</param>
        public DrawingDataView(PlantDatabase database, bool readOnlyMode, StringCollection dwgGuids, int[] filteredObjectIds)
            : base(database, readOnlyMode, filteredObjectIds)
        {
            // Same check as the other constructor; filteredObjectIds further narrows the rows by
            // object id.
            if (dwgGuids == null)
            {
                throw new System.ArgumentNullException("dwgGuids");
            }
            m_dwgGuids = dwgGuids;
        }

        #endregion

        #region Construction Helpers

        /// <summary>
        /// Looks for the base class (<see cref="PnPDatabase.PnPBase"> PnPBase </see>) and if it finds it,
        /// creates a ClassNodeView around it.
        /// </summary>
        /// <returns></returns>
        public override NodeView GetRootNode()
        {
            // The root node is built once and cached. A database without PnPBase throws
            // ReportCreatorUtilsException with ErrorCode.BaseTableNotFound.
            if (m_rootClass == null)
            {
                PnPDatabase pnpDb = Database.PnPDatabase;
                if (pnpDb.Tables.Contains(PnPDatabase.PnPBase))
                {
                    PnPTable basePnPTable = pnpDb.Tables[PnPDatabase.PnPBase];
                    m_rootClass = new ClassNodeView(this, null, null, basePnPTable);
                }
                else
                {
                    string msg = Resources.ReportCreatorUtils.BaseTableNotFound;
                    throw new ReportCreatorUtilsException(ErrorCode.BaseTableNotFound, msg);
                }
            }
            return m_rootClass;
        }

        /// <summary>
        /// Retrieves the children of the passed ClassNodeView and for each table that has rows,
        /// creates a ClassNodeView. If the parent ClassNodeView has no rows, no children are returned.
        /// </summary>
        /// <param name="nodeView">An instance of ClassNodeView.</param>
        /// <returns>A collection of ClassNodeView instances.</returns>
        internal override NodeViewCollection GetChildNodes(NodeView nodeView)
        {
            if (nodeView == null)
                throw new System.ArgumentNullException("nodeView");

            // Only ClassNodeView nodes are accepted; any other node type throws ArgumentException.
            ClassNodeView cParent = (nodeView as ClassNodeView);
            if (null == cParent)
                throw new System.ArgumentException(Resources.ReportCreatorUtils.Msg_InvalidArgument, "nodeView");

            NodeViewCollection list = new NodeViewCollection();

            PnPTable parentTable = cParent.PnPTable;
            PnPDatabase pnpDb = Database.PnPDatabase;
            if (parentTable.HasDerivedTables)
            {
                foreach (string derivedTableName in parentTable.DerivedTables)
                {
                    // Direct children of PnPBase whose names start with PnP (in any case) are
                    // skipped; deeper levels are not filtered by name.
                    if ((parentTable.Name == PnPDatabase.PnPBase) &&
                        derivedTableName.StartsWith("PnP", System.StringComparison.OrdinalIgnoreCase))
                        continue;

                    PnPTable derivedTable = pnpDb.Tables[derivedTableName];
                    // A child node is created only when its drawing-filtered view has rows. Its
                    // data table is loaded right away, and the view is disposed after copying.
                    using (PnPDataView pnpDataView = PreparePnPDataView(derivedTable))
                    {
                        if (pnpDataView.Count > 0)
                        {
                            PelberaDataTable dataTable = GetDataTable(pnpDataView, false);
                            ClassNodeView child = new ClassNodeView(this, cParent, dataTable, derivedTable);
                            list.Add(child);
                        }
                    }
                }
            }

            return list;
        }

        internal override PelberaDataTable PrepareDataTable(NodeView nodeView)
        {
            if (nodeView == null)
                throw new System.ArgumentNullException("nodeView");

            ClassNodeView cnv = (nodeView as ClassNodeView);
            if (!(nodeView is ClassNodeView))
                throw new System.ArgumentException(Resources.ReportCreatorUtils.Msg_InvalidArgument, "nodeView");

            PnPTable pnpTable = cnv.PnPTable;
            // Uses the same drawing and object id filters as child discovery.
            PnPDataView pnpDataView = PreparePnPDataView(pnpTable);
            return GetDataTable(pnpDataView, false);
        }

        private PnPDataView PreparePnPDataView(PnPTable table)
        {
            if (null == table)
                throw new System.ArgumentNullException("table");

            try
            {
                // The filter is built only once, on the first call with a non-empty GUID list, and
                // reused afterwards. Example: GUIDs A and B give PnPDrawingGuid='A' or
                // PnPDrawingGuid='B'. A null entry becomes an empty string, and single quotes are
                // doubled as in SQL string literals.
                if ((m_dwgGuids.Count > 0) && string.IsNullOrEmpty(m_drawingFilter))
                {
                    bool first = true;
                    m_drawingFilter = string.Empty;
                    foreach (string guidStr in m_dwgGuids)
                    {
                        if (!first)
                        {
                            m_drawingFilter += " or ";
                        }
                        else
                        {
                            first = false;
                        }
                        m_drawingFilter += "PnPDrawingGuid='" + (guidStr ?? string.Empty).Replace("'", "''") + "'";
                    }
                }

                PnPQuerySpecification querySpec = JoinWithDrawings(new PnPTableQuerySpecification(table.Name), m_drawingFilter);

                PnPQueryDefinition queryDef = new PnPQueryDefinition();
                queryDef.QuerySpecification = querySpec;

                PnPQuery pnpQuery = new PnPQuery(Database.PnPDatabase, queryDef);
                PnPDataView pnpDataView = null;

                // FilteredObjectIds builds a fresh array on each call; with no ids the view is not
                // restricted by id.
                PnPRowIdArray PnPRowIds = FilteredObjectIds;
                if ((null != PnPRowIds) && (0 < PnPRowIds.Count))
                    pnpDataView = new PnPDataView(pnpQuery, string.Empty, PnPRowIds);
                else
                    pnpDataView = new PnPDataView(pnpQuery);

                return pnpDataView;
            }
            catch (System.Exception e)
            {
                // Any failure is rethrown as ReportCreatorUtilsException with
                // ErrorCode.FailedToGenerateViewData, keeping the original as the inner exception.
                throw new ReportCreatorUtilsException(ErrorCode.FailedToGenerateViewData,
                    string.Format(Resources.ReportCreatorUtils.Msg_FailedToGenerateViewData, e.Message), e);
            }
        }
        #endregion

        #region Instance Data
        /// <summary>
        /// The initializer is replaced by the constructor's collection, whose reference is kept
        /// rather than copied.
        /// </summary>
        private StringCollection m_dwgGuids = new StringCollection();
        private ClassNodeView m_rootClass;
        private string m_drawingFilter = string.Empty;
        #endregion
    }
}
