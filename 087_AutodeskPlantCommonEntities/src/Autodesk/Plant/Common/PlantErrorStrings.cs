/*
 * Turns a PlantErrorCode and a detail string into the final exception message, using per-code
 * format strings from the ExceptionMessage resources. PlantException.Create(code, message, inner)
 * calls it before choosing the HTTP status.
 */
using Autodesk.Plant.Common.Exceptions;
using Autodesk.Plant.Common.Resources;

namespace Autodesk.Plant.Common
{
    public static class PlantErrorStrings
    {
        /// <summary>
        /// Selects the format string for the code, then substitutes the message into it as argument
        /// {0}. For example, the detail "projectId:abc" built by the Check helpers as name:value
        /// fills the {0} of the chosen resource text.
        /// </summary>
        public static string CreatePlantErrorString(PlantErrorCode code, string message)
        {
            // Stays empty for codes with no resource mapping, which tells the end of the method to
            // return the message as given.
            string formatStr = string.Empty;
            switch (code)
            {
                case PlantErrorCode.InvalidInput:
                    formatStr = ExceptionMessage.InvalidInput;
                    break;
                case PlantErrorCode.CheckedOutByOther:
                    formatStr = ExceptionMessage.CheckedOutByOther;
                    break;
                case PlantErrorCode.CheckOutByCurrentUser:
                    formatStr = ExceptionMessage.CheckOutByCurrentUser;
                    break;
                case PlantErrorCode.ProjectNotExists:
                    formatStr = ExceptionMessage.ProjectNotExists;
                    break;
                case PlantErrorCode.ProjectAlreadyExists:
                    formatStr = ExceptionMessage.ProjectAlreadyExists;
                    break;
                case PlantErrorCode.ProjectDbCreationFailure:
                    formatStr = ExceptionMessage.ProjectDbCreationFailure;
                    break;
                case PlantErrorCode.ItemRepositoryAlreadyExists:
                    formatStr = ExceptionMessage.ItemRepositoryAlreadyExists;
                    break;
                case PlantErrorCode.NotAuthorizedProject:
                    formatStr = ExceptionMessage.NotAuthorizedProject;
                    break;
                case PlantErrorCode.DocumentNotExists:
                    formatStr = ExceptionMessage.DocumentNotExists;
                    break;
                case PlantErrorCode.NotCheckoutByCurrentUser:
                    formatStr = ExceptionMessage.NotCheckoutByCurrentUser;
                    break;
                case PlantErrorCode.ProjectItemNotExists:
                    formatStr = ExceptionMessage.ProjectItemNotExists;
                    break;
                case PlantErrorCode.DataSetNotExists:
                    formatStr = ExceptionMessage.DataSetNotExists;
                    break;
                case PlantErrorCode.TableNotExists:
                    formatStr = ExceptionMessage.TableNotExists;
                    break;
                case PlantErrorCode.ProjectBackupCreationFailure:
                    formatStr = ExceptionMessage.ProjectBackupCreationFailure;
                    break;
                case PlantErrorCode.BackupMismatch:
                    formatStr = ExceptionMessage.BackupMismatch;
                    break;
                case PlantErrorCode.FolderAlreadyExists:
                    formatStr = ExceptionMessage.FolderAlreadyExists;
                    break;
                case PlantErrorCode.ColumnNotExists:
                    formatStr = ExceptionMessage.ColumnNotExists;
                    break;
                case PlantErrorCode.RowNotExists:
                    formatStr = ExceptionMessage.RowNotExists;
                    break;
                case PlantErrorCode.LineGroupNotExists:
                    formatStr = ExceptionMessage.LineGroupNotExists;
                    break;
                case PlantErrorCode.LineNotExists:
                    formatStr = ExceptionMessage.LineNotExists;
                    break;
                case PlantErrorCode.JobNotExists:
                    formatStr = ExceptionMessage.JobNotExists;
                    break;
                case PlantErrorCode.FolderNotExists:
                    formatStr = ExceptionMessage.FolderNotExists;
                    break;
                case PlantErrorCode.FileNotExists:
                    formatStr = ExceptionMessage.FileNotExists;
                    break;
                case PlantErrorCode.EmptyValue:
                    formatStr = ExceptionMessage.EmptyValue; 
                    break;
                case PlantErrorCode.ResourceNotFound:
                    formatStr = ExceptionMessage.ResourceNotFound;
                    break;
                // These codes, and any enum value not listed, have no format string, so their
                // message passes through unchanged.
                case PlantErrorCode.NoError:
                    break;
                case PlantErrorCode.ThirdPartyError:
                    break;
                case PlantErrorCode.CommandFailed:
                    break;
                case PlantErrorCode.AuthenticationFailed:
                    break;
                case PlantErrorCode.EntitlementNotExists:
                    break;
                case PlantErrorCode.EntitlementExpired:
                    break;
                case PlantErrorCode.GatewaySecreteMissing:
                    break;
                case PlantErrorCode.InternalServerError:
                    break;
            }

            // An empty resource string is treated the same as no format. string.Format throws
            // FormatException if the resource text holds placeholders beyond {0} or unbalanced
            // braces.
            if (!string.IsNullOrEmpty(formatStr))
            {
                return string.Format(formatStr, message);
            }
            else
            {
                // A null message is returned as null here, whereas the format path substitutes an
                // empty string for it.
                return message;
            }
        }

        /// <summary>
        /// Returned as stored, with no formatting and no error code attached.
        /// </summary>
        public static string GetNoEntitlementMessage()
        {
            return ExceptionMessage.NoEntitlement;
        }
    }
}
