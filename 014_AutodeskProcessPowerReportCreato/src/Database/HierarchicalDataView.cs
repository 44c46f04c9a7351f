using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ReportCreatorUtils.Resources;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    ///  Used to get data about a project for special purposes
    /// </summary>
    public abstract class HierarchicalDataView : DataView
    {
        /// <summary>
        /// Initializes a new instance of class HierarchicalDataView.
        /// </summary>
        protected HierarchicalDataView(PlantDatabase database, bool readOnlyMode)
            : base(database, readOnlyMode)
        {
        }
        /// <summary>
        /// This overload passes a set of object ids on to the base view.
        /// </summary>
        protected HierarchicalDataView(PlantDatabase database, bool readOnlyMode, int[] filteredObjectIds)
        : base(database, readOnlyMode, filteredObjectIds)
        {
        }

        /// <summary>
        ///  Returns the root view of the hierarchy
        /// </summary>
        /// <returns></returns>
        public abstract NodeView GetRootNode();

        /// <summary>
        /// Subclasses supply the children of a node and the table data of a node. These are used to
        /// walk the tree from GetRootNode.
        /// </summary>
        internal abstract NodeViewCollection GetChildNodes(NodeView nodeView);
        internal abstract PelberaDataTable PrepareDataTable(NodeView nodeView);
    }
}
