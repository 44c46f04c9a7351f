using System;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnPDataManager
{
    /// <summary>
    /// This class represents a grid view column in the data manager's data view object.
    /// </summary>
    public abstract class PnPDataGridViewColumn
    {
        /// <summary>
        /// Protected internal, so only derived types and this assembly can create columns.
        /// </summary>
        protected internal PnPDataGridViewColumn()
        {
        }

        #region Public data grid view column methods

        /// <summary>
        /// Set the user-defined column name to show on the data manager data view
        /// </summary>
        /// <returns>
        ///     The column name
        /// </returns>
        public abstract string Name
        {
            // A column can be renamed; DataPropertyName stays as the name of the bound data
            // column.
            set;
            // Reads the display name, not the bound data column name.
            get;
        }

        /// <summary>
        /// Set or get the visibility of the column
        /// </summary>
        /// <returns>
        ///     The visibility flag, set or get
        /// </returns>
        public abstract bool Visible
        {
            // Shows or hides the column in the grid.
            get;
            // Setting the value changes what is displayed, not the data.
            set;
        }

        /// <summary>
        ///     To test if a column is a PnPDMComboColumn
        /// </summary>
        /// <returns></returns>
        public abstract bool IsComboColumn();

        /// <summary>
        ///     Get a pnp column name that tied to this datagrideview column
        /// </summary>
        /// <returns></returns>
        public abstract string DataPropertyName
        {
            // Read-only; it names the data column this grid column is bound to.
            get;
        }

        #endregion Public data grid view column methods

    }

    /// <summary>
    /// This class represents a grid row in the data manager's data view object.
    /// </summary>
    public abstract class PnPDataGridViewRow
    {
        /// <summary>
        /// Protected internal, so rows are created only by derived types or this assembly.
        /// </summary>
        protected internal PnPDataGridViewRow()
        {
        }

        #region Public DataGridViewRow accessors

        /// <summary>
        ///     Set or get selection status of a row in the data grid view
        /// </summary>
        /// <returns>
        ///     The bool valule indicating whether the row is selected
        /// </returns>
        public abstract bool Selected
        {
            // Selection state of this row, which can be set from code.
            set;
            // Reads the current selection state.
            get;
        }

        /// <summary>
        ///     Set or get visibility status of a row in the data grid view
        /// </summary>
        /// <returns>
        ///     The bool valule indicating whether the row is visible
        /// </returns>
        public abstract bool Visible
        {
            // Shows or hides this row in the grid.
            set;
            // Reads the current visibility.
            get;
        }

        /// <summary>
        ///     Set or get value of a cell in a row in the data grid view by parsing its column index
        /// </summary>
        /// <returns>
        ///     The object value
        /// </returns>
        public abstract object this[int colIndex]
        {
            // Cell access by column position.
            get;
            // Writes the cell at that column position.
            set;
        }

        /// <summary>
        ///     Set or get value of a cell in a row in the data grid view by parsing its column name
        /// </summary>
        /// <returns>
        ///     The object value
        /// </returns>
        public abstract object this[string colName]
        {
            // Cell access by column name.
            get;
            // Writes the cell in the named column.
            set;
        }

        #endregion Public DataGridViewRow accessors

    }


    /// <summary>
    ///     This class describes a collection of PnPDMDataGridViewRow, representing grid view rows in the data manager's
    ///     data view object
    /// </summary>
    public abstract class PnPDataGridViewRowCollection
    {
        #region Class Author

        // the manager this collection belongs to
        private PnPDataManager m_dm;

        /// <summary>
        /// Internal, so only this assembly creates row collections.
        /// </summary>
        internal PnPDataGridViewRowCollection(PnPDataManager dm)
        {
            // Fixed owner of the collection.
            m_dm = dm;
        }

        /// <summary>
        ///     Get the DataManager object
        /// </summary>
        /// <returns> the DataManager object </returns>
        public PnPDataManager DataManager
        {
            // Returns the manager given to the constructor.
            get { return m_dm; }
        }

        #endregion Class Author

        #region Public Methods

        /// <summary>
        ///     Get current number of rows in the data view object
        /// </summary>
        /// <returns>
        ///     The number of rows
        /// </returns>
        public abstract int Count { get; }

        /// <summary>
        ///     Get the indexth row from the data view object
        /// </summary>
        /// <returns>
        ///     The grid row object
        /// </returns>
        public abstract PnPDataGridViewRow this[int index] { get; }

        #endregion Public Methods
    }


    /// <summary>
    ///     This class describes a collection of PnPDMDataGridViewColumn
    ///     representing the grid view columns in the data manager' data view
    /// </summary>
    public abstract class PnPDataGridViewColumnCollection
    {
        #region Class Members

        // the manager this grid column collection object belongs to
        private PnPDataManager m_dm;

        #endregion Class Members

        /// <summary>
        /// Internal, so only this assembly creates column collections.
        /// </summary>
        internal PnPDataGridViewColumnCollection(PnPDataManager dm)
        {
            // Fixed owner of the collection.
            m_dm = dm;
        }

        /// <summary>
        ///     Get the DataManager object
        /// </summary>
        /// <returns> the DataManager object </returns>
        public PnPDataManager DataManager
        {
            // Returns the manager given to the constructor.
            get { return m_dm; }
        }

        /// <summary>
        ///     Get number of columns in the grid view
        /// </summary>
        /// <returns>
        ///     The number of columns
        /// </returns>
        public abstract int Count { get; }

        /// <summary>
        ///     Test if a column exists in the grid view collection
        /// </summary>
        /// <param name="name">
        ///     Name of a data grid view column (based on PnPDataModelView and PnPDataModelViewColumn names)
        ///     with data type prefix (I, F, T, C, X) 
        /// </param>
        /// <returns>
        ///     a bool value indicating existence or non-existence of a datagrid view column
        /// </returns>
        public abstract bool Contains(String name);

        /// <summary>
        ///     Get the indexth column from the data view object
        /// </summary>
        /// <returns>
        ///     The grid column object
        /// </returns>
        public abstract PnPDataGridViewColumn this[int index]
        {
            // Column lookup by position.
            get;
        }

        /// <summary>
        ///     Get the grid view column by its column's name
        /// </summary>
        /// <returns>
        ///     The grid column object
        /// </returns>
        public abstract PnPDataGridViewColumn this[string columnName]
        {
            // Column lookup by name; Contains uses the same typed, prefixed names.
            get;
        }

    }
}
