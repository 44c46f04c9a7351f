namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Implementers toggle every row of one check box column in a single call, which keeps the
    /// header box and the cells in step.
    /// </summary>
    public interface ICheckAllorNoneCellsInCheckBoxColumn
    {
        /// <summary>
        /// Checks all the cells in the CheckBox column when the 
        /// header check box is checked.
        /// </summary>
        void CheckAllCellsInCheckBoxColumn();

        /// <summary>
        /// Unchecks all the cells in the CheckBox column when the 
        /// header check box is unchecked.
        /// </summary>
        void UncheckAllCellsInCheckBoxColumn();
    }

    /// <summary>
    /// The types.
    /// </summary>
    public enum InsertionPointType
    {
        /// <summary>
        /// Point is pinned to 0, so a default or zeroed value reads as Point.
        /// </summary>
        Point = 0,
        AlignmentPoint,
    }

    /// <summary>
    /// Struct for caching all items for validation (validation done after panel is closed)
    /// </summary>
    public struct ItemForAll
    {
        public listboxItem Item;
        public string CategoryName;
    }
    
    public delegate void PrepareToolTips();
}
