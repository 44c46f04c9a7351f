/*
 * Shows a fixed list of report files as a two-level tree: a root with no report and one leaf per
 * ReportInfo in the supplied collection. Choosing a leaf loads the query definition stored in that
 * report's XML file and runs it on the project database, optionally restricted to
 * FilteredObjectIds. It then builds a data table from the view together with the query's select
 * list. The collection is stored as given, so changes made to it later show up the next time
 * children are built.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    using Autodesk.ProcessPower.ReportCreatorUtils.Resources;

    /// <summary>
    /// Represents the "Reports" for project tab in the graphical user interface from the report creator dialog
    /// </summary>
    public class ProjectReportsDataView : HierarchicalDataView
    {
        #region fields

        private ReportNodeView              m_rootNode;
        /// <summary>
        /// Never null after construction; it is enumerated afresh on each GetChildNodes call for
        /// the root.
        /// </summary>
        private Collection<ReportInfo> m_reports;        

        #endregion fields

        #region constructors & destructor

        public ProjectReportsDataView(PlantDatabase database, bool readOnlyMode, Collection<ReportInfo> reports)
            : base(database, readOnlyMode)
        {
            if (reports == null)
            {
                throw new ArgumentNullException("reports");
            }

            m_reports = reports;
        }

        #endregion constructors & destructor

        #region methods

        #region class browse

        public override NodeView GetRootNode()
        {
            if (m_rootNode == null)
            {
                m_rootNode = new ReportNodeView(this, null, null, null);
            }
            return m_rootNode;
        }

        internal override NodeViewCollection GetChildNodes(NodeView parentNodeView)
        {
            if (parentNodeView == null)
            {
                throw new ArgumentNullException("parentNodeView");
            }

            ReportNodeView parent = parentNodeView as ReportNodeView;
            if (parent == null)
            {
                throw new ArgumentException(ReportCreatorUtils.Msg_InvalidArgument, "parentNodeView");
            }

            NodeViewCollection childNodes = new NodeViewCollection();
            // Only the root has children; asking any report node for its children yields an empty
            // collection.
            if (parentNodeView == m_rootNode)
            {
                foreach (ReportInfo reportInfo in m_reports)
                {
                    ReportNodeView reportNode = new ReportNodeView(this, parent, null, reportInfo);
                    childNodes.Add(reportNode);
                }
            }
            return childNodes;
        }

        #endregion class browse

        internal override PelberaDataTable PrepareDataTable(NodeView nodeView)
        {
            if (nodeView == null)
            {
                throw new ArgumentNullException("nodeView");
            }

            ReportNodeView reportNodeView = nodeView as ReportNodeView;
            if (reportNodeView == null)
            {
                throw new ArgumentException(ReportCreatorUtils.Msg_InvalidArgument, "nodeView");
            }

            // The root and any node without a ReportInfo carry no data and yield null rather than
            // an empty table.
            if (reportNodeView == m_rootNode)
            {
                return null;
            }

            if (reportNodeView.ReportInfo == null)
            {
                return null;
            }

            string reportFile = reportNodeView.ReportInfo.FullFilePath;
            // A missing file is reported as FileNotFound, and so is a null path, since File.Exists
            // then returns false. This is thrown before the try block, so it is not rewrapped as
            // FailedToGenerateViewData.
            if (!File.Exists(reportFile))
            {
                throw new ReportCreatorUtilsException(ErrorCode.FileNotFound, 
                                                      string.Format(ReportCreatorUtils.Msg_FileNotFound, 
                                                                    reportFile));
            }

            try
            {
                PnPQueryDefinition queryDefinition = PnPQueryDefinition.FromXmlFile(reportFile);
                System.Collections.Specialized.StringCollection selectList = queryDefinition.SelectList;
                PnPQuery pnpQuery = new PnPQuery(Database.PnPDatabase, queryDefinition);

                PnPRowIdArray rowIds = this.FilteredObjectIds;
                // Same rule as in ProjectDataView: ids restrict the view only when the array is
                // non-null and non-empty. The view is disposed once the table has been returned.
                using (PnPDataView pnpDataView = (rowIds != null && rowIds.Count > 0) ?
                    new PnPDataView(pnpQuery, string.Empty, rowIds) : new PnPDataView(pnpQuery))
                {
                    return GetDataTable(pnpDataView, selectList);
                }
            }
            catch (Exception exception)
            {
                // Errors from parsing the file, running the query and building the table all
                // surface here, with the original exception kept as the inner one.
                throw new ReportCreatorUtilsException(ErrorCode.FailedToGenerateViewData, 
                                                      String.Format(
                                                          ReportCreatorUtils.Msg_FailedToGenerateViewData, exception.Message),
                                                          exception);
            }
        }

        #endregion methods

        /// <summary>
        /// Immutable pair of name and path. Neither value is checked, so nulls pass through to
        /// PrepareDataTable.
        /// </summary>
        public class ReportInfo
        {
            string    m_name;
            string    m_fullFilePath;

            public ReportInfo(string name, string fullFilePath) 
            {
                m_name = name;
                m_fullFilePath = fullFilePath;
            }

            public string Name
            {
                get
                {
                    return m_name;
                }
            }

            public string FullFilePath
            {
                get
                {
                    return m_fullFilePath;
                }
            }
        }
    }
}
