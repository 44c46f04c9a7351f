namespace Autodesk.ProcessPower.ProjectManagerUI {
    public partial class LocalResources {

        public static string IDS_CHECKED_OUT_BY {
            get {
                return ResourceManager.GetString("IDS_CHECKED_OUT_BY", resourceCulture);
            }
        }
        
        public static string IDS_CHECKIN_PROJECT_STATUS_MSG {
            get {
                return ResourceManager.GetString("IDS_CHECKIN_PROJECT_STATUS_MSG", resourceCulture);
            }
        }
        
        public static string IDS_CHECKIN_PROJECT_STATUS_TITLE {
            get {
                return ResourceManager.GetString("IDS_CHECKIN_PROJECT_STATUS_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_CLASS_MAPPING_SELECTCLASS_TOOLTIP_INHERIT {
            get {
                return ResourceManager.GetString("IDS_CLASS_MAPPING_SELECTCLASS_TOOLTIP_INHERIT", resourceCulture);
            }
        }
        
        public static string IDS_CLASS_MAPPING_SELECTCLASS_TOOLTIP_OVERRIDE {
            get {
                return ResourceManager.GetString("IDS_CLASS_MAPPING_SELECTCLASS_TOOLTIP_OVERRIDE", resourceCulture);
            }
        }
        
        public static string IDS_CLOUD_CONTEXTMENU_COLLABORATION {
            get {
                return ResourceManager.GetString("IDS_CLOUD_CONTEXTMENU_COLLABORATION", resourceCulture);
            }
        }
        
        public static string IDS_CLOUD_CONTEXTMENU_VAULT {
            get {
                return ResourceManager.GetString("IDS_CLOUD_CONTEXTMENU_VAULT", resourceCulture);
            }
        }
        
        public static string IDS_COLLABORATION_EXTERNALY_OPEN_MERGE {
            get {
                return ResourceManager.GetString("IDS_COLLABORATION_EXTERNALY_OPEN_MERGE", resourceCulture);
            }
        }
        
        public static string IDS_COLLABORATION_SYNC_TITLE {
            get {
                return ResourceManager.GetString("IDS_COLLABORATION_SYNC_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_COLLAPSE {
            get {
                return ResourceManager.GetString("IDS_COLLAPSE", resourceCulture);
            }
        }
        
        public static string IDS_COLOR_FADING_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_COLOR_FADING_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_COMBO_NO_CHILD_TABLES {
            get {
                return ResourceManager.GetString("IDS_COMBO_NO_CHILD_TABLES", resourceCulture);
            }
        }
        
        public static string IDS_COMPRESS_BEGIN {
            get {
                return ResourceManager.GetString("IDS_COMPRESS_BEGIN", resourceCulture);
            }
        }
        
        public static string IDS_CONFIRM_JOINT_DELETION_HEADER {
            get {
                return ResourceManager.GetString("IDS_CONFIRM_JOINT_DELETION_HEADER", resourceCulture);
            }
        }
        
        public static string IDS_CONFIRM_JOINT_DELETION_TITLE {
            get {
                return ResourceManager.GetString("IDS_CONFIRM_JOINT_DELETION_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_CONNECTION_SUCCESS_MSG {
            get {
                return ResourceManager.GetString("IDS_CONNECTION_SUCCESS_MSG", resourceCulture);
            }
        }
        
        public static string IDS_CONNECTION_SUCCESS_TITLE {
            get {
                return ResourceManager.GetString("IDS_CONNECTION_SUCCESS_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_copy_drawing_to_project {
            get {
                return ResourceManager.GetString("IDS_copy_drawing_to_project", resourceCulture);
            }
        }
        
        public static string IDS_COPY_OF_SCHEME_NAME {
            get {
                return ResourceManager.GetString("IDS_COPY_OF_SCHEME_NAME", resourceCulture);
            }
        }
        
        public static string IDS_Copy_ortho_dwg {
            get {
                return ResourceManager.GetString("IDS_Copy_ortho_dwg", resourceCulture);
            }
        }
        
        public static string IDS_CREATE_DWG_PROMPT {
            get {
                return ResourceManager.GetString("IDS_CREATE_DWG_PROMPT", resourceCulture);
            }
        }
        
        public static string IDS_CREATE_PROJECT_PROMPT {
            get {
                return ResourceManager.GetString("IDS_CREATE_PROJECT_PROMPT", resourceCulture);
            }
        }
        
        public static string IDS_CreateProjectFailedDlgTitle {
            get {
                return ResourceManager.GetString("IDS_CreateProjectFailedDlgTitle", resourceCulture);
            }
        }
        
        public static string IDS_CURRENTLY_BELONGS_TO_PROJECT {
            get {
                return ResourceManager.GetString("IDS_CURRENTLY_BELONGS_TO_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_CUSTOM_CLASSES {
            get {
                return ResourceManager.GetString("IDS_CUSTOM_CLASSES", resourceCulture);
            }
        }
        
        public static string IDS_CUSTOM_CLASSES_CAPTION {
            get {
                return ResourceManager.GetString("IDS_CUSTOM_CLASSES_CAPTION", resourceCulture);
            }
        }
        
        public static string IDS_DATABASE_PREFIX_FAILURE {
            get {
                return ResourceManager.GetString("IDS_DATABASE_PREFIX_FAILURE", resourceCulture);
            }
        }
        
        public static string IDS_DATABASE_PREFIX_SUCCESS {
            get {
                return ResourceManager.GetString("IDS_DATABASE_PREFIX_SUCCESS", resourceCulture);
            }
        }
        
        public static string IDS_DATABASE_PREFIX_TOO_LONG {
            get {
                return ResourceManager.GetString("IDS_DATABASE_PREFIX_TOO_LONG", resourceCulture);
            }
        }
        
        public static string IDS_DATABASENAME_HAS_INVALID_CHAR {
            get {
                return ResourceManager.GetString("IDS_DATABASENAME_HAS_INVALID_CHAR", resourceCulture);
            }
        }
        
        public static string IDS_DBCDF_ProjectMachine {
            get {
                return ResourceManager.GetString("IDS_DBCDF_ProjectMachine", resourceCulture);
            }
        }
        
        public static string IDS_DBCFG_DatabaseIsSet {
            get {
                return ResourceManager.GetString("IDS_DBCFG_DatabaseIsSet", resourceCulture);
            }
        }
        
        public static string IDS_DBCFG_DbSetToDefault {
            get {
                return ResourceManager.GetString("IDS_DBCFG_DbSetToDefault", resourceCulture);
            }
        }
        
        public static string IDS_DBCFG_SpecifyDbType {
            get {
                return ResourceManager.GetString("IDS_DBCFG_SpecifyDbType", resourceCulture);
            }
        }
        
        public static string IDS_DBCFG_SpecifyFileName {
            get {
                return ResourceManager.GetString("IDS_DBCFG_SpecifyFileName", resourceCulture);
            }
        }
        
        public static string IDS_DBCFG_SpecifySQLServerInstance {
            get {
                return ResourceManager.GetString("IDS_DBCFG_SpecifySQLServerInstance", resourceCulture);
            }
        }
        
        public static string IDS_DBCFG_UseConfigFile {
            get {
                return ResourceManager.GetString("IDS_DBCFG_UseConfigFile", resourceCulture);
            }
        }
        
        public static string IDS_DBNAME_PREFIX_TITLE {
            get {
                return ResourceManager.GetString("IDS_DBNAME_PREFIX_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_DEFAULT_ISO_DIR {
            get {
                return ResourceManager.GetString("IDS_DEFAULT_ISO_DIR", resourceCulture);
            }
        }
        
        public static string IDS_DEFAULT_MODEL_FILE_DIR {
            get {
                return ResourceManager.GetString("IDS_DEFAULT_MODEL_FILE_DIR", resourceCulture);
            }
        }
        
        public static string IDS_DEFAULT_ORTHO_DWGS_DIR {
            get {
                return ResourceManager.GetString("IDS_DEFAULT_ORTHO_DWGS_DIR", resourceCulture);
            }
        }
        
        public static string IDS_DEFAULT_PID_DWG_DIR {
            get {
                return ResourceManager.GetString("IDS_DEFAULT_PID_DWG_DIR", resourceCulture);
            }
        }
        
        public static string IDS_DEFAULT_PRODISO_DIR {
            get {
                return ResourceManager.GetString("IDS_DEFAULT_PRODISO_DIR", resourceCulture);
            }
        }
        
        public static string IDS_DEFAULT_RELATED_FILES_DIR {
            get {
                return ResourceManager.GetString("IDS_DEFAULT_RELATED_FILES_DIR", resourceCulture);
            }
        }
        
        public static string IDS_DEFAULT_SPEC_SHEET_DIR {
            get {
                return ResourceManager.GetString("IDS_DEFAULT_SPEC_SHEET_DIR", resourceCulture);
            }
        }
        
        public static string IDS_DELETE_MAPPING_CONFIRM_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_DELETE_MAPPING_CONFIRM_MESSAGE", resourceCulture);
            }
        }
        
        public static string IDS_DELETE_PAINTE_STYLE_TITLE {
            get {
                return ResourceManager.GetString("IDS_DELETE_PAINTE_STYLE_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_DELETE_PAINTER_STYLE_TEXT {
            get {
                return ResourceManager.GetString("IDS_DELETE_PAINTER_STYLE_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_DELETE_QUERY {
            get {
                return ResourceManager.GetString("IDS_DELETE_QUERY", resourceCulture);
            }
        }
        
        public static string IDS_DELETE_SHARED_LIST_BUTTON1001_TEXT {
            get {
                return ResourceManager.GetString("IDS_DELETE_SHARED_LIST_BUTTON1001_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_DELETE_SHARED_LIST_BUTTON1002_TEXT {
            get {
                return ResourceManager.GetString("IDS_DELETE_SHARED_LIST_BUTTON1002_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_DETACH_FROM_A360 {
            get {
                return ResourceManager.GetString("IDS_DETACH_FROM_A360", resourceCulture);
            }
        }
        
        public static string IDS_DETACH_FROM_VAULT {
            get {
                return ResourceManager.GetString("IDS_DETACH_FROM_VAULT", resourceCulture);
            }
        }
        
        public static string IDS_Details {
            get {
                return ResourceManager.GetString("IDS_Details", resourceCulture);
            }
        }
        
        public static string IDS_DIN_MET {
            get {
                return ResourceManager.GetString("IDS_DIN_MET", resourceCulture);
            }
        }
        
        public static string IDS_DISPLAYED_DATA {
            get {
                return ResourceManager.GetString("IDS_DISPLAYED_DATA", resourceCulture);
            }
        }
        
        public static string IDS_DLG_CAPTION_ANN_FMT_SETUP {
            get {
                return ResourceManager.GetString("IDS_DLG_CAPTION_ANN_FMT_SETUP", resourceCulture);
            }
        }
        
        public static string IDS_DLG_MAP_PROP_CELL_EXCEED_MAX_LENGTH {
            get {
                return ResourceManager.GetString("IDS_DLG_MAP_PROP_CELL_EXCEED_MAX_LENGTH", resourceCulture);
            }
        }
        
        public static string IDS_DLG_MAP_PROP_LABEL {
            get {
                return ResourceManager.GetString("IDS_DLG_MAP_PROP_LABEL", resourceCulture);
            }
        }
        
        public static string IDS_DLG_TITLE_SELECT_FILE {
            get {
                return ResourceManager.GetString("IDS_DLG_TITLE_SELECT_FILE", resourceCulture);
            }
        }
        
        public static string IDS_DONE {
            get {
                return ResourceManager.GetString("IDS_DONE", resourceCulture);
            }
        }
        
        public static string IDS_DRAWING_INFORMATION {
            get {
                return ResourceManager.GetString("IDS_DRAWING_INFORMATION", resourceCulture);
            }
        }
        
        public static string IDS_DRAWINGFIELD_YES {
            get {
                return ResourceManager.GetString("IDS_DRAWINGFIELD_YES", resourceCulture);
            }
        }
        
        public static string IDS_DUPLICATE_MAPPING_WARNING_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_DUPLICATE_MAPPING_WARNING_MESSAGE", resourceCulture);
            }
        }
        
        public static string IDS_DUPLICATE_SYMBOL_NAME {
            get {
                return ResourceManager.GetString("IDS_DUPLICATE_SYMBOL_NAME", resourceCulture);
            }
        }
        
        public static string IDS_DWG_PROP_AREA {
            get {
                return ResourceManager.GetString("IDS_DWG_PROP_AREA", resourceCulture);
            }
        }
        
        public static string IDS_DWG_PROP_AUTHOR {
            get {
                return ResourceManager.GetString("IDS_DWG_PROP_AUTHOR", resourceCulture);
            }
        }
        
        public static string IDS_DWG_PROP_DESC {
            get {
                return ResourceManager.GetString("IDS_DWG_PROP_DESC", resourceCulture);
            }
        }
        
        public static string IDS_DWG_PROP_DWGTITLE {
            get {
                return ResourceManager.GetString("IDS_DWG_PROP_DWGTITLE", resourceCulture);
            }
        }
        
        public static string IDS_DWG_PROP_PNID {
            get {
                return ResourceManager.GetString("IDS_DWG_PROP_PNID", resourceCulture);
            }
        }
        
        public static string IDS_DWG_TITLE_COPY {
            get {
                return ResourceManager.GetString("IDS_DWG_TITLE_COPY", resourceCulture);
            }
        }
        
        public static string IDS_DWGS_ALREADY_EXIST {
            get {
                return ResourceManager.GetString("IDS_DWGS_ALREADY_EXIST", resourceCulture);
            }
        }
        
        public static string IDS_DWGS_IN_OTHER_PROJECT_ADVICE {
            get {
                return ResourceManager.GetString("IDS_DWGS_IN_OTHER_PROJECT_ADVICE", resourceCulture);
            }
        }
        
        public static string IDS_DWGS_PRJ_UNITTYPE_MISMATCH {
            get {
                return ResourceManager.GetString("IDS_DWGS_PRJ_UNITTYPE_MISMATCH", resourceCulture);
            }
        }
        
        public static string IDS_DWGS_UNKNOWN_ERROR {
            get {
                return ResourceManager.GetString("IDS_DWGS_UNKNOWN_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_DWGS_WBLOCKED {
            get {
                return ResourceManager.GetString("IDS_DWGS_WBLOCKED", resourceCulture);
            }
        }
        
        public static string IDS_EDIT_VIEW_TOOLTIP_DETAILS {
            get {
                return ResourceManager.GetString("IDS_EDIT_VIEW_TOOLTIP_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_EDIT_VIEW_TOOLTIP_TITLE {
            get {
                return ResourceManager.GetString("IDS_EDIT_VIEW_TOOLTIP_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ENABLE_PROJECT_ON_VAULT {
            get {
                return ResourceManager.GetString("IDS_ENABLE_PROJECT_ON_VAULT", resourceCulture);
            }
        }
        
        public static string IDS_END {
            get {
                return ResourceManager.GetString("IDS_END", resourceCulture);
            }
        }
        
        public static string IDS_EndConnections {
            get {
                return ResourceManager.GetString("IDS_EndConnections", resourceCulture);
            }
        }
        
        public static string IDS_EQUIP_TAG {
            get {
                return ResourceManager.GetString("IDS_EQUIP_TAG", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_CONNECTION_LOST {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_CONNECTION_LOST", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_CONNECTION_LOST_DETAIL {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_CONNECTION_LOST_DETAIL", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_CONNECTION_LOST_DETAIL_INSTRUCTION {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_CONNECTION_LOST_DETAIL_INSTRUCTION", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_CONNECTION_LOST_INSTRUCTION {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_CONNECTION_LOST_INSTRUCTION", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_DWG_EXTERNALY_MODIFIED {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_DWG_EXTERNALY_MODIFIED", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_ERROR {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_FAIL_TO_GET_FILE {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_FAIL_TO_GET_FILE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_FAIL_TO_GET_FILE_HELP {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_FAIL_TO_GET_FILE_HELP", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_FILE_CHECKEDOUT {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_FILE_CHECKEDOUT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_FILE_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_FILE_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_FOLDER_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_FOLDER_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_FOLDER_NOT_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_FOLDER_NOT_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_PROJECT_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_PROJECT_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_SVC_DOWN {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_SVC_DOWN", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_SVC_DOWN_DETAIL {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_SVC_DOWN_DETAIL", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_SVC_DOWN_DETAIL_INSTRUCTION {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_SVC_DOWN_DETAIL_INSTRUCTION", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360_SVC_DOWN_INSTRUCTION {
            get {
                return ResourceManager.GetString("IDS_ERR_A360_SVC_DOWN_INSTRUCTION", resourceCulture);
            }
        }
        
        public static string IDS_ERR_A360PROJECT_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_A360PROJECT_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_ACAD_BUSY {
            get {
                return ResourceManager.GetString("IDS_ERR_ACAD_BUSY", resourceCulture);
            }
        }
        
        public static string IDS_ERR_ADD_DWG {
            get {
                return ResourceManager.GetString("IDS_ERR_ADD_DWG", resourceCulture);
            }
        }
        
        public static string IDS_ERR_ADD_READONLY_DWG {
            get {
                return ResourceManager.GetString("IDS_ERR_ADD_READONLY_DWG", resourceCulture);
            }
        }
        
        public static string IDS_ERR_ASSIGN_ANNOTATION_FORMAT_REJECT {
            get {
                return ResourceManager.GetString("IDS_ERR_ASSIGN_ANNOTATION_FORMAT_REJECT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_BACKUP_PROJ_FILES {
            get {
                return ResourceManager.GetString("IDS_ERR_BACKUP_PROJ_FILES", resourceCulture);
            }
        }
        
        public static string IDS_ERR_CACHE_READ_ONLY {
            get {
                return ResourceManager.GetString("IDS_ERR_CACHE_READ_ONLY", resourceCulture);
            }
        }
        
        public static string IDS_ERR_CALGARY_BASIC_GENERAL_ERROR {
            get {
                return ResourceManager.GetString("IDS_ERR_CALGARY_BASIC_GENERAL_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_ERR_CALGARY_BASIC_GENERAL_INSTRUCTION {
            get {
                return ResourceManager.GetString("IDS_ERR_CALGARY_BASIC_GENERAL_INSTRUCTION", resourceCulture);
            }
        }
        
        public static string IDS_ERR_CALGARY_BASIC_GENERAL_INSTRUCTION_WITHOUTDETAIL {
            get {
                return ResourceManager.GetString("IDS_ERR_CALGARY_BASIC_GENERAL_INSTRUCTION_WITHOUTDETAIL", resourceCulture);
            }
        }
        
        public static string IDS_ERR_CALGARY_DETAIL_GENERAL_ERROR {
            get {
                return ResourceManager.GetString("IDS_ERR_CALGARY_DETAIL_GENERAL_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_ERR_CANNOT_RENAME_DWG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_CANNOT_RENAME_DWG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_CANNOT_RENAME_SPEC_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_CANNOT_RENAME_SPEC_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_COMPRESSION_FAILED {
            get {
                return ResourceManager.GetString("IDS_ERR_COMPRESSION_FAILED", resourceCulture);
            }
        }
        
        public static string IDS_ERR_CONNECTION_LOST {
            get {
                return ResourceManager.GetString("IDS_ERR_CONNECTION_LOST", resourceCulture);
            }
        }
        
        public static string IDS_ERR_CONNECTION_LOST_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_CONNECTION_LOST_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_CREATE_DWG {
            get {
                return ResourceManager.GetString("IDS_ERR_CREATE_DWG", resourceCulture);
            }
        }
        
        public static string IDS_ERR_CREATE_FOLDER_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_CREATE_FOLDER_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DATABASE_LOCKED {
            get {
                return ResourceManager.GetString("IDS_ERR_DATABASE_LOCKED", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DRAWING_OPEN_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_DRAWING_OPEN_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DUPLICATED_TITLES_IN_FOLDER {
            get {
                return ResourceManager.GetString("IDS_ERR_DUPLICATED_TITLES_IN_FOLDER", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DWG_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_DWG_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DWG_ALREADY_EXISTS_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_DWG_ALREADY_EXISTS_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DWG_ALREADY_INUSE {
            get {
                return ResourceManager.GetString("IDS_ERR_DWG_ALREADY_INUSE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DWG_CANNOT_REMOVE_XREFED {
            get {
                return ResourceManager.GetString("IDS_ERR_DWG_CANNOT_REMOVE_XREFED", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DWG_NOT_IN_PROJECT {
            get {
                return ResourceManager.GetString("IDS_ERR_DWG_NOT_IN_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DWG_TITLE_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_DWG_TITLE_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DWG_TITLE_EXISTS_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_DWG_TITLE_EXISTS_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DWG_TITLE_MUST_BE_NOT_EMPTY {
            get {
                return ResourceManager.GetString("IDS_ERR_DWG_TITLE_MUST_BE_NOT_EMPTY", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DWGS_IN_OTHER_PROJECTS {
            get {
                return ResourceManager.GetString("IDS_ERR_DWGS_IN_OTHER_PROJECTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_DWGS_WITH_DUPLICATED_TITLES {
            get {
                return ResourceManager.GetString("IDS_ERR_DWGS_WITH_DUPLICATED_TITLES", resourceCulture);
            }
        }
        
        public static string IDS_ERR_EMPTY_VAULT_TEMPLATE_PROJECT {
            get {
                return ResourceManager.GetString("IDS_ERR_EMPTY_VAULT_TEMPLATE_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_EMPTY_VIEW_NAME {
            get {
                return ResourceManager.GetString("IDS_ERR_EMPTY_VIEW_NAME", resourceCulture);
            }
        }
        
        public static string IDS_ERR_ERROR_WITH_COLON {
            get {
                return ResourceManager.GetString("IDS_ERR_ERROR_WITH_COLON", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FAILED_DOWNLOAD_FILE {
            get {
                return ResourceManager.GetString("IDS_ERR_FAILED_DOWNLOAD_FILE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FAILED_OPEN_DATABASE {
            get {
                return ResourceManager.GetString("IDS_ERR_FAILED_OPEN_DATABASE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FILE_DOESN_EXIST_WITH_ADVICE {
            get {
                return ResourceManager.GetString("IDS_ERR_FILE_DOESN_EXIST_WITH_ADVICE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FILE_DOESNT_EXIST {
            get {
                return ResourceManager.GetString("IDS_ERR_FILE_DOESNT_EXIST", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FILE_NOT_ON_SITE {
            get {
                return ResourceManager.GetString("IDS_ERR_FILE_NOT_ON_SITE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FILE_NOT_ON_SITE_CONTENT {
            get {
                return ResourceManager.GetString("IDS_ERR_FILE_NOT_ON_SITE_CONTENT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FILENAME_MUST_BE_NOT_EMPTY {
            get {
                return ResourceManager.GetString("IDS_ERR_FILENAME_MUST_BE_NOT_EMPTY", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FILENAME_TOO_LONG {
            get {
                return ResourceManager.GetString("IDS_ERR_FILENAME_TOO_LONG", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FIND_DWGS_MSG {
            get {
                return ResourceManager.GetString("IDS_ERR_FIND_DWGS_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FIND_EXECUTABLE {
            get {
                return ResourceManager.GetString("IDS_ERR_FIND_EXECUTABLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FOLDER_ACCESS_DENIED {
            get {
                return ResourceManager.GetString("IDS_ERR_FOLDER_ACCESS_DENIED", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FOLDER_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("IDS_ERR_FOLDER_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FOLDER_ALREADY_EXISTS_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_FOLDER_ALREADY_EXISTS_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FOLDER_EMPTY {
            get {
                return ResourceManager.GetString("IDS_ERR_FOLDER_EMPTY", resourceCulture);
            }
        }
        
        public static string IDS_ERR_FOLDER_EXISTS_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ERR_FOLDER_EXISTS_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INCOMPATIBLE_VAULT_FOLDER {
            get {
                return ResourceManager.GetString("IDS_ERR_INCOMPATIBLE_VAULT_FOLDER", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INTERNAL {
            get {
                return ResourceManager.GetString("IDS_ERR_INTERNAL", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_3DDWG_DIR {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_3DDWG_DIR", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_CHAR {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_CHAR", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_CHARSET {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_CHARSET", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_DWG_DIR {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_DWG_DIR", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_EXTENSTIONS_MSG {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_EXTENSTIONS_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_FILEEXT {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_FILEEXT", resourceCulture);
            }
        }
        
        public static string IDS_ERR_INVALID_FILENAME {
            get {
                return ResourceManager.GetString("IDS_ERR_INVALID_FILENAME", resourceCulture);
            }
        }
    }
}
