namespace Autodesk.ProcessPower.ProjectManagerUI {
    public partial class LocalResources {
        
        public static string IDS_VAULT_ALLOW_SHARED_WS_TD_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_ALLOW_SHARED_WS_TD_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_AUTHENTICATION {
            get {
                return ResourceManager.GetString("IDS_VAULT_AUTHENTICATION", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_BASIC {
            get {
                return ResourceManager.GetString("IDS_VAULT_BASIC", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_BEFORE_VALIDATE_MAIN_CONTENT {
            get {
                return ResourceManager.GetString("IDS_VAULT_BEFORE_VALIDATE_MAIN_CONTENT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_BEFORE_VALIDATE_MAIN_INSTRUCTION {
            get {
                return ResourceManager.GetString("IDS_VAULT_BEFORE_VALIDATE_MAIN_INSTRUCTION", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_BEFORE_VALIDATE_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_BEFORE_VALIDATE_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_CANNOT_OPEN_DRAWING {
            get {
                return ResourceManager.GetString("IDS_VAULT_CANNOT_OPEN_DRAWING", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_CANNOT_SYNC_DRAWING {
            get {
                return ResourceManager.GetString("IDS_VAULT_CANNOT_SYNC_DRAWING", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_CHECKIN_ALL_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_CHECKIN_ALL_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_CHECKIN_IN_PROGRESS {
            get {
                return ResourceManager.GetString("IDS_VAULT_CHECKIN_IN_PROGRESS", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_CHECKIN_IN_PROGRESS_MULTIPLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_CHECKIN_IN_PROGRESS_MULTIPLE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_CHECKIN_NOFILE_SELECTED {
            get {
                return ResourceManager.GetString("IDS_VAULT_CHECKIN_NOFILE_SELECTED", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_CHECKIN_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_CHECKIN_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_CHECKIN_TITLE_NAME {
            get {
                return ResourceManager.GetString("IDS_VAULT_CHECKIN_TITLE_NAME", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_CHECKIN_TOTALS {
            get {
                return ResourceManager.GetString("IDS_VAULT_CHECKIN_TOTALS", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_CHECKOUT_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_CHECKOUT_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_COLLABORATION {
            get {
                return ResourceManager.GetString("IDS_VAULT_COLLABORATION", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_DATA_MERGE_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_VAULT_DATA_MERGE_MESSAGE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_DATABASE_NOT_SET {
            get {
                return ResourceManager.GetString("IDS_VAULT_DATABASE_NOT_SET", resourceCulture);
            }
        }

        public static string IDS_VAULT_DBPAGE_HEARDER {
            get {
                return ResourceManager.GetString("IDS_VAULT_DBPAGE_HEARDER", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_DBPAGE_SQLTOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_DBPAGE_SQLTOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_DEFAULT_FOLDER {
            get {
                return ResourceManager.GetString("IDS_VAULT_DEFAULT_FOLDER", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_DEFAULT_SQL_SERVER {
            get {
                return ResourceManager.GetString("IDS_VAULT_DEFAULT_SQL_SERVER", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_DEFAULT_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_DEFAULT_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_DELETED_BY_SERVER_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_DELETED_BY_SERVER_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_DELETED_BY_SERVER_TOOLTIP_SECONDARY {
            get {
                return ResourceManager.GetString("IDS_VAULT_DELETED_BY_SERVER_TOOLTIP_SECONDARY", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_DELETED_VAULT {
            get {
                return ResourceManager.GetString("IDS_VAULT_DELETED_VAULT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_DLK_REMOVED {
            get {
                return ResourceManager.GetString("IDS_VAULT_DLK_REMOVED", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_ERR_PRJ_OUT_OF_SYNC_CAPTION {
            get {
                return ResourceManager.GetString("IDS_VAULT_ERR_PRJ_OUT_OF_SYNC_CAPTION", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_ERR_PRJ_OUT_OF_SYNC_CONTENT {
            get {
                return ResourceManager.GetString("IDS_VAULT_ERR_PRJ_OUT_OF_SYNC_CONTENT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_ERR_PRJ_OUT_OF_SYNC_MAIN {
            get {
                return ResourceManager.GetString("IDS_VAULT_ERR_PRJ_OUT_OF_SYNC_MAIN", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_ERR_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_ERR_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_EXTERNALY_MODIFIED {
            get {
                return ResourceManager.GetString("IDS_VAULT_EXTERNALY_MODIFIED", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_EXTERNALY_OPEN_MERGE {
            get {
                return ResourceManager.GetString("IDS_VAULT_EXTERNALY_OPEN_MERGE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_FOLDER_CANNOT_BE_DELETED {
            get {
                return ResourceManager.GetString("IDS_VAULT_FOLDER_CANNOT_BE_DELETED", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_FOLDER_CANNOT_BE_MOVED {
            get {
                return ResourceManager.GetString("IDS_VAULT_FOLDER_CANNOT_BE_MOVED", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_FOLDER_CANNOT_BE_RENAMED {
            get {
                return ResourceManager.GetString("IDS_VAULT_FOLDER_CANNOT_BE_RENAMED", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_FOLDER_LBL {
            get {
                return ResourceManager.GetString("IDS_VAULT_FOLDER_LBL", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_FOLDER_LOCK {
            get {
                return ResourceManager.GetString("IDS_VAULT_FOLDER_LOCK", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_FOLDERDELETE_SUGGESTION {
            get {
                return ResourceManager.GetString("IDS_VAULT_FOLDERDELETE_SUGGESTION", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_FOLDERMOVE_SUGGESTION {
            get {
                return ResourceManager.GetString("IDS_VAULT_FOLDERMOVE_SUGGESTION", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_FOLDERRENAME_SUGGESTION {
            get {
                return ResourceManager.GetString("IDS_VAULT_FOLDERRENAME_SUGGESTION", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_GET_REVISION_DLG_DOWNLOAD_OPC_FORMATSTRING {
            get {
                return ResourceManager.GetString("IDS_VAULT_GET_REVISION_DLG_DOWNLOAD_OPC_FORMATSTRING", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_GET_REVISION_DLG_DOWNLOAD_XREF_FORMATSTRING {
            get {
                return ResourceManager.GetString("IDS_VAULT_GET_REVISION_DLG_DOWNLOAD_XREF_FORMATSTRING", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_GET_REVISION_DLG_REFRESH_OPC {
            get {
                return ResourceManager.GetString("IDS_VAULT_GET_REVISION_DLG_REFRESH_OPC", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_GET_REVISION_DLG_REFRESH_XREF {
            get {
                return ResourceManager.GetString("IDS_VAULT_GET_REVISION_DLG_REFRESH_XREF", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_GET_REVISION_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_GET_REVISION_DLG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_GET_SERVER {
            get {
                return ResourceManager.GetString("IDS_VAULT_GET_SERVER", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_KWRD_MASTER {
            get {
                return ResourceManager.GetString("IDS_VAULT_KWRD_MASTER", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_KWRD_NO {
            get {
                return ResourceManager.GetString("IDS_VAULT_KWRD_NO", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_KWRD_SQL_SERVER {
            get {
                return ResourceManager.GetString("IDS_VAULT_KWRD_SQL_SERVER", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_KWRD_SQL_WINDOWS {
            get {
                return ResourceManager.GetString("IDS_VAULT_KWRD_SQL_WINDOWS", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_KWRD_YES {
            get {
                return ResourceManager.GetString("IDS_VAULT_KWRD_YES", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_LATESTREVISON {
            get {
                return ResourceManager.GetString("IDS_VAULT_LATESTREVISON", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_LIFECYCLE_LOCK {
            get {
                return ResourceManager.GetString("IDS_VAULT_LIFECYCLE_LOCK", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_LOCAL_WORKSPACE_LBL {
            get {
                return ResourceManager.GetString("IDS_VAULT_LOCAL_WORKSPACE_LBL", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_LOCKED {
            get {
                return ResourceManager.GetString("IDS_VAULT_LOCKED", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_CHECK_PRJ_SETTING_PROGRESS_1 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_CHECK_PRJ_SETTING_PROGRESS_1", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_CHECK_PRJ_SETTING_PROGRESS_2 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_CHECK_PRJ_SETTING_PROGRESS_2", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_CHECKOUT_FILES_PROGRESS {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_CHECKOUT_FILES_PROGRESS", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_CHECKOUT_PRJ_SETTING_PROGRESS {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_CHECKOUT_PRJ_SETTING_PROGRESS", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_COMMENT_1 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_COMMENT_1", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_COMMENT_2 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_COMMENT_2", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_COMMENT_3 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_COMMENT_3", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_DISPOSE_CAP {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_DISPOSE_CAP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_DISPOSE_MAIN {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_DISPOSE_MAIN", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_DISPOSE_STEP_1 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_DISPOSE_STEP_1", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_DISPOSE_STEP_2 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_DISPOSE_STEP_2", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_FILE_CHECKOUT_CAP {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_FILE_CHECKOUT_CAP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_FILE_CHECKOUT_CONTEXT_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_FILE_CHECKOUT_CONTEXT_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_FILE_CHECKOUT_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_FILE_CHECKOUT_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_FILE_CHECKOUT_MAIN {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_FILE_CHECKOUT_MAIN", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_FILE_CHECKOUT_PRJ_SETTING {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_FILE_CHECKOUT_PRJ_SETTING", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_GENERIC_WARNING_CAP {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_GENERIC_WARNING_CAP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_GENERIC_WARNING_MAIN_ADMIN {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_GENERIC_WARNING_MAIN_ADMIN", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_GENERIC_WARNING_MAIN_LOCAL {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_GENERIC_WARNING_MAIN_LOCAL", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_GENERIC_WARNING_MAIN_SETTING {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_GENERIC_WARNING_MAIN_SETTING", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_MIGRATION_NOT_COMPLETE_BTN1 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_MIGRATION_NOT_COMPLETE_BTN1", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_MIGRATION_NOT_COMPLETE_BTN2 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_MIGRATION_NOT_COMPLETE_BTN2", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_MIGRATION_NOT_COMPLETE_CAP {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_MIGRATION_NOT_COMPLETE_CAP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_MIGRATION_NOT_COMPLETE_MAIN {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_MIGRATION_NOT_COMPLETE_MAIN", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_MIGRATION_READY_BTN_TEXT1 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_MIGRATION_READY_BTN_TEXT1", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_MIGRATION_READY_BTN_TEXT2 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_MIGRATION_READY_BTN_TEXT2", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_MIGRATION_READY_CAP {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_MIGRATION_READY_CAP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_MIGRATION_READY_CONTEXT_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_MIGRATION_READY_CONTEXT_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_MIGRATION_READY_MAIN_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_MIGRATION_READY_MAIN_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_MIGRATION_WIZ_MAIN_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_MIGRATION_WIZ_MAIN_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_OFFLINE_CAP {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_OFFLINE_CAP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_OFFLINE_CONTEXT_ADMIN {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_OFFLINE_CONTEXT_ADMIN", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_OFFLINE_CONTEXT_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_OFFLINE_CONTEXT_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_OFFLINE_MAIN_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_OFFLINE_MAIN_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_PREP_CAP {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_PREP_CAP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_PREP_MAIN_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_PREP_MAIN_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_PREP_STEP_1 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_PREP_STEP_1", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_PREP_STEP_2 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_PREP_STEP_2", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_PREP_STEP_3 {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_PREP_STEP_3", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_SYNC_COMPLETE_CAP {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_SYNC_COMPLETE_CAP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_SYNC_COMPLETE_CONTEXT {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_SYNC_COMPLETE_CONTEXT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_SYNC_COMPLETE_MAIN_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_SYNC_COMPLETE_MAIN_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_SYNC_LOCAL_CAP {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_SYNC_LOCAL_CAP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_SYNC_LOCAL_MAIN_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_SYNC_LOCAL_MAIN_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MIGRATION_SYNC_LOCAL_STAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_MIGRATION_SYNC_LOCAL_STAT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MINUTE {
            get {
                return ResourceManager.GetString("IDS_VAULT_MINUTE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MOVE_ITEMS_IN_PROGRESS {
            get {
                return ResourceManager.GetString("IDS_VAULT_MOVE_ITEMS_IN_PROGRESS", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_MOVE_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_MOVE_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_NEW_FOLDER_IN_PROGRESS {
            get {
                return ResourceManager.GetString("IDS_VAULT_NEW_FOLDER_IN_PROGRESS", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_NEW_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_NEW_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_NO_DOC_CONTROL_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_NO_DOC_CONTROL_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_NO_DOC_CONTROL_TOOLTIP_SECONDARY {
            get {
                return ResourceManager.GetString("IDS_VAULT_NO_DOC_CONTROL_TOOLTIP_SECONDARY", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_NO_LOCAL_FILE {
            get {
                return ResourceManager.GetString("IDS_VAULT_NO_LOCAL_FILE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_NO_PERMISSION {
            get {
                return ResourceManager.GetString("IDS_VAULT_NO_PERMISSION", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_NOT_CHECKOUT_NEWER_VERSION_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_NOT_CHECKOUT_NEWER_VERSION_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_NOT_CHECKOUT_NOT_SAME_VERSION_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_NOT_CHECKOUT_NOT_SAME_VERSION_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_NOT_CHECKOUT_NOT_SAME_VERSION_TOOLTIP_SECONDARY {
            get {
                return ResourceManager.GetString("IDS_VAULT_NOT_CHECKOUT_NOT_SAME_VERSION_TOOLTIP_SECONDARY", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_NOT_CHECKOUT_SAME_VERSION_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_NOT_CHECKOUT_SAME_VERSION_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_OFFLINE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_OFFLINE_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_OFFLINE_TOOLTIP_SECONDARY {
            get {
                return ResourceManager.GetString("IDS_VAULT_OFFLINE_TOOLTIP_SECONDARY", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_ONLY_DWG_ACTIVATES {
            get {
                return ResourceManager.GetString("IDS_VAULT_ONLY_DWG_ACTIVATES", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_ONLY_PROJECT_OPEN {
            get {
                return ResourceManager.GetString("IDS_VAULT_ONLY_PROJECT_OPEN", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_OPC_DOWNLOAD_MSG {
            get {
                return ResourceManager.GetString("IDS_VAULT_OPC_DOWNLOAD_MSG", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_OPC_REFRESH_MSG {
            get {
                return ResourceManager.GetString("IDS_VAULT_OPC_REFRESH_MSG", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_OPEN_MERGE_BTN {
            get {
                return ResourceManager.GetString("IDS_VAULT_OPEN_MERGE_BTN", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_OPEN_PROJECT {
            get {
                return ResourceManager.GetString("IDS_VAULT_OPEN_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_OTHER_CHECKOUT_NOT_SAME_VERSION_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_OTHER_CHECKOUT_NOT_SAME_VERSION_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_OTHER_CHECKOUT_SAME_VERSION_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_OTHER_CHECKOUT_SAME_VERSION_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_OTHER_YOU_CHECKOUT_NOT_SAME_VERSION_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_OTHER_YOU_CHECKOUT_NOT_SAME_VERSION_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_OTHER_YOU_CHECKOUT_SAME_VERSION_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_OTHER_YOU_CHECKOUT_SAME_VERSION_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_OUTOFSYNC_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_OUTOFSYNC_TOOLTIP", resourceCulture);
            }
        }

        public static string IDS_VAULT_PATH {
            get {
                return ResourceManager.GetString("IDS_VAULT_PATH", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_PLANT_DATABASE_FOR_SERVER {
            get {
                return ResourceManager.GetString("IDS_VAULT_PLANT_DATABASE_FOR_SERVER", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_PLANT_DATABASE_SQL_SERVER {
            get {
                return ResourceManager.GetString("IDS_VAULT_PLANT_DATABASE_SQL_SERVER", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_PRJ_CHECK_IN_DEFAULT_COMMENT {
            get {
                return ResourceManager.GetString("IDS_VAULT_PRJ_CHECK_IN_DEFAULT_COMMENT", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_PRJ_OPEN_FIRSTTIME_ERR1 {
            get {
                return ResourceManager.GetString("IDS_VAULT_PRJ_OPEN_FIRSTTIME_ERR1", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_PROFESSIONAL {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROFESSIONAL", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_PROGRESS_CHECK_OUT_MSG {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_CHECK_OUT_MSG", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_PROGRESS_CHECK_OUT_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_CHECK_OUT_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_PROGRESS_DOWNLOAD_MSG {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_DOWNLOAD_MSG", resourceCulture);
            }
        }
        
        public static string IDS_VAULT_PROGRESS_HEADER_LABEL_CREATINGDB {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_HEADER_LABEL_CREATINGDB", resourceCulture);
            }
        }
    }
}
