/*
 * Lists the completion codes PnPException carries. The fixed codes have explicit numbers, and the
 * rest start at 100 and count up by one in declaration order.
 */
namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// Completion codes carried by PnPException. The numbers callers rely on (2, 17, 20, 57, 75)
    /// are fixed; the rest follow in their own range.
    /// </summary>
    public enum PnPCompletionStatus
    {
        /// <summary>
        /// This is the enum's default value, so an unset status reads as OK.
        /// </summary>
        PnPES_OK = 0,
        PnPES_FAIL = 1,
        ERR_DUP_NAME = 2,
        PNPC_E_CANT_ACCEPT_CHANGED = 17,
        PNPC_E_CANT_OPEN_DB = 20,
        PNPC_E_DB_ALREADY_EXISTS = 57,
        PNPC_E_CANT_CONNECT_SERVER = 75,
        /// <summary>
        /// The members after this take 101, 102 and so on, so ColumnNotFound is 102 and
        /// E_TAG_ALREADY_EXISTS is 130. Inserting or reordering members here changes the numbers of
        /// every member after.
        /// </summary>
        TableNotFound = 100,
        TableExists,
        ColumnNotFound,
        ErrorNoTable,
        ErrorNoColumn,
        ErrorNoRowForRelationship,
        EntityNotFound,
        DataNotFound,
        FileNotFound,
        InvalidDatabase,
        INCORRECT_DATABASE_VERSION,
        DropFailed,
        ePnPDuplicateEntryKey,
        eCustomMessage,
        CancelForConstraint,
        ConnectionLost,
        DATABASE_CONNECTION_LOST,
        DATABASE_LOCKED,
        DatabaseIsOpenInExclusiveMode,
        PnPES_DATABASE_CONNECTION_OPEN_FAILED,
        PnPES_CONNECTION_FAKE_SUCCESSIVE_OPENS,
        REMOTE_PROJECT_IN_USE,
        REMOTE_PROJECT_CANT_BUILD,
        REMOTE_DATABASE_READONLY,
        REMOTE_DATABASE_AUTH_FAILED,
        USER_PERMISSION_DENIED,
        LOGIN_REQUEST_CANCELLED,
        LOAD_PROJECT_USER_CANCEL,
        AUTHORIZATION_SERVER_EXPIRED,
        AUTHORIZATION_INVALID_PARAMETERS,
        E_TAG_ALREADY_EXISTS
    }
}
