namespace Autodesk.ProcessPower.ProjectManagerUI {
    
    
    public partial class LocalResources {
        
        public static string IDS_ERR_INVALID_FOLDER_LIB_RELATION {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_FOLDER_LIB_RELATION", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_FOLDER_NAME {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_FOLDER_NAME", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_HISTORY_STATUS {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_HISTORY_STATUS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_ORTHODWG_DIR {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_ORTHODWG_DIR", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_PISO_DIR {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_PISO_DIR", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_PROJNAME {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_PROJNAME", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_QISO_DIR {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_QISO_DIR", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_SPECSHEETS_DIR {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_SPECSHEETS_DIR", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_TITLENAME {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_TITLENAME", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_VAULT_FOLDER {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_VAULT_FOLDER", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_VAULT_TEMPLATE_PROJECT {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_VAULT_TEMPLATE_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_VIEW_NAME {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_VIEW_NAME", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_XREFS {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_XREFS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_XREFS_NESTED_OPEN {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_XREFS_NESTED_OPEN", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_XREFS_OPEN {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_XREFS_OPEN", resourceCulture);
            }
        }
        
        public static string IDS_ERR_ISOCONFIG_VER {
            get {
                return ResourceManager.GetString("IDS_ERR_ISOCONFIG_VER", resourceCulture);
            }
        }
        
        public static string IDS_ERR_LOAD_PROJECT {
            get {
                return ResourceManager.GetString("IDS_ERR_LOAD_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_METADATA_NOT_ON_SITE {
            get {
                return ResourceManager.GetString("IDS_ERR_METADATA_NOT_ON_SITE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_METADATA_NOT_ON_SITE_CONTENT {
            get {
                return ResourceManager.GetString("IDS_ERR_METADATA_NOT_ON_SITE_CONTENT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_MIGRATE_ACCESS_FILE {
            get {
                return ResourceManager.GetString("IDS_ERR_MIGRATE_ACCESS_FILE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_MIGRATE_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_MIGRATE_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_MIGRATE_PROJECT {
            get {
                return ResourceManager.GetString("IDS_ERR_MIGRATE_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_MIGRATE_READONLY_PROJECT {
            get {
                return ResourceManager.GetString("IDS_ERR_MIGRATE_READONLY_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_MOVE_FOLDER_ALREDY_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_MOVE_FOLDER_ALREDY_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_MUST_BE_NUMBER {
            get {
                return ResourceManager.GetString("IDS_ERR_MUST_BE_NUMBER", resourceCulture);
            }
        }
        
        public static string IDS_ERR_NEWPROJ_CREATION {
            get {
                return ResourceManager.GetString("IDS_ERR_NEWPROJ_CREATION", resourceCulture);
            }
        }
        
        public static string IDS_ERR_NO_A360PROJECT {
            get {
                return ResourceManager.GetString("IDS_ERR_NO_A360PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_NO_ACCESS_TO_PROJECT_SETUP {
            get {
                return ResourceManager.GetString("IDS_ERR_NO_ACCESS_TO_PROJECT_SETUP", resourceCulture);
            }
        }
        
        public static string IDS_ERR_NO_ACCESS_TO_SYMBOLSTYLE_FILE {
            get {
                return ResourceManager.GetString("IDS_ERR_NO_ACCESS_TO_SYMBOLSTYLE_FILE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_NO_NODES_SELECTED {
            get {
                return ResourceManager.GetString("IDS_ERR_NO_NODES_SELECTED", resourceCulture);
            }
        }
        
        public static string IDS_ERR_NO_PERMISSION {
            get {
                return ResourceManager.GetString("IDS_ERR_NO_PERMISSION", resourceCulture);
            }
        }
        
        public static string IDS_ERR_NO_PROJECT {
            get {
                return ResourceManager.GetString("IDS_ERR_NO_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_NO_PROJECT_CACHE {
            get {
                return ResourceManager.GetString("IDS_ERR_NO_PROJECT_CACHE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_NO_PROJECT_FOR_AUDIT {
            get {
                return ResourceManager.GetString("IDS_ERR_NO_PROJECT_FOR_AUDIT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_NO_PROJECT_FOR_COMPRESS {
            get {
                return ResourceManager.GetString("IDS_ERR_NO_PROJECT_FOR_COMPRESS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_NOT_PROJECT_DRAWING {
            get {
                return ResourceManager.GetString("IDS_ERR_NOT_PROJECT_DRAWING", resourceCulture);
            }
        }
        
        public static string IDS_ERR_OPEN_TEMPLATE {
            get {
                return ResourceManager.GetString("IDS_ERR_OPEN_TEMPLATE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_OVERWRITE_DWG {
            get {
                return ResourceManager.GetString("IDS_ERR_OVERWRITE_DWG", resourceCulture);
            }
        }
        
        public static string IDS_ERR_P360_NOT_LOGGED_IN_OR_NO_ENTITLEMENT {
            get {
                return ResourceManager.GetString("IDS_ERR_P360_NOT_LOGGED_IN_OR_NO_ENTITLEMENT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_PATH_DOESNOT_EXIST {
            get {
                return ResourceManager.GetString("IDS_ERR_PATH_DOESNOT_EXIST", resourceCulture);
            }
        }
        
        public static string IDS_ERR_PRJ_EVENT_DEFAULT_CONTENT_FORMAT {
            get {
                return ResourceManager.GetString("IDS_ERR_PRJ_EVENT_DEFAULT_CONTENT_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_PRJ_EVENT_DEFAULT_MAIN {
            get {
                return ResourceManager.GetString("IDS_ERR_PRJ_EVENT_DEFAULT_MAIN", resourceCulture);
            }
        }
        
        public static string IDS_ERR_PRJ_EVENT_DEFAULT_TITLE_FORMAT {
            get {
                return ResourceManager.GetString("IDS_ERR_PRJ_EVENT_DEFAULT_TITLE_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_PRJUNITYPE_MISMATCH {
            get {
                return ResourceManager.GetString("IDS_ERR_PRJUNITYPE_MISMATCH", resourceCulture);
            }
        }
        
        public static string IDS_ERR_PROJCRETION_DATABASE {
            get {
                return ResourceManager.GetString("IDS_ERR_PROJCRETION_DATABASE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_PROJDIR {
            get {
                return ResourceManager.GetString("IDS_ERR_PROJDIR", resourceCulture);
            }
        }
        
        public static string IDS_ERR_PROJECT_ALREADY_EXIST_ON_VAULT {
            get {
                return ResourceManager.GetString("IDS_ERR_PROJECT_ALREADY_EXIST_ON_VAULT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_PROJECT_LOCKED {
            get {
                return ResourceManager.GetString("IDS_ERR_PROJECT_LOCKED", resourceCulture);
            }
        }
        
        public static string IDS_ERR_PROJECT_PATH_INVALID {
            get {
                return ResourceManager.GetString("IDS_ERR_PROJECT_PATH_INVALID", resourceCulture);
            }
        }
        
        public static string IDS_ERR_PROJECT_READ_ONLY {
            get {
                return ResourceManager.GetString("IDS_ERR_PROJECT_READ_ONLY", resourceCulture);
            }
        }
        
        public static string IDS_ERR_READONLY_SOURCE_PROJECT {
            get {
                return ResourceManager.GetString("IDS_ERR_READONLY_SOURCE_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_REMOVE_DWG {
            get {
                return ResourceManager.GetString("IDS_ERR_REMOVE_DWG", resourceCulture);
            }
        }
        
        public static string IDS_ERR_REMOVE_DWG_FROM_PROJECT {
            get {
                return ResourceManager.GetString("IDS_ERR_REMOVE_DWG_FROM_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_REMOVE_READONLY_DWG {
            get {
                return ResourceManager.GetString("IDS_ERR_REMOVE_READONLY_DWG", resourceCulture);
            }
        }
        
        public static string IDS_ERR_REMOVE_STATUS {
            get {
                return ResourceManager.GetString("IDS_ERR_REMOVE_STATUS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_REMOVE_STATUS_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_REMOVE_STATUS_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_RENAME_EMPTY_FOLDER {
            get {
                return ResourceManager.GetString("IDS_ERR_RENAME_EMPTY_FOLDER", resourceCulture);
            }
        }
        
        public static string IDS_ERR_RENAME_FILENAME_ALREADY_EXIST {
            get {
                return ResourceManager.GetString("IDS_ERR_RENAME_FILENAME_ALREADY_EXIST", resourceCulture);
            }
        }
        
        public static string IDS_ERR_RENAME_FOLDER_ALREDY_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_RENAME_FOLDER_ALREDY_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_RENAME_FOLDER_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_RENAME_FOLDER_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_RENAME_FOLDER_DRAWING_OPEN {
            get {
                return ResourceManager.GetString("IDS_ERR_RENAME_FOLDER_DRAWING_OPEN", resourceCulture);
            }
        }
        
        public static string IDS_ERR_RENAME_STATUS {
            get {
                return ResourceManager.GetString("IDS_ERR_RENAME_STATUS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_RENAME_STATUS_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_RENAME_STATUS_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_RENAME_STATUS_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_RENAME_STATUS_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_REQUIRED_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_REQUIRED_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_SAVE_DWG_EXCEPTION {
            get {
                return ResourceManager.GetString("IDS_ERR_SAVE_DWG_EXCEPTION", resourceCulture);
            }
        }
        
        public static string IDS_ERR_SAVE_DWG_WRITE_PROTECTED {
            get {
                return ResourceManager.GetString("IDS_ERR_SAVE_DWG_WRITE_PROTECTED", resourceCulture);
            }
        }
        
        public static string IDS_ERR_TEMPLATE_DOESNOT_EXIST {
            get {
                return ResourceManager.GetString("IDS_ERR_TEMPLATE_DOESNOT_EXIST", resourceCulture);
            }
        }
        
        public static string IDS_ERR_TEMPLATE_NAME {
            get {
                return ResourceManager.GetString("IDS_ERR_TEMPLATE_NAME", resourceCulture);
            }
        }
        
        public static string IDS_ERR_TEMPLATE_STANDARD_MISSING {
            get {
                return ResourceManager.GetString("IDS_ERR_TEMPLATE_STANDARD_MISSING", resourceCulture);
            }
        }
        
        public static string IDS_ERR_TITLE_UNABLE_TO_ESTABLISH_CONNECTION {
            get {
                return ResourceManager.GetString("IDS_ERR_TITLE_UNABLE_TO_ESTABLISH_CONNECTION", resourceCulture);
            }
        }
        
        public static string IDS_ERR_TP_GROUP_NOT_AVAILABLE {
            get {
                return ResourceManager.GetString("IDS_ERR_TP_GROUP_NOT_AVAILABLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_UPDATE_DWG1 {
            get {
                return ResourceManager.GetString("IDS_ERR_UPDATE_DWG1", resourceCulture);
            }
        }
        
        public static string IDS_ERR_UPDATE_DWG2 {
            get {
                return ResourceManager.GetString("IDS_ERR_UPDATE_DWG2", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_CANCELED {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_CANCELED", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_CHECKED_OUT {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_CHECKED_OUT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_CONNECTION_LOST {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_CONNECTION_LOST", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_DWG_EXTERNALY_MODIFIED {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_DWG_EXTERNALY_MODIFIED", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_ERROR {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_FAIL_TO_GET_FILE {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_FAIL_TO_GET_FILE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_FAIL_TO_GET_FILE_HELP {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_FAIL_TO_GET_FILE_HELP", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_FAIL_TO_MOVE_FILE {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_FAIL_TO_MOVE_FILE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_FAILED_CREATE_MASTERDB {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_FAILED_CREATE_MASTERDB", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_FAILED_CREATE_REVISION {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_FAILED_CREATE_REVISION", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_FILE_CHECKEDOUT {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_FILE_CHECKEDOUT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_FILE_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_FILE_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_FOLDER_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_FOLDER_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_FOLDER_NOT_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_FOLDER_NOT_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_LICENSING {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_LICENSING", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_LOCAL_FILE_NOT_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_LOCAL_FILE_NOT_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_LOGI_MISMATCH {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_LOGI_MISMATCH", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_MASTERDB {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_MASTERDB", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_OPEN_FROM_SERVER {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_OPEN_FROM_SERVER", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_PERMISSIONS {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_PERMISSIONS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_PERMISSIONS_ADMIN {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_PERMISSIONS_ADMIN", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_PRJ_LOCKED {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_PRJ_LOCKED", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_PRJ_LOCKED_CONTENT {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_PRJ_LOCKED_CONTENT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_PROJECT_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_PROJECT_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_REMOVE_FILE_CHECKED_OUT_BY_OTHER_CAPTION {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_REMOVE_FILE_CHECKED_OUT_BY_OTHER_CAPTION", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_REMOVE_FILE_CHECKED_OUT_BY_OTHER_MSG {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_REMOVE_FILE_CHECKED_OUT_BY_OTHER_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_REMOVE_FILE_IN_VAULT_CAPTION {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_REMOVE_FILE_IN_VAULT_CAPTION", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_SIGNIN {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_SIGNIN", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_TIMEOUT_EXPIRED {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_TIMEOUT_EXPIRED", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_USER_CANNOTEDIT_SPECCHECKEDOUTBYSOMEONEELSE {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_USER_CANNOTEDIT_SPECCHECKEDOUTBYSOMEONEELSE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULT_USER_CANNOTREMOVE_SPECCHECKEDOUTBYSOMEONEELSE {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULT_USER_CANNOTREMOVE_SPECCHECKEDOUTBYSOMEONEELSE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_VAULTDIR {
            get {
                return ResourceManager.GetString("IDS_ERR_VAULTDIR", resourceCulture);
            }
        }
        
        public static string IDS_ERR_WRKG_NO_ADMIN_OWNERSHIP {
            get {
                return ResourceManager.GetString("IDS_ERR_WRKG_NO_ADMIN_OWNERSHIP", resourceCulture);
            }
        }
        
        public static string IDS_ERR_WRKG_NO_OBJ_OWNERSHIP {
            get {
                return ResourceManager.GetString("IDS_ERR_WRKG_NO_OBJ_OWNERSHIP", resourceCulture);
            }
        }
        
        public static string IDS_ERR_WRONG_DWG_SEQUENCE {
            get {
                return ResourceManager.GetString("IDS_ERR_WRONG_DWG_SEQUENCE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_XML_NOT_FOUND {
            get {
                return ResourceManager.GetString("IDS_ERR_XML_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string IDS_ERR_XML_SCHEMA_NOT_FOUND {
            get {
                return ResourceManager.GetString("IDS_ERR_XML_SCHEMA_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string IDS_ERR_XML_VALIDATE_FAILED {
            get {
                return ResourceManager.GetString("IDS_ERR_XML_VALIDATE_FAILED", resourceCulture);
            }
        }
        
        public static string IDS_ERR_XML_VALIDATE_FAILED_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_XML_VALIDATE_FAILED_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_XML_VALIDATE_FAILED2 {
            get {
                return ResourceManager.GetString("IDS_ERR_XML_VALIDATE_FAILED2", resourceCulture);
            }
        }
        
        public static string IDS_ERR_XML_VALIDATE_FAILED3 {
            get {
                return ResourceManager.GetString("IDS_ERR_XML_VALIDATE_FAILED3", resourceCulture);
            }
        }
        
        public static string IDS_ERROR_CannotLoadTemplateProject {
            get {
                return ResourceManager.GetString("IDS_ERROR_CannotLoadTemplateProject", resourceCulture);
            }
        }
        
        public static string IDS_ERROR_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERROR_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_EUROPE {
            get {
                return ResourceManager.GetString("IDS_EUROPE", resourceCulture);
            }
        }
        
        public static string IDS_EX_DATABASE_IS_LOCKED {
            get {
                return ResourceManager.GetString("IDS_EX_DATABASE_IS_LOCKED", resourceCulture);
            }
        }
        
        public static string IDS_EX_FAILED_TO_ADD {
            get {
                return ResourceManager.GetString("IDS_EX_FAILED_TO_ADD", resourceCulture);
            }
        }
        
        public static string IDS_EX_FAILED_TO_MERGE_FILE {
            get {
                return ResourceManager.GetString("IDS_EX_FAILED_TO_MERGE_FILE", resourceCulture);
            }
        }
        
        public static string IDS_EX_INTERNAL_DATABASE_ERROR {
            get {
                return ResourceManager.GetString("IDS_EX_INTERNAL_DATABASE_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_EXCEL_FILE_FILTER {
            get {
                return ResourceManager.GetString("IDS_EXCEL_FILE_FILTER", resourceCulture);
            }
        }
        
        public static string IDS_EXCEPTION_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_EXCEPTION_DLG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_EXCEPTION_MIGRATION_ERROR {
            get {
                return ResourceManager.GetString("IDS_EXCEPTION_MIGRATION_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_EXCEPTION_OBJ_IS_NOT_TREENODE {
            get {
                return ResourceManager.GetString("IDS_EXCEPTION_OBJ_IS_NOT_TREENODE", resourceCulture);
            }
        }
        
        public static string IDS_EXCEPTION_PIDLINKTP {
            get {
                return ResourceManager.GetString("IDS_EXCEPTION_PIDLINKTP", resourceCulture);
            }
        }
        
        public static string IDS_EXIMSETTING_COLUMN_EXTPROP {
            get {
                return ResourceManager.GetString("IDS_EXIMSETTING_COLUMN_EXTPROP", resourceCulture);
            }
        }
        
        public static string IDS_EXIMSETTING_COLUMN_P3D_PROP {
            get {
                return ResourceManager.GetString("IDS_EXIMSETTING_COLUMN_P3D_PROP", resourceCulture);
            }
        }
        
        public static string IDS_EXIMSETTING_COLUMN_PIDPROP {
            get {
                return ResourceManager.GetString("IDS_EXIMSETTING_COLUMN_PIDPROP", resourceCulture);
            }
        }
        
        public static string IDS_EXIMSETTING_COLUMN_PLANTPROP {
            get {
                return ResourceManager.GetString("IDS_EXIMSETTING_COLUMN_PLANTPROP", resourceCulture);
            }
        }
        
        public static string IDS_EXIMSETTING_COLUMN_SYNCPROP {
            get {
                return ResourceManager.GetString("IDS_EXIMSETTING_COLUMN_SYNCPROP", resourceCulture);
            }
        }
        
        public static string IDS_EXIMSETTING_COLUMN_UID {
            get {
                return ResourceManager.GetString("IDS_EXIMSETTING_COLUMN_UID", resourceCulture);
            }
        }
        
        public static string IDS_EXIMSETTING_COLUMN_USED {
            get {
                return ResourceManager.GetString("IDS_EXIMSETTING_COLUMN_USED", resourceCulture);
            }
        }
        
        public static string IDS_EXIMSETTING_COLUMN_VALUEMAP {
            get {
                return ResourceManager.GetString("IDS_EXIMSETTING_COLUMN_VALUEMAP", resourceCulture);
            }
        }
        
        public static string IDS_EXIMSETTING_EXTERNALNAME {
            get {
                return ResourceManager.GetString("IDS_EXIMSETTING_EXTERNALNAME", resourceCulture);
            }
        }
        
        public static string IDS_EXIMSETTING_MODIFY_TITILE {
            get {
                return ResourceManager.GetString("IDS_EXIMSETTING_MODIFY_TITILE", resourceCulture);
            }
        }
        
        public static string IDS_ExistingItemDlgTitle {
            get {
                return ResourceManager.GetString("IDS_ExistingItemDlgTitle", resourceCulture);
            }
        }
        
        public static string IDS_ExistingReportAlert {
            get {
                return ResourceManager.GetString("IDS_ExistingReportAlert", resourceCulture);
            }
        }
        
        public static string IDS_ExistingReportDlgTitle {
            get {
                return ResourceManager.GetString("IDS_ExistingReportDlgTitle", resourceCulture);
            }
        }
        
        public static string IDS_ExistingStatusAlert {
            get {
                return ResourceManager.GetString("IDS_ExistingStatusAlert", resourceCulture);
            }
        }
        
        public static string IDS_ExistingStatusDlgTitle {
            get {
                return ResourceManager.GetString("IDS_ExistingStatusDlgTitle", resourceCulture);
            }
        }
        
        public static string IDS_ExistingStyleAlert {
            get {
                return ResourceManager.GetString("IDS_ExistingStyleAlert", resourceCulture);
            }
        }
        
        public static string IDS_EXPAND {
            get {
                return ResourceManager.GetString("IDS_EXPAND", resourceCulture);
            }
        }
        
        public static string IDS_EXPORT_EXCEL_TITLE {
            get {
                return ResourceManager.GetString("IDS_EXPORT_EXCEL_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_EXPORT_SELECTION_LIST_BUTTON1001_TEXT {
            get {
                return ResourceManager.GetString("IDS_EXPORT_SELECTION_LIST_BUTTON1001_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_EXPORT_SELECTION_LIST_BUTTON1002_TEXT {
            get {
                return ResourceManager.GetString("IDS_EXPORT_SELECTION_LIST_BUTTON1002_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_EXPR_FREE_STYLE {
            get {
                return ResourceManager.GetString("IDS_EXPR_FREE_STYLE", resourceCulture);
            }
        }
        
        public static string IDS_FALSE {
            get {
                return ResourceManager.GetString("IDS_FALSE", resourceCulture);
            }
        }
        
        public static string IDS_FILE_ACCESSIBLE_STATUS {
            get {
                return ResourceManager.GetString("IDS_FILE_ACCESSIBLE_STATUS", resourceCulture);
            }
        }
        
        public static string IDS_FILE_ADD_ERR_DIFF_PARTTYPE {
            get {
                return ResourceManager.GetString("IDS_FILE_ADD_ERR_DIFF_PARTTYPE", resourceCulture);
            }
        }
        
        public static string IDS_FILE_ADD_ERR_FILE_BELONGS_2_OTHERPRJ {
            get {
                return ResourceManager.GetString("IDS_FILE_ADD_ERR_FILE_BELONGS_2_OTHERPRJ", resourceCulture);
            }
        }
    }
}
