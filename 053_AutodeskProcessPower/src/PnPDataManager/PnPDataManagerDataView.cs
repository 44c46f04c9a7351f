using System.Data;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnPDataManager
{
    /// <summary>
    ///     Abstract class for DataView object that is tied to a data model of a specified type (Excel, Database, XML)
    /// </summary>
    public abstract class PnPDataManagerDataView
    {
        #region Class Members

        // the manager this data view object belongs to
        private PnPDataManager m_dm;

        #endregion Class Members

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="dm">
        ///     the manager that this DataView object is associated
        /// </param>
        internal PnPDataManagerDataView(PnPDataManager dm)
        {
            // The owner is fixed at construction and passed on as context by the events of this
            // view.
            m_dm = dm;
        }

        /// <summary>
        ///     Get the DataManager that owns this object
        /// </summary>
        /// <returns>
        ///     The owner DataManager
        /// </returns>
        public PnPDataManager DataManager
        {
            // Returns the manager given to the constructor; it never changes afterwards.
            get { return m_dm; }
        }

        #region Events

        /// <summary>
        /// Each grid event keeps its own private delegate field, so only this class can raise it.
        /// </summary>
        private CellValueDragEventHandler m_cellValueDragEventHandler;
        /// <summary>
        /// Raised through FireBeginCellValueDragging with whatever sender the caller passes, not
        /// necessarily the manager.
        /// </summary>
        public event CellValueDragEventHandler BeginCellValueDragging
        {
            // Delegate combine keeps handlers in order of subscription; adding the same handler
            // twice makes it run twice.
            add { m_cellValueDragEventHandler += value; }
            remove { m_cellValueDragEventHandler -= value; }
        }

        private CellMouseDownEventHandler m_cellMouseDownEventHandler;
        /// <summary>
        /// Shares one handler type with CellMouseUp, since both receive PnPDMCellMouseEventArgs.
        /// </summary>
        public event CellMouseDownEventHandler CellMouseDown
        {
            add { m_cellMouseDownEventHandler += value; }
            remove { m_cellMouseDownEventHandler -= value; }
        }

        private CellMouseUpEventHandler m_cellMouseUpEventHandler;
        public event CellMouseUpEventHandler CellMouseUp
        {
            add { m_cellMouseUpEventHandler += value; }
            remove { m_cellMouseUpEventHandler -= value; }
        }

        private BeginCellEditEventHandler m_cellEditEventHandler;
        /// <summary>
        /// Handlers can set Cancel on the args to stop the edit; the caller reads the flag after
        /// the call.
        /// </summary>
        public event BeginCellEditEventHandler BeginCellEdit
        {
            add { m_cellEditEventHandler += value; }
            remove { m_cellEditEventHandler -= value; }
        }

        private EndCellEditEventHandler m_cellEndEditEventHandler;
        /// <summary>
        /// Handlers receive the row and column index along with the Document, which is null for an
        /// Excel view.
        /// </summary>
        public event EndCellEditEventHandler EndCellEdit
        {
            add { m_cellEndEditEventHandler += value; }
            remove { m_cellEndEditEventHandler -= value; }
        }

        /// <summary>
        /// Declared as an event and not a plain delegate field, but it works the same way inside
        /// this class.
        /// </summary>
        private event CellValidatingEventHandler m_cellValidatingEventHandler;
        public event CellValidatingEventHandler CellValidating
        {
            add { m_cellValidatingEventHandler += value; }
            remove { m_cellValidatingEventHandler -= value; }
        }

        private event CellValidatedEventHandler m_cellValidatedEventHandler;
        public event CellValidatedEventHandler CellValidated
        {
            add { m_cellValidatedEventHandler += value; }
            remove { m_cellValidatedEventHandler -= value; }
        }

        private CellFormattingEventHandler m_cellFormattingEventHandler;
        /// <summary>
        /// Handlers set Value and FormattingApplied on the args; the caller reads them after this
        /// fires.
        /// </summary>
        public event CellFormattingEventHandler CellFormatting
        {
            add { m_cellFormattingEventHandler += value; }
            remove { m_cellFormattingEventHandler -= value; }
        }

        /// <summary>
        /// Unlike the tree view, these Fire methods take the sender from their caller.
        /// </summary>
        internal void FireBeginCellValueDragging(object sender, PnPDataManagerCellValueDragEventArgs args)
        {
            // Handlers may set Data and Target on the args to take control of the drag.
            m_cellValueDragEventHandler?.Invoke(sender, args);
        }

        internal void FireBeginCellEdit(object sender, PnPDataManagerBeginCellEditEventArgs args)
        {
            m_cellEditEventHandler?.Invoke(sender, args);
        }

        internal void FireEndCellEdit(object sender, PnPDataManagerEndCellEditEventArgs args)
        {
            m_cellEndEditEventHandler?.Invoke(sender, args);
        }

        /// <summary>
        /// Handlers see the proposed value and can set Cancel to reject it.
        /// </summary>
        internal void FireCellValidating(object sender, PnPDMCellValidatingEventArgs args)
        {
            if (m_cellValidatingEventHandler != null)
                m_cellValidatingEventHandler(sender, args);
        }

        internal void FireCellValidated(object sender, PnPDMCellValidatedEventArgs args)
        {
            if (m_cellValidatedEventHandler != null)
                m_cellValidatedEventHandler(sender, args);
        }

        /// <summary>
        /// Raised for a mouse press inside a cell; the button involved is carried in args.
        /// </summary>
        internal void FireCellMouseDown(object sender, PnPDMCellMouseEventArgs args)
        {
            if (m_cellMouseDownEventHandler != null)
                m_cellMouseDownEventHandler(sender, args);
        }

        internal void FireCellMouseUp(object sender, PnPDMCellMouseEventArgs args)
        {
            if (m_cellMouseUpEventHandler != null)
                m_cellMouseUpEventHandler(sender, args);
        }

        /// <summary>
        /// Every handler gets the same args object, so a later handler can overwrite an earlier
        /// handler's Value.
        /// </summary>
        internal void FireCellFormatting(object sender, PnPDataManagerCellFormattingEventArgs args)
        {
            if (m_cellFormattingEventHandler != null)
                m_cellFormattingEventHandler(sender, args);
        }

        #endregion Events

        #region Data View Accessors

        /// <summary>
        ///     Get the data grid view rows for the data maanger
        /// </summary>
        public abstract PnPDataGridViewRowCollection Rows { get; }

        /// <summary>
        ///     Get the data grid view columns for the data manager
        /// </summary>
        public abstract PnPDataGridViewColumnCollection Columns { get; }

        /// <summary>
        /// True when the grid currently shows a filtered subset of the rows.
        /// </summary>
        public abstract bool Filtered { get; }

        /// <summary>
        /// True when the columns are still in their default order.
        /// </summary>
        public abstract bool IsDefaultColumnOrder { get; }

        /// <summary>
        ///     Get the view name
        /// </summary>
        /// <returns>
        ///      The view name as a string
        /// </returns>
        public abstract string ViewName { get; }

        #endregion Data View Accessors

        #region Data View Operations

        /// <summary>
        ///     This sets the current PnP data table or Excel file as the data source for the DataView 
        /// </summary>
        /// <param name="table"> The PnP data table object containing the data </param>
        /// <param name="view"> The PnP data view defining the filtering and sorting to use </param>
        /// <returns> none </returns>
        public abstract void SetDataGridViewDataSource(string viewName, PnPTable table, PnPDataView view);

        /// <summary>
        ///     Set the query for the data manager
        /// </summary>
        /// <param name="qry">
        ///     The query a user wants to load onto the grid view
        /// </param>
        public abstract void SetDataGridViewDataSource(string viewName, PnPQuery qry, PnPRowIdArray rowids);

        /// <summary>
        ///     Obtaining the data source that is set in the DataView object
        /// </summary>
        /// <returns> Data source of object that implements IList </returns>
        public abstract object GetDataGridDataSource();

        /// <summary>
        ///     Start a modeless operation in the data view.
        /// </summary>
        public abstract void StartModelessOperation();

        /// <summary>
        ///     End a modeless operation in the data view
        /// </summary>
        public abstract void EndModelessOperation();

        /// <summary>
        ///     Clear the datasource from the dataview.
        ///     Any selections will be lost.
        /// </summary>
        public abstract void Clear();

        /// <summary>
        /// Resets the data source; compare Clear, which drops it together with any selections.
        /// </summary>
        public abstract void ResetDataSource();

        /// <summary>
        /// Select the rows given by their row ids.  Setting null or an empty set
        /// will clear the tree view selection.
        /// </summary>
        /// <param name="rowids"></param>
        public abstract void SelectRows(PnPRowIdArray rowids);

        /// <summary>
        /// Set it to true if an edit operation is already about to be in process
        /// </summary>
        /// <param name="bEditInProgress"></param>
        public abstract void SetIsEditInProgress(bool bEditInProgress);

        #endregion Data View Operations

    }
}
