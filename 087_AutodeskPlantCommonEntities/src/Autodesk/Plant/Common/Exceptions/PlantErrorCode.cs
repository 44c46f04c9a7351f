/*
 * Numeric error codes for plant operations. Zero means no error and one a third-party error.
 */
namespace Autodesk.Plant.Common.Exceptions
{
    public enum PlantErrorCode
    {
        NoError = 0,
        ThirdPartyError = 1,
        /// <summary>
        /// Members after InvalidInput take the next integer, so CheckedOutByOther is 101 and
        /// InternalServerError is 130. Inserting or reordering a member shifts every later value.
        /// </summary>
        InvalidInput = 100,
        CheckedOutByOther,
        CheckOutByCurrentUser,
        ProjectNotExists,
        ProjectAlreadyExists,
        ProjectDbCreationFailure,
        ItemRepositoryAlreadyExists,
        NotAuthorizedProject,
        DocumentNotExists,
        NotCheckoutByCurrentUser,
        ProjectItemNotExists,
        DataSetNotExists,
        TableNotExists,
        CommandFailed,
        ProjectBackupCreationFailure,
        BackupMismatch,
        FolderAlreadyExists,
        ColumnNotExists,
        RowNotExists,
        LineGroupNotExists,
        LineNotExists,
        AuthenticationFailed,
        JobNotExists,
        FolderNotExists,
        FileNotExists,
        EntitlementNotExists,
        EntitlementExpired,
        GatewaySecreteMissing,
        EmptyValue,
        ResourceNotFound,
        InternalServerError,
    }
}
