using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPDataManager
{
    #region DataManager Event Classes

    /// <summary>
    ///     This class defines the event arguments that are used for the data manager
    /// </summary>
    public class DataManagerEventArgs : System.EventArgs, IDataManagerEventArgs
    {
        /// <summary>
        /// The manager that raised the event; it has a public setter, so it can be replaced.
        /// </summary>
        private PnPDataManager m_dm;
        /// <summary>
        /// False by default; only this assembly can set it, through the internal setter.
        /// </summary>
        private bool m_bForce;

        /// <summary>
        /// Every derived args class goes through this constructor, so Force always starts out
        /// false.
        /// </summary>
        public DataManagerEventArgs(PnPDataManager dm)
        {
            m_dm = dm;
            // Starts false; only code inside this assembly can turn it on.
            m_bForce = false;
        }

        /// <summary>
        /// Public set: a handler can replace the manager that later handlers and the caller see.
        /// </summary>
        public PnPDataManager DataManager
        {
            get { return m_dm; }
            set { m_dm = value; }
        }

        /// <summary>
        /// The internal setter keeps outside handlers from changing it.
        /// </summary>
        public bool Force
        {
            get { return m_bForce; }
            internal set { m_bForce = value; }
        }
    }

    /// <summary>
    /// This class defines the event that fires when a grid column's should be shown or hidden, allowing manual user
    /// manipulation of the visible columns beyond simple hiding of empty columns.
    /// </summary>
    public class PnPDataGridColumnStatusValidationEventArgs : DataManagerEventArgs
    {
        /// <summary>
        /// Both names are fixed at construction and read-only to handlers.
        /// </summary>
        private string m_tableName, m_colName;
        /// <summary>
        /// Cancel and Visible are the only values a handler can change.
        /// </summary>
        private bool m_bCancel, m_bVisible;

        public PnPDataGridColumnStatusValidationEventArgs(PnPDataManager dm, string tableName, string colName)
            : base(dm)
        {
            m_tableName = tableName;
            m_colName = colName;
            m_bVisible = true;
            // Cancel starts out true, unlike PnPDataManagerCellBasedEventArgs where it starts
            // false; handlers that want Visible to count must probably set Cancel false.
            m_bCancel = true;
        }

        public string TableName
        {
            get { return m_tableName; }
        }

        public string ColumnName
        {
            get { return m_colName; }
        }

        /// <summary>
        /// Default is true, as set in the constructor.
        /// </summary>
        public bool Cancel
        {
            get { return m_bCancel; }
            set { m_bCancel = value; }
        }

        /// <summary>
        /// Default is true; it is only meaningful together with the value of Cancel.
        /// </summary>
        public bool Visible
        {
            get { return m_bVisible; }
            set { m_bVisible = value; }
        }
    }

    /// <summary>
    /// This class defines the arguments for the DataManager event that
    /// is provided before the project part has changed in the project manager
    /// </summary>
    public class PnPDataManagerProjectPartChangingEventArgs : DataManagerEventArgs
    {
        /// <summary>
        /// Before is read-only, but After can be reassigned by a handler.
        /// </summary>
        private Project m_before, m_after;

        public PnPDataManagerProjectPartChangingEventArgs(PnPDataManager dm, Project before, Project after)
            : base(dm)
        {
            m_before = before;
            m_after = after;
        }

        /// <summary>
        /// The project in place before the change; handlers cannot alter it.
        /// </summary>
        public Project Before
        {
            get { return m_before; }
        }

        /// <summary>
        /// Settable, so a handler can substitute the project the change goes to; the caller reads
        /// it back afterwards.
        /// </summary>
        public Project After
        {
            get { return m_after; }
            set { m_after = value; }
        }
    }

    /// <summary>
    /// This class defines the arguments for the DataManager event that
    /// is provided before the active AutoCAD document is changed.
    /// </summary>
    public class PnPDataManagerActiveDocumentChangingEventArgs : DataManagerEventArgs
    {
        private Document m_doc;
        /// <summary>
        /// Starts false; a handler sets it to ask for a refresh.
        /// </summary>
        private bool m_bRefresh;

        public PnPDataManagerActiveDocumentChangingEventArgs(PnPDataManager dm, Document doc)
            : base(dm)
        {
            m_doc = doc;
            // No refresh unless some handler asks for one.
            m_bRefresh = false;
        }

        public Document Document
        {
            get { return m_doc; }
        }

        /// <summary>The application id of the part the document belongs to; null when it belongs to none.</summary>
        public string ProjectApplicationID { get; set; }

        /// <summary>
        /// Any handler can set it true, and a later handler can set it back to false.
        /// </summary>
        public bool RefreshRequired
        {
            get { return m_bRefresh; }
            set { m_bRefresh = value; }
        }
    }

    /// <summary>
    /// This class defines the arguments for the DataManager event that
    /// is provided for formatting of values in the excel tree view import table.
    /// </summary>
    public class ExportValueFormattingEventArgs : DataManagerEventArgs
    {
        /// <summary>
        /// Context values are fixed; only Value and FormattingApplied are writable.
        /// </summary>
        private Project m_prj;
        private int m_rowid;
        private PnPColumn m_col;
        private object m_value;
        private bool m_formatted;

        public ExportValueFormattingEventArgs(PnPDataManager dm, Project prj, int rowid,
                                              PnPColumn col, object value)
            : base(dm)
        {
            m_prj = prj;
            m_rowid = rowid;
            m_col = col;
            m_value = value;
            // Starts false, so the caller knows whether any handler changed Value.
            m_formatted = false;
        }

        /// <summary>
        /// A handler replaces the value that is exported here.
        /// </summary>
        public object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// Set true along with Value to mark the value as formatted.
        /// </summary>
        public Boolean FormattingApplied
        {
            get { return m_formatted; }
            set { m_formatted = value; }
        }

        public Project Project
        {
            get { return m_prj; }
        }

        /// <summary>
        /// Row id of the value being exported, read-only.
        /// </summary>
        public int RowId
        {
            get { return m_rowid; }
        }

        public PnPColumn Column
        {
            get { return m_col; }
        }
    }

    /// <summary>
    /// This class defines the arguments for the DataManager event that
    /// is provided before the cell values in the import tree have changed as a result of an import or reject operation).
    /// </summary>
    public class PnPDataGridViewImportEventArgs : DataManagerEventArgs
    {
        /// <summary>
        /// Every field is readonly and copied from key and val at construction; changes to those
        /// objects afterwards are not reflected here.
        /// </summary>
        public readonly int PnPId;
        public readonly PpObjectId PpObjId;
        public readonly ObjectId ObjId;
        public readonly string ColumnName;
        public readonly string OldValue, NewValue;
        public readonly string ExcelFileName;
        public readonly int DwgId;
        public readonly PnPDataGridViewImportEventType EventType;

        /// <summary>
        /// The key supplies the column name and id, and val supplies the old and new values and the
        /// Excel file.
        /// </summary>
        public PnPDataGridViewImportEventArgs(PnPDataManager dm, PnPDataGridViewImportEventType type,
                                              MapCellKey key, MapCellValue val, PpObjectId ppObjId,
                                              ObjectId objId, int dwgId)
            : base(dm)
        {
            // The fields are copied in full here; after this point the args stay fixed.
            EventType = type;
            ColumnName = key.colName;
            OldValue = val.cellOldValue;
            NewValue = val.cellNewValue;
            ExcelFileName = val.excelFileName;
            // PnPId is the id taken from the key.
            PnPId = key.id;
            PpObjId = ppObjId;
            ObjId = objId;
            DwgId = dwgId;
        }
    }

    /// <summary>
    /// This class defines the event arguments for custom validation of the import tag values.
    /// </summary>
    public class PnPDMImportTagValueValidateEvetArgs : DataManagerEventArgs
    {
        /// <summary>
        /// Starts as Skipped, so a result of Skipped can also mean that no handler ran.
        /// </summary>
        private ImportTagValidationStatus m_ValidatStat;
        private MapCellKey m_key;
        private MapCellValue m_value;
        private string m_error;

        public PnPDMImportTagValueValidateEvetArgs(PnPDataManager dm, MapCellKey key, MapCellValue val) : base(dm)
        {
            // This default is what the caller gets when nothing is subscribed.
            m_ValidatStat = ImportTagValidationStatus.Skipped;
            m_key = key;
            m_value = val;
            // An empty string, not null, when no error has been reported.
            m_error = string.Empty;
        }

        /// <summary>
        /// Read-only view of the key that is being validated.
        /// </summary>
        public MapCellKey Key
        {
            get { return m_key; }
        }

        public MapCellValue Value
        {
            get { return m_value; }
        }

        /// <summary>
        /// Handlers report their result by setting this.
        /// </summary>
        public ImportTagValidationStatus Validated
        {
            get { return m_ValidatStat; }
            set { m_ValidatStat = value; }
        }

        /// <summary>
        /// Set together with a failing result to explain it.
        /// </summary>
        public string ErrorMessage
        {
            get { return m_error; }
            set { m_error = value; }
        }
    }

    /// <summary>
    /// This class defines the event arguements that are used for the custom dynamic geometric construction process
    /// </summary>
    public class DataManagerGeometricExtentsEventArgs : DataManagerEventArgs
    {
        /// <summary>
        /// Holds the default Extents3d until a handler assigns it; read Assigned before using it.
        /// </summary>
        private Extents3d m_extents;
        /// <summary>
        /// Becomes true on any assignment to Extents, even when the value assigned equals the
        /// default.
        /// </summary>
        private bool m_bAssigned;
        private int m_rowId;
        private int m_dwgId;

        public DataManagerGeometricExtentsEventArgs(PnPDataManager dm, int rowId, int dwgId)
            : base(dm)
        {
            // False until a handler sets Extents.
            m_bAssigned = false;
            m_rowId = rowId;
            m_dwgId = dwgId;
        }

        /// <summary>
        ///     Get or set the geometric extents that are computed in the event handler
        /// </summary>
        /// <returns>
        ///     The extents3d object
        /// </returns>
        public Extents3d Extents
        {
            // Reading the value does not change Assigned.
            get { return m_extents; }
            // Assigning sets the flag, so the caller can tell computed extents from the untouched
            // default.
            set { m_extents = value; m_bAssigned = true; }
        }

        /// <summary>
        /// Row id whose extents are asked for.
        /// </summary>
        public int RowId
        {
            get { return m_rowId; }
        }

        /// <summary>
        /// Drawing id that goes with RowId.
        /// </summary>
        public int DwgId
        {
            get { return m_dwgId; }
        }

        /// <summary>
        /// Test if the event handle has assigned a value to the Extents property
        /// </summary>
        public bool Assigned
        {
            // Read-only; it can only be set through the Extents setter.
            get { return m_bAssigned; }
        }

    }

    /// <summary>
    /// This class describes an event object describing a data manager action relative to cell content in
    /// the view tree  
    /// </summary>
    public class PnPDataManagerCellBasedEventArgs : DataManagerEventArgs
    {
        #region Class Author

        /// <summary>
        /// Row and column are grid indices fixed at construction.
        /// </summary>
        private int m_rowIdx;
        private int m_colIdx;
        /// <summary>
        /// False by default; a handler sets it to stop the action.
        /// </summary>
        private bool m_bCancel;
        /// <summary>
        /// Null when a derived constructor passes no document, as happens for Excel views.
        /// </summary>
        private Document m_doc;

        /// <summary>
        /// The shared base for the cell events; oDocument may be null.
        /// </summary>
        public PnPDataManagerCellBasedEventArgs(PnPDataManager dm, int rowIdx, int colIdx, Document oDocument) : base(dm)
        {
            m_rowIdx = rowIdx;
            m_colIdx = colIdx;
            // Cancel starts false here, unlike PnPDataGridColumnStatusValidationEventArgs.
            m_bCancel = false;
            // Stored as given, so null stays null.
            m_doc = oDocument;
        }

        #endregion Class Author

        /// <summary>
        ///     Get the row index
        /// </summary>
        /// <returns>
        ///     The row index
        /// </returns>
        public int RowIndex
        {
            get { return m_rowIdx; }
        }

        /// <summary>
        ///     Get the column index
        /// </summary>
        /// <returns>
        ///     The column index
        /// </returns>
        public int ColumnIndex
        {
            get { return m_colIdx; }
        }

        /// <summary>
        /// Set or get the cancel flag for the edit operation
        /// </summary>
        public bool Cancel
        {
            // Handlers share this one flag, so any of them can set it or clear it again.
            get { return m_bCancel; }
            set { m_bCancel = value; }
        }

        /// <summary>
        /// Get the corresponding AutoCAD document that the attributes are linked with
        /// or null if the DataView is an Excel file
        /// </summary>
        public Document Document
        {
            // Null when no document was given; check before use.
            get { return m_doc; }
        }

    }

    /// <summary>
    /// This class describes an event object describing a user-initiated drag and drop operation
    /// for a table cell with contents in the data manager view.
    /// </summary>
    public class PnPDataManagerCellValueDragEventArgs : PnPDataManagerCellBasedEventArgs
    {
        #region Class Author

        /// <summary>
        /// Both stay null unless a handler fills them in.
        /// </summary>
        private Object m_data;
        private DropTarget m_target;

        public PnPDataManagerCellValueDragEventArgs(PnPDataManager dm, int rowIdx, int colIdx, Document doc)
            : base(dm, rowIdx, colIdx, doc)
        {
            m_data = null;
            // With no target set, the caller sees null.
            m_target = null;
        }

        #endregion Class Author

        /// <summary>
        /// Get or set the custom drag data object
        /// </summary>
        public Object Data
        {
            // The data to drag, supplied by a handler.
            get { return m_data; }
            set { m_data = value; }
        }

        /// <summary>
        /// Get of set the drop target passed to the drag operation
        /// </summary>
        public DropTarget Target
        {
            // The drop target for the drag, supplied by a handler.
            get { return m_target; }
            set { m_target = value; }
        }
    }

    /// <summary>
    /// This class describes an event object describing a user-initiated mouse button down and up operation
    /// for a table cell with contents in the data manager view.
    /// </summary>
    public class PnPDMCellMouseEventArgs : PnPDataManagerCellBasedEventArgs
    {
        #region Class Author

        /// <summary>
        /// The mouse button is fixed at construction.
        /// </summary>
        private MouseButton m_btn;

        public PnPDMCellMouseEventArgs(PnPDataManager dm, int rowIdx, int colIdx, Document doc, MouseButton btn)
            : base(dm, rowIdx, colIdx, doc)
        {
            m_btn = btn;
        }

        #endregion Class Author

        /// <summary>
        /// Get the mouse button that was pressed
        /// </summary>
        public MouseButton Button
        {
            // Read-only; it tells down from up only through the event that carries it.
            get { return m_btn; }
        }
    }

    /// <summary>
    /// This class describes an event object describing a user-initiated editing operation
    /// for a table cell in the data manager view
    /// </summary>
    public class PnPDataManagerBeginCellEditEventArgs : PnPDataManagerCellBasedEventArgs
    {
        #region Class Author

        /// <summary>
        /// Set only by the choice of constructor, never by a setter.
        /// </summary>
        private bool m_beforeDocOpen;

        public PnPDataManagerBeginCellEditEventArgs(PnPDataManager dm, int rowIdx, int colIdx, Document doc)
            : base(dm, rowIdx, colIdx, doc)
        {
            // A document is given, so the edit is not before a document is open.
            m_beforeDocOpen = false;
        }

        /// <summary>
        /// With no document, Document is null and BeforeDocumentOpen is true.
        /// </summary>
        public PnPDataManagerBeginCellEditEventArgs(PnPDataManager dm, int rowIdx, int colIdx)
            : base(dm, rowIdx, colIdx, null)
        {
            // This overload is the only way to get true here.
            m_beforeDocOpen = true;
        }

        #endregion Class Author

        /// <summary>
        /// Is the edit operation done before the document is even opened
        /// </summary>
        public bool BeforeDocumentOpen
        {
            // Read-only; it is set by which constructor was used.
            get { return m_beforeDocOpen; }
        }
    }

    /// <summary>
    /// This class describes an event object describing a result of a user-initiated editing operation
    /// for a table cell in the data manager view
    /// </summary>
    public class PnPDataManagerEndCellEditEventArgs : PnPDataManagerCellBasedEventArgs
    {
        #region Class Author

        /// <summary>
        /// Document version; the other overload leaves Document null.
        /// </summary>
        public PnPDataManagerEndCellEditEventArgs(PnPDataManager dm, int rowIdx, int colIdx, Document doc)
            : base(dm, rowIdx, colIdx, doc)
        {
        }

        /// <summary>
        /// No document, so Document will be null.
        /// </summary>
        public PnPDataManagerEndCellEditEventArgs(PnPDataManager dm, int rowIdx, int colIdx)
            : base(dm, rowIdx, colIdx, null)
        {
        }
        #endregion Class Author
    }

    /// <summary>
    /// This event describes an event object describing a user-initiated editing operation validation
    /// for a table cell in the data manager view
    /// </summary>
    public class PnPDMCellValidatingEventArgs : PnPDataManagerCellBasedEventArgs
    {
        #region Class Author

        /// <summary>
        /// The proposed value, which handlers cannot change.
        /// </summary>
        private object m_value;

        /// <summary>
        /// Document version of the constructor.
        /// </summary>
        public PnPDMCellValidatingEventArgs(PnPDataManager dm, int rowIdx, int colIdx, object value, Document doc)
            : base(dm, rowIdx, colIdx, doc)
        {
            m_value = value;
        }

        /// <summary>
        /// With no document, Document is null.
        /// </summary>
        public PnPDMCellValidatingEventArgs(PnPDataManager dm, int rowIdx, int colIdx, object value)
            : base(dm, rowIdx, colIdx, null)
        {
            m_value = value;
        }

        #endregion Class Author

        /// <summary>
        /// Get the new value
        /// </summary>
        public object Value
        {
            // Read-only: to reject the value, set Cancel.
            get { return m_value; }
        }
    }

    /// <summary>
    /// This event describes an event object describing a user-initiated editing operation validation done
    /// for a table cell in the data manager view
    /// </summary>
    public class PnPDMCellValidatedEventArgs : PnPDataManagerCellBasedEventArgs
    {
        #region Class Author

        /// <summary>
        /// Document version; the other overload leaves Document null.
        /// </summary>
        public PnPDMCellValidatedEventArgs(PnPDataManager dm, int rowIdx, int colIdx, Document doc)
            : base(dm, rowIdx, colIdx, doc)
        {
        }

        /// <summary>
        /// No document, so Document will be null.
        /// </summary>
        public PnPDMCellValidatedEventArgs(PnPDataManager dm, int rowIdx, int colIdx)
            : base(dm, rowIdx, colIdx, null)
        {
        }

        #endregion Class Author
    }

    /// <summary>
    /// This class describes an event object describing a user-initiated editing operation
    /// for a table cell in the data manager view
    /// </summary>
    public class PnPDataManagerCellFormattingEventArgs : PnPDataManagerCellBasedEventArgs
    {
        #region Class Author

        /// <summary>
        /// Starts as an empty string, not null.
        /// </summary>
        private object m_value;
        /// <summary>
        /// Starts false, so default formatting applies unless a handler sets it.
        /// </summary>
        private bool m_formatted;

        public PnPDataManagerCellFormattingEventArgs(PnPDataManager dm, int rowIdx, int colIdx, Document doc)
            : base(dm, rowIdx, colIdx, doc)
        {
            // Empty string, not null; a handler that never sets Value leaves it that way.
            m_value = string.Empty;
            // Without this flag set, the grid keeps its default formatting.
            m_formatted = false;
        }

        #endregion Class Author

        /// <summary>
        /// Get or set a value for the cell.  This value will replace
        /// any other value set associated with the cell.
        /// </summary>
        public object Value
        {
            // The replacement shown in the cell when FormattingApplied is true.
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// Initial value false.  Set to true to accept the value and
        /// indicate that default formatting should not apply.
        /// </summary>
        public bool FormattingApplied
        {
            // Set true together with Value.
            get { return m_formatted; }
            set { m_formatted = value; }
        }
    }

    /// <summary>
    /// This class describes an event object describing a data manager action relative to cell content in the view tree
    /// </summary>
    public class PnPDataManagerCollectRowIdsEventArgs : DataManagerEventArgs
    {
        #region Class Author

        /// <summary>
        /// Both arrays are copied from the input, so handlers never change the caller's array.
        /// </summary>
        private PnPRowIdArray m_selectedRows;
        private PnPRowIdArray m_resultToRows;

        public PnPDataManagerCollectRowIdsEventArgs(PnPDataManager dm, PnPRowIdArray selectedRows)
            : base(dm)
        {
            // Separate copies: edits to ResultRowIds leave SelectedRowIds untouched.
            m_selectedRows = new PnPRowIdArray();
            // A null selectedRows throws here; an empty one gives two empty arrays.
            foreach (int rowid in selectedRows)
                m_selectedRows.AddLast(rowid);

            // The result starts equal to the selection, so with no handlers the result is the same
            // rows, in the same order.
            m_resultToRows = new PnPRowIdArray();
            foreach (int rowid in selectedRows)
                m_resultToRows.AddLast(rowid);
        }

        #endregion Class Author

        /// <summary>
        /// Get the selected row ids in the data manager
        /// </summary>
        public PnPRowIdArray SelectedRowIds
        {
            // The input snapshot, copied at construction.
            get { return m_selectedRows; }
        }

        /// <summary>
        /// Get the row ids as a result of the operation
        /// </summary>
        public PnPRowIdArray ResultRowIds
        {
            // Handlers add or remove ids in this array; the caller reads it after the event.
            get { return m_resultToRows; }
        }
    }
    #endregion DataManager Event Classes
}
