/*
 * Turns the project's class tables into a browsable tree of node views. GetRootNode wraps the
 * PnPBase table in a cached root. GetChildNodes expands a class node into its derived tables,
 * keeping only those that yield rows. PrepareDataTable reloads a class node's rows on demand. Both
 * row paths go through PreparePnPDataView, which builds the table query and, when
 * FilteredObjectIds holds ids, restricts the view to them.
 */
using System;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    using Autodesk.ProcessPower.ReportCreatorUtils.Resources;

    /// <summary>
    /// Represents the data of the project (PnPBase and every table derived from it that has rows)
    /// together with its related drawings in a relational manner.
    /// </summary>
    public class ProjectDataView : HierarchicalDataView
    {
        #region fields

        /// <summary>
        /// Cached root that stays null until GetRootNode succeeds, so a missing PnPBase table makes
        /// every later call throw again rather than caching a failure.
        /// </summary>
        private ClassNodeView    m_rootClass;

        #endregion fields

        #region constructors & destructor

        public ProjectDataView(PlantDatabase database, bool readOnlyMode)
            : base(database, readOnlyMode)
        {
        }

        public ProjectDataView(PlantDatabase database, bool readOnlyMode, int[] filteredObjectIds)
            : base(database, readOnlyMode, filteredObjectIds)
        {
        }

        #endregion constructors & destructor

        #region methods

        #region class browse

        /// <summary>
        /// The root gets no parent and no data table, only the PnPBase table; later calls return
        /// the same instance.
        /// </summary>
        public override NodeView GetRootNode()
        {
            if (m_rootClass == null)
            {
                PnPDatabase pnpDatabase = Database.PnPDatabase;
                if (pnpDatabase.Tables.Contains(PnPDatabase.PnPBase))
                {
                    PnPTable pnpTable = pnpDatabase.Tables[PnPDatabase.PnPBase];
                    m_rootClass = new ClassNodeView(this, null, null, pnpTable);
                }
                else
                {
                    string errorMessage = ReportCreatorUtils.BaseTableNotFound;
                    throw new ReportCreatorUtilsException(ErrorCode.BaseTableNotFound, errorMessage);
                }
            }
            return m_rootClass;
        }

        /// <summary>
        /// Children of a class are its derived tables. The result is empty for a table without
        /// derived tables, and each qualifying child is built with its own data table already
        /// loaded.
        /// </summary>
        internal override NodeViewCollection GetChildNodes(NodeView nodeView)
        {
            if (nodeView == null)
            {
                throw new ArgumentNullException("nodeView");
            }

            ClassNodeView parentClass = nodeView as ClassNodeView;
            if (parentClass == null)
            {
                throw new ArgumentException(ReportCreatorUtils.Msg_InvalidArgument, "nodeView");
            }

            NodeViewCollection childClasses = new NodeViewCollection();
            PnPTable pnpParentClass = parentClass.PnPTable;
            PnPDatabase pnpDatabase = Database.PnPDatabase;
            if (pnpParentClass.HasDerivedTables)
            {
                foreach (string childClassName in pnpParentClass.DerivedTables)
                {
                    // Directly under PnPBase, derived tables whose names start with "PnP" in any
                    // letter case are left out; the same names under any other parent are kept.
                    if ((pnpParentClass.Name == PnPDatabase.PnPBase) && childClassName.StartsWith("PnP", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // A derived table name that the database's table collection does not contain
                    // is skipped without error.
                    if (pnpDatabase.Tables.Contains(childClassName))
                    {
                        PnPTable pnpChildClass = pnpDatabase.Tables[childClassName];
                        // HasRows lets empty tables skip the query; the Count check below still
                        // drops tables whose query, after the id filter, returns nothing.
                        if (pnpChildClass.HasRows)
                        {
                            using (PnPDataView pnpDataView = PreparePnPDataView(pnpChildClass))
                            {
                                // Create only a node view for the tables which are populated
                                if (pnpDataView.Count > 0)
                                {
                                    // The data table is built inside the using block, before the
                                    // view is disposed.
                                    PelberaDataTable childDataTable = GetDataTable(pnpDataView, false);
                                    ClassNodeView childClass = new ClassNodeView(this, parentClass, childDataTable, pnpChildClass);
                                    childClasses.Add(childClass);
                                }
                            }
                        }
                    }
                }
            }
            return childClasses;
        }

        #endregion class browse

        /// <summary>
        /// Runs a fresh query on every call instead of reusing the table built in GetChildNodes.
        /// </summary>
        internal override PelberaDataTable PrepareDataTable(NodeView nodeView)
        {
            if (nodeView == null)
            {
                throw new ArgumentNullException("nodeView");
            }

            ClassNodeView classNodeView = nodeView as ClassNodeView;
            if (classNodeView == null)
            {
                throw new ArgumentException(ReportCreatorUtils.Msg_InvalidArgument, "nodeView");
            }

            PnPTable pnpClass = classNodeView.PnPTable;
            using (PnPDataView pnpDataView = PreparePnPDataView(pnpClass))
            {
                return GetDataTable(pnpDataView, false);
            }
        }

        /// <summary>
        /// The caller owns the returned view and must dispose it, as both callers here do with
        /// using. Any failure while building it, whatever its type, is rethrown as
        /// FailedToGenerateViewData with the original exception attached as the inner one.
        /// </summary>
        private PnPDataView PreparePnPDataView(PnPTable table)
        {
            try
            {
                PnPQuerySpecification query = JoinWithDrawings(new PnPTableQuerySpecification(table.Name), String.Empty);
                PnPQueryDefinition queryDefinition = new PnPQueryDefinition();
                queryDefinition.QuerySpecification = query;

                PnPQuery pnpQuery = new PnPQuery(Database.PnPDatabase, queryDefinition);
                PnPDataView pnpDataView = null;

                PnPRowIdArray rowIds = this.FilteredObjectIds;

                // A null or empty id array means no restriction, so every row the query returns is
                // kept.
                if (rowIds != null && rowIds.Count > 0)
                {
                    pnpDataView = new PnPDataView(pnpQuery, String.Empty, rowIds);
                }
                else
                {
                    pnpDataView = new PnPDataView(pnpQuery);
                }

                return pnpDataView;
            }
            catch (Exception exception)
            {
                throw new ReportCreatorUtilsException(ErrorCode.FailedToGenerateViewData, 
                                                      String.Format(
                                                          ReportCreatorUtils.Msg_FailedToGenerateViewData, exception.Message),
                                                          exception);
            }
        }

        #endregion methods
    }
}
