#pragma warning disable 1591

namespace Autodesk.ProcessPower.ProjectManagerUI {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class LocalResources {

        public static string IDS_SERVER_FILE_REMOVED_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_SERVER_FILE_REMOVED_MESSAGE", resourceCulture);
            }
        }

        public static string IDS_SERVER_FILE_RENAMED_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_SERVER_FILE_RENAMED_MESSAGE", resourceCulture);
            }
        }

        public static string IDS_SERVER_PRJ_MIGRATION_PAGE_TITLE_1 {
            get {
                return ResourceManager.GetString("IDS_SERVER_PRJ_MIGRATION_PAGE_TITLE_1", resourceCulture);
            }
        }

        public static string IDS_SERVER_PRJ_MIGRATION_PAGE_TITLE_2 {
            get {
                return ResourceManager.GetString("IDS_SERVER_PRJ_MIGRATION_PAGE_TITLE_2", resourceCulture);
            }
        }

        public static string IDS_SERVERNAME_HAS_INVALID_CHAR {
            get {
                return ResourceManager.GetString("IDS_SERVERNAME_HAS_INVALID_CHAR", resourceCulture);
            }
        }

        public static string IDS_SERVERNAME_TOO_LONG {
            get {
                return ResourceManager.GetString("IDS_SERVERNAME_TOO_LONG", resourceCulture);
            }
        }

        public static string IDS_SET_CURRENT_PROJECT_TITLE {
            get {
                return ResourceManager.GetString("IDS_SET_CURRENT_PROJECT_TITLE", resourceCulture);
            }
        }

        public static string IDS_SET_MATCHES_END {
            get {
                return ResourceManager.GetString("IDS_SET_MATCHES_END", resourceCulture);
            }
        }

        public static string IDS_SHARE_EXTFILES_CONTEXT {
            get {
                return ResourceManager.GetString("IDS_SHARE_EXTFILES_CONTEXT", resourceCulture);
            }
        }

        public static string IDS_SHARE_PROJECT_CANCEL {
            get {
                return ResourceManager.GetString("IDS_SHARE_PROJECT_CANCEL", resourceCulture);
            }
        }

        public static string IDS_SHARE_PROJECT_CANCEL_MORE_INFO {
            get {
                return ResourceManager.GetString("IDS_SHARE_PROJECT_CANCEL_MORE_INFO", resourceCulture);
            }
        }

        public static string IDS_SHARE_PROJECT_GET_STARTED {
            get {
                return ResourceManager.GetString("IDS_SHARE_PROJECT_GET_STARTED", resourceCulture);
            }
        }

        public static string IDS_SHARE_PROJECT_IN_PROGRESS {
            get {
                return ResourceManager.GetString("IDS_SHARE_PROJECT_IN_PROGRESS", resourceCulture);
            }
        }

        public static string IDS_SHARE_PROJECT_IN_PROGRESS_TITLE {
            get {
                return ResourceManager.GetString("IDS_SHARE_PROJECT_IN_PROGRESS_TITLE", resourceCulture);
            }
        }

        public static string IDS_SHARE_PROJECT_LOGIN {
            get {
                return ResourceManager.GetString("IDS_SHARE_PROJECT_LOGIN", resourceCulture);
            }
        }

        public static string IDS_SHARE_PROJECT_UPLOAD_FILES_MSG {
            get {
                return ResourceManager.GetString("IDS_SHARE_PROJECT_UPLOAD_FILES_MSG", resourceCulture);
            }
        }

        public static string IDS_SHARE_PROJECT_UPLOAD_TIME_MSG {
            get {
                return ResourceManager.GetString("IDS_SHARE_PROJECT_UPLOAD_TIME_MSG", resourceCulture);
            }
        }

        public static string IDS_SHARED_CONTENT_A360_INFO {
            get {
                return ResourceManager.GetString("IDS_SHARED_CONTENT_A360_INFO", resourceCulture);
            }
        }

        public static string IDS_SHARED_CONTENT_MANUAL_INFO {
            get {
                return ResourceManager.GetString("IDS_SHARED_CONTENT_MANUAL_INFO", resourceCulture);
            }
        }

        public static string IDS_SHARED_CONTENT_NOADMIN_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_SHARED_CONTENT_NOADMIN_TOOLTIP", resourceCulture);
            }
        }

        public static string IDS_SHARED_CONTENT_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_SHARED_CONTENT_TOOLTIP", resourceCulture);
            }
        }

        public static string IDS_SHAREPROJECT_CANCELLATION_MSG {
            get {
                return ResourceManager.GetString("IDS_SHAREPROJECT_CANCELLATION_MSG", resourceCulture);
            }
        }

        public static string IDS_SHAREPROJECT_TITLE {
            get {
                return ResourceManager.GetString("IDS_SHAREPROJECT_TITLE", resourceCulture);
            }
        }

        public static string IDS_SPEC_MAPPING_ACQUIRE_MENU_ITEM {
            get {
                return ResourceManager.GetString("IDS_SPEC_MAPPING_ACQUIRE_MENU_ITEM", resourceCulture);
            }
        }

        public static string IDS_SPEC_MAPPING_DESELECT_ALL {
            get {
                return ResourceManager.GetString("IDS_SPEC_MAPPING_DESELECT_ALL", resourceCulture);
            }
        }

        public static string IDS_SPEC_MAPPING_SELECT_ALL {
            get {
                return ResourceManager.GetString("IDS_SPEC_MAPPING_SELECT_ALL", resourceCulture);
            }
        }

        public static string IDS_SPEC_MAPPING_SPEC_CLASS_NAME {
            get {
                return ResourceManager.GetString("IDS_SPEC_MAPPING_SPEC_CLASS_NAME", resourceCulture);
            }
        }

        public static string IDS_SPEC_MAPPING_SPEC_DRIVEN_OFF_MSG1 {
            get {
                return ResourceManager.GetString("IDS_SPEC_MAPPING_SPEC_DRIVEN_OFF_MSG1", resourceCulture);
            }
        }

        public static string IDS_SPEC_MAPPING_SPEC_DRIVEN_OFF_MSG2 {
            get {
                return ResourceManager.GetString("IDS_SPEC_MAPPING_SPEC_DRIVEN_OFF_MSG2", resourceCulture);
            }
        }

        public static string IDS_SPEC_MAPPING_TREENODE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_SPEC_MAPPING_TREENODE_TOOLTIP", resourceCulture);
            }
        }

        public static string IDS_SPEC_PIPING_COMBOBOX_SELECT_PROP {
            get {
                return ResourceManager.GetString("IDS_SPEC_PIPING_COMBOBOX_SELECT_PROP", resourceCulture);
            }
        }

        public static string IDS_SPECIFY_CLASS_NAME {
            get {
                return ResourceManager.GetString("IDS_SPECIFY_CLASS_NAME", resourceCulture);
            }
        }

        public static string IDS_SPECIFY_CLASS_PROP {
            get {
                return ResourceManager.GetString("IDS_SPECIFY_CLASS_PROP", resourceCulture);
            }
        }

        public static string IDS_SPECIFY_DRAWING_CAT {
            get {
                return ResourceManager.GetString("IDS_SPECIFY_DRAWING_CAT", resourceCulture);
            }
        }

        public static string IDS_SPECIFY_DRAWING_PROP {
            get {
                return ResourceManager.GetString("IDS_SPECIFY_DRAWING_PROP", resourceCulture);
            }
        }

        public static string IDS_SPECIFY_PROJECT_CAT {
            get {
                return ResourceManager.GetString("IDS_SPECIFY_PROJECT_CAT", resourceCulture);
            }
        }

        public static string IDS_SPECIFY_PROJECT_PROP {
            get {
                return ResourceManager.GetString("IDS_SPECIFY_PROJECT_PROP", resourceCulture);
            }
        }

        public static string IDS_SPECUPDATE_NOPROP_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_SPECUPDATE_NOPROP_TOOLTIP", resourceCulture);
            }
        }

        public static string IDS_SPECUPDATE_SPECCOMPONENTS {
            get {
                return ResourceManager.GetString("IDS_SPECUPDATE_SPECCOMPONENTS", resourceCulture);
            }
        }

        public static string IDS_SPECUPDATE_TREENODE_HEADERSUFFIX {
            get {
                return ResourceManager.GetString("IDS_SPECUPDATE_TREENODE_HEADERSUFFIX", resourceCulture);
            }
        }

        public static string IDS_SQLSERVER_AUTH_MSG {
            get {
                return ResourceManager.GetString("IDS_SQLSERVER_AUTH_MSG", resourceCulture);
            }
        }

        public static string IDS_STD_DIN {
            get {
                return ResourceManager.GetString("IDS_STD_DIN", resourceCulture);
            }
        }

        public static string IDS_STD_ISA {
            get {
                return ResourceManager.GetString("IDS_STD_ISA", resourceCulture);
            }
        }

        public static string IDS_STD_ISO {
            get {
                return ResourceManager.GetString("IDS_STD_ISO", resourceCulture);
            }
        }

        public static string IDS_STD_JIS {
            get {
                return ResourceManager.GetString("IDS_STD_JIS", resourceCulture);
            }
        }

        public static string IDS_STD_PIP {
            get {
                return ResourceManager.GetString("IDS_STD_PIP", resourceCulture);
            }
        }

        public static string IDS_STD_PIP_METRIC {
            get {
                return ResourceManager.GetString("IDS_STD_PIP_METRIC", resourceCulture);
            }
        }

        public static string IDS_STDPALETTE {
            get {
                return ResourceManager.GetString("IDS_STDPALETTE", resourceCulture);
            }
        }

        public static string IDS_STYLE_FOR_CLASS {
            get {
                return ResourceManager.GetString("IDS_STYLE_FOR_CLASS", resourceCulture);
            }
        }

        public static string IDS_StyleDeleteAlertTitle {
            get {
                return ResourceManager.GetString("IDS_StyleDeleteAlertTitle", resourceCulture);
            }
        }

        public static string IDS_StyleInUse {
            get {
                return ResourceManager.GetString("IDS_StyleInUse", resourceCulture);
            }
        }

        public static string IDS_StyleInUse2 {
            get {
                return ResourceManager.GetString("IDS_StyleInUse2", resourceCulture);
            }
        }

        public static string IDS_Substitution {
            get {
                return ResourceManager.GetString("IDS_Substitution", resourceCulture);
            }
        }

        public static string IDS_SUBTYPE_INFO {
            get {
                return ResourceManager.GetString("IDS_SUBTYPE_INFO", resourceCulture);
            }
        }

        public static string IDS_SupportedStandards {
            get {
                return ResourceManager.GetString("IDS_SupportedStandards", resourceCulture);
            }
        }

        public static string IDS_SYMBOL_DISABLED_PROMPT {
            get {
                return ResourceManager.GetString("IDS_SYMBOL_DISABLED_PROMPT", resourceCulture);
            }
        }

        public static string IDS_SYMBOL_NAME_IN_USE_CAPTION {
            get {
                return ResourceManager.GetString("IDS_SYMBOL_NAME_IN_USE_CAPTION", resourceCulture);
            }
        }

        public static string IDS_SYMBOL_NAME_INVALIDATE {
            get {
                return ResourceManager.GetString("IDS_SYMBOL_NAME_INVALIDATE", resourceCulture);
            }
        }

        public static string IDS_SYNC_BROKEN_OPC_1 {
            get {
                return ResourceManager.GetString("IDS_SYNC_BROKEN_OPC_1", resourceCulture);
            }
        }

        public static string IDS_SYNC_BROKEN_OPC_2 {
            get {
                return ResourceManager.GetString("IDS_SYNC_BROKEN_OPC_2", resourceCulture);
            }
        }

        public static string IDS_SYNC_DOC_LOCAL_FILE_EXISTS {
            get {
                return ResourceManager.GetString("IDS_SYNC_DOC_LOCAL_FILE_EXISTS", resourceCulture);
            }
        }

        public static string IDS_SYNC_DOC_LOCAL_FILE_RENAME_FAILED {
            get {
                return ResourceManager.GetString("IDS_SYNC_DOC_LOCAL_FILE_RENAME_FAILED", resourceCulture);
            }
        }

        public static string IDS_SYNC_DOC_LOCAL_FILE_RENAMED {
            get {
                return ResourceManager.GetString("IDS_SYNC_DOC_LOCAL_FILE_RENAMED", resourceCulture);
            }
        }

        public static string IDS_SYNC_DOC_SERVER_FILE_EXISTS {
            get {
                return ResourceManager.GetString("IDS_SYNC_DOC_SERVER_FILE_EXISTS", resourceCulture);
            }
        }

        public static string IDS_SYNC_DUPLICATED_TAG {
            get {
                return ResourceManager.GetString("IDS_SYNC_DUPLICATED_TAG", resourceCulture);
            }
        }

        public static string IDS_SYNC_DUPLICATED_TAG_SERVERPROJECT {
            get {
                return ResourceManager.GetString("IDS_SYNC_DUPLICATED_TAG_SERVERPROJECT", resourceCulture);
            }
        }

        public static string IDS_SYNC_LOG_EXCEPTION {
            get {
                return ResourceManager.GetString("IDS_SYNC_LOG_EXCEPTION", resourceCulture);
            }
        }

        public static string IDS_SYNC_LOG_FOOTER {
            get {
                return ResourceManager.GetString("IDS_SYNC_LOG_FOOTER", resourceCulture);
            }
        }

        public static string IDS_SYNC_LOG_HEADER {
            get {
                return ResourceManager.GetString("IDS_SYNC_LOG_HEADER", resourceCulture);
            }
        }

        public static string IDS_SYNC_LOG_HEADER2 {
            get {
                return ResourceManager.GetString("IDS_SYNC_LOG_HEADER2", resourceCulture);
            }
        }

        public static string IDS_SYNC_LOG_NOCOLUMN {
            get {
                return ResourceManager.GetString("IDS_SYNC_LOG_NOCOLUMN", resourceCulture);
            }
        }

        public static string IDS_SYNC_LOG_NOTABLE {
            get {
                return ResourceManager.GetString("IDS_SYNC_LOG_NOTABLE", resourceCulture);
            }
        }

        public static string IDS_SYNC_NOMATCHING_OPC {
            get {
                return ResourceManager.GetString("IDS_SYNC_NOMATCHING_OPC", resourceCulture);
            }
        }

        public static string IDS_SYNC_OVERRIDDEN_TAG {
            get {
                return ResourceManager.GetString("IDS_SYNC_OVERRIDDEN_TAG", resourceCulture);
            }
        }

        public static string IDS_SYNC_PLACEHOLDER_OPC {
            get {
                return ResourceManager.GetString("IDS_SYNC_PLACEHOLDER_OPC", resourceCulture);
            }
        }

        public static string IDS_SYNC_RELATIONSHIPNOTCREATED {
            get {
                return ResourceManager.GetString("IDS_SYNC_RELATIONSHIPNOTCREATED", resourceCulture);
            }
        }

        public static string IDS_SYNC_TIMEOUT_TEXT {
            get {
                return ResourceManager.GetString("IDS_SYNC_TIMEOUT_TEXT", resourceCulture);
            }
        }

        public static string IDS_SYNC_TIMEOUT_TITLE {
            get {
                return ResourceManager.GetString("IDS_SYNC_TIMEOUT_TITLE", resourceCulture);
            }
        }

        public static string IDS_SYNCHRONIZE_WITH_A360 {
            get {
                return ResourceManager.GetString("IDS_SYNCHRONIZE_WITH_A360", resourceCulture);
            }
        }

        public static string IDS_SYNCHRONIZE_WITH_VAULT {
            get {
                return ResourceManager.GetString("IDS_SYNCHRONIZE_WITH_VAULT", resourceCulture);
            }
        }

        public static string IDS_TAB_ISO_CHECK_GROUP {
            get {
                return ResourceManager.GetString("IDS_TAB_ISO_CHECK_GROUP", resourceCulture);
            }
        }

        public static string IDS_TAB_ISO_FINAL_GROUP {
            get {
                return ResourceManager.GetString("IDS_TAB_ISO_FINAL_GROUP", resourceCulture);
            }
        }

        public static string IDS_TAB_ISO_GROUPING {
            get {
                return ResourceManager.GetString("IDS_TAB_ISO_GROUPING", resourceCulture);
            }
        }

        public static string IDS_TAB_ISO_NAME {
            get {
                return ResourceManager.GetString("IDS_TAB_ISO_NAME", resourceCulture);
            }
        }

        public static string IDS_TAB_ISO_PANEL1_TEXT {
            get {
                return ResourceManager.GetString("IDS_TAB_ISO_PANEL1_TEXT", resourceCulture);
            }
        }

        public static string IDS_TAB_ISO_SPOOL_GROUP {
            get {
                return ResourceManager.GetString("IDS_TAB_ISO_SPOOL_GROUP", resourceCulture);
            }
        }

        public static string IDS_TAB_ISO_STRESS_GROUP {
            get {
                return ResourceManager.GetString("IDS_TAB_ISO_STRESS_GROUP", resourceCulture);
            }
        }

        public static string IDS_TAB_MAIN_NAME {
            get {
                return ResourceManager.GetString("IDS_TAB_MAIN_NAME", resourceCulture);
            }
        }

        public static string IDS_TAB_MAIN_PANEL1_TEXT {
            get {
                return ResourceManager.GetString("IDS_TAB_MAIN_PANEL1_TEXT", resourceCulture);
            }
        }

        public static string IDS_TAB_MAIN_PIPING_GROUPING {
            get {
                return ResourceManager.GetString("IDS_TAB_MAIN_PIPING_GROUPING", resourceCulture);
            }
        }

        public static string IDS_TAB_MAIN_PNID_GROUPING {
            get {
                return ResourceManager.GetString("IDS_TAB_MAIN_PNID_GROUPING", resourceCulture);
            }
        }

        public static string IDS_TAB_ORTHO_GROUPING {
            get {
                return ResourceManager.GetString("IDS_TAB_ORTHO_GROUPING", resourceCulture);
            }
        }

        public static string IDS_TAB_ORTHO_NAME {
            get {
                return ResourceManager.GetString("IDS_TAB_ORTHO_NAME", resourceCulture);
            }
        }

        public static string IDS_TAB_ORTHO_PANEL1_TEXT {
            get {
                return ResourceManager.GetString("IDS_TAB_ORTHO_PANEL1_TEXT", resourceCulture);
            }
        }

        public static string IDS_TABLE_REPLACE_SUFFIX {
            get {
                return ResourceManager.GetString("IDS_TABLE_REPLACE_SUFFIX", resourceCulture);
            }
        }

        public static string IDS_TAG_FORMAT_SETUP_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_TAG_FORMAT_SETUP_DLG_TITLE", resourceCulture);
            }
        }

        public static string IDS_TagDeleteAlertTitle {
            get {
                return ResourceManager.GetString("IDS_TagDeleteAlertTitle", resourceCulture);
            }
        }

        public static string IDS_TAGFORMAT_LESS {
            get {
                return ResourceManager.GetString("IDS_TAGFORMAT_LESS", resourceCulture);
            }
        }

        public static string IDS_TAGFORMAT_MORE {
            get {
                return ResourceManager.GetString("IDS_TAGFORMAT_MORE", resourceCulture);
            }
        }

        public static string IDS_TagFormatName {
            get {
                return ResourceManager.GetString("IDS_TagFormatName", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_CONTENT_FILE1 {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_CONTENT_FILE1", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_CONTENT_FILE2 {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_CONTENT_FILE2", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_CONTENT_SPEC1 {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_CONTENT_SPEC1", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_CONTENT_SPEC2 {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_CONTENT_SPEC2", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_CONTENT1 {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_CONTENT1", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_CONTENT2 {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_CONTENT2", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_FISRT_FILE {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_FISRT_FILE", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_FISRT_SPEC {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_FISRT_SPEC", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_SECOND_FILE {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_SECOND_FILE", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_SECOND_SPEC {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_SECOND_SPEC", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_TITLE_FILE1 {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_TITLE_FILE1", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_TITLE_FILE2 {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_TITLE_FILE2", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_TITLE_SPEC1 {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_TITLE_SPEC1", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_TITLE_SPEC2 {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_TITLE_SPEC2", resourceCulture);
            }
        }

        public static string IDS_TASK_UNDO_CHECKOUT_DWG_TITLE2 {
            get {
                return ResourceManager.GetString("IDS_TASK_UNDO_CHECKOUT_DWG_TITLE2", resourceCulture);
            }
        }

        public static string IDS_TEST_CONNECTION_ERROR_TITLE {
            get {
                return ResourceManager.GetString("IDS_TEST_CONNECTION_ERROR_TITLE", resourceCulture);
            }
        }

        public static string IDS_TEST_CONNECTION_FAILED {
            get {
                return ResourceManager.GetString("IDS_TEST_CONNECTION_FAILED", resourceCulture);
            }
        }

        public static string IDS_TITLE_OPEN_PROJECTS_FROM_A360 {
            get {
                return ResourceManager.GetString("IDS_TITLE_OPEN_PROJECTS_FROM_A360", resourceCulture);
            }
        }

        public static string IDS_TITLES_ALREADY_EXIST {
            get {
                return ResourceManager.GetString("IDS_TITLES_ALREADY_EXIST", resourceCulture);
            }
        }

        public static string IDS_TOGGLE_XREF {
            get {
                return ResourceManager.GetString("IDS_TOGGLE_XREF", resourceCulture);
            }
        }

        public static string IDS_ToolCreatedDlgTitle {
            get {
                return ResourceManager.GetString("IDS_ToolCreatedDlgTitle", resourceCulture);
            }
        }

        public static string IDS_ToolCreateFailedAlert {
            get {
                return ResourceManager.GetString("IDS_ToolCreateFailedAlert", resourceCulture);
            }
        }

        public static string IDS_ToolCreateSuccessAlert {
            get {
                return ResourceManager.GetString("IDS_ToolCreateSuccessAlert", resourceCulture);
            }
        }

        public static string IDS_TOOLTIP_DWG_NOT_PART_OF_CURRENT_PRJ {
            get {
                return ResourceManager.GetString("IDS_TOOLTIP_DWG_NOT_PART_OF_CURRENT_PRJ", resourceCulture);
            }
        }

        public static string IDS_TOOLTIP_DWG_NOT_PIPING {
            get {
                return ResourceManager.GetString("IDS_TOOLTIP_DWG_NOT_PIPING", resourceCulture);
            }
        }

        public static string IDS_TOOLTIP_DWG_NOT_PNID {
            get {
                return ResourceManager.GetString("IDS_TOOLTIP_DWG_NOT_PNID", resourceCulture);
            }
        }

        public static string IDS_TOOLTIP_DWG_PART_OF_CURRENT_PRJ {
            get {
                return ResourceManager.GetString("IDS_TOOLTIP_DWG_PART_OF_CURRENT_PRJ", resourceCulture);
            }
        }

        public static string IDS_TOOLTIP_LOOKUP_CHECKBOX {
            get {
                return ResourceManager.GetString("IDS_TOOLTIP_LOOKUP_CHECKBOX", resourceCulture);
            }
        }

        public static string IDS_TOOLTIP_LOOKUP_ENDCONNECTION {
            get {
                return ResourceManager.GetString("IDS_TOOLTIP_LOOKUP_ENDCONNECTION", resourceCulture);
            }
        }

        public static string IDS_TOOLTIP_LOOKUP_SIZE {
            get {
                return ResourceManager.GetString("IDS_TOOLTIP_LOOKUP_SIZE", resourceCulture);
            }
        }

        public static string IDS_TOOLTIP_PROJECT_ISA_UPDATE_AVAILABLE {
            get {
                return ResourceManager.GetString("IDS_TOOLTIP_PROJECT_ISA_UPDATE_AVAILABLE", resourceCulture);
            }
        }

        public static string IDS_TREE_GROUP_MISC_FILES {
            get {
                return ResourceManager.GetString("IDS_TREE_GROUP_MISC_FILES", resourceCulture);
            }
        }

        public static string IDS_TREE_GROUP_PIPE_SPECS {
            get {
                return ResourceManager.GetString("IDS_TREE_GROUP_PIPE_SPECS", resourceCulture);
            }
        }

        public static string IDS_TREE_GROUP_PIPING {
            get {
                return ResourceManager.GetString("IDS_TREE_GROUP_PIPING", resourceCulture);
            }
        }

        public static string IDS_TREE_GROUP_PNID {
            get {
                return ResourceManager.GetString("IDS_TREE_GROUP_PNID", resourceCulture);
            }
        }

        public static string IDS_TRUE {
            get {
                return ResourceManager.GetString("IDS_TRUE", resourceCulture);
            }
        }

        public static string IDS_UNASSIGNED {
            get {
                return ResourceManager.GetString("IDS_UNASSIGNED", resourceCulture);
            }
        }

        public static string IDS_UNDO_CHECKOUT_TITLE {
            get {
                return ResourceManager.GetString("IDS_UNDO_CHECKOUT_TITLE", resourceCulture);
            }
        }

        public static string IDS_UNITED_STATES {
            get {
                return ResourceManager.GetString("IDS_UNITED_STATES", resourceCulture);
            }
        }

        public static string IDS_UNKNOWN_MSG {
            get {
                return ResourceManager.GetString("IDS_UNKNOWN_MSG", resourceCulture);
            }
        }

        public static string IDS_UP_TO_DATE_TOOLTIP_DETAILS {
            get {
                return ResourceManager.GetString("IDS_UP_TO_DATE_TOOLTIP_DETAILS", resourceCulture);
            }
        }

        public static string IDS_UPDATE_EXSITING_SELECTION_LIST {
            get {
                return ResourceManager.GetString("IDS_UPDATE_EXSITING_SELECTION_LIST", resourceCulture);
            }
        }

        public static string IDS_UPDATE_VIEW_MSG {
            get {
                return ResourceManager.GetString("IDS_UPDATE_VIEW_MSG", resourceCulture);
            }
        }

        public static string IDS_UPDATE_VIEW_TOOLTIP_DETAILS {
            get {
                return ResourceManager.GetString("IDS_UPDATE_VIEW_TOOLTIP_DETAILS", resourceCulture);
            }
        }

        public static string IDS_UPDATE_VIEW_TOOLTIP_TITLE {
            get {
                return ResourceManager.GetString("IDS_UPDATE_VIEW_TOOLTIP_TITLE", resourceCulture);
            }
        }

        public static string IDS_USE_PRJ_STD_TP_GROUP {
            get {
                return ResourceManager.GetString("IDS_USE_PRJ_STD_TP_GROUP", resourceCulture);
            }
        }

        public static string IDS_USERNAME_EMPTY {
            get {
                return ResourceManager.GetString("IDS_USERNAME_EMPTY", resourceCulture);
            }
        }

        public static string IDS_USERNAME_HAS_INVALID_CHAR {
            get {
                return ResourceManager.GetString("IDS_USERNAME_HAS_INVALID_CHAR", resourceCulture);
            }
        }

        public static string IDS_USERNAME_IS_TOO_LONG {
            get {
                return ResourceManager.GetString("IDS_USERNAME_IS_TOO_LONG", resourceCulture);
            }
        }

        public static string IDS_VALIDATION_ERRORS {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_ERRORS", resourceCulture);
            }
        }

        public static string IDS_VALIDATION_INFORMATION_1 {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_INFORMATION_1", resourceCulture);
            }
        }

        public static string IDS_VALIDATION_INFORMATION_2 {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_INFORMATION_2", resourceCulture);
            }
        }

        public static string IDS_VAULT_10MINUTES {
            get {
                return ResourceManager.GetString("IDS_VAULT_10MINUTES", resourceCulture);
            }
        }

        public static string IDS_VAULT_30MINUTES {
            get {
                return ResourceManager.GetString("IDS_VAULT_30MINUTES", resourceCulture);
            }
        }

        public static string IDS_VAULT_30SECS {
            get {
                return ResourceManager.GetString("IDS_VAULT_30SECS", resourceCulture);
            }
        }

        public static string IDS_VAULT_5MINUTES {
            get {
                return ResourceManager.GetString("IDS_VAULT_5MINUTES", resourceCulture);
            }
        }

        public static string IDS_VAULT_ALLOW_SHARED_WS_TD_CONTENT {
            get {
                return ResourceManager.GetString("IDS_VAULT_ALLOW_SHARED_WS_TD_CONTENT", resourceCulture);
            }
        }

        public static string IDS_VAULT_ALLOW_SHARED_WS_TD_MAIN {
            get {
                return ResourceManager.GetString("IDS_VAULT_ALLOW_SHARED_WS_TD_MAIN", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
