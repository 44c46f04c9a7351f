namespace Autodesk.ProcessPower.ProjectManagerUI {
    public partial class LocalResources {
        
        public static string IDS_MIGRATION_VIEWLOGTEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_VIEWLOGTEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION3D_DRAWING_HEADER {
            get {
                return ResourceManager.GetString("IDS_MIGRATION3D_DRAWING_HEADER", resourceCulture);
            }
        }
        
        public static string IDS_MIRGATE_PROJ_TITLE {
            get {
                return ResourceManager.GetString("IDS_MIRGATE_PROJ_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_MISSING_FILE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_MISSING_FILE_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_MODIFY_COMPLEX_JOINT_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_MODIFY_COMPLEX_JOINT_DLG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_MODIFY_JOINT_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_MODIFY_JOINT_DLG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_MODIFY_REPORT_SUBJECT_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_MODIFY_REPORT_SUBJECT_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_MOVE_PROPERTY_DOWN {
            get {
                return ResourceManager.GetString("IDS_MOVE_PROPERTY_DOWN", resourceCulture);
            }
        }
        
        public static string IDS_MOVE_PROPERTY_UP {
            get {
                return ResourceManager.GetString("IDS_MOVE_PROPERTY_UP", resourceCulture);
            }
        }
        
        public static string IDS_MSG_DETACH_PROJECT_COMPLETED {
            get {
                return ResourceManager.GetString("IDS_MSG_DETACH_PROJECT_COMPLETED", resourceCulture);
            }
        }
        
        public static string IDS_MSG_EXIT_WIZARD_CONFIRM {
            get {
                return ResourceManager.GetString("IDS_MSG_EXIT_WIZARD_CONFIRM", resourceCulture);
            }
        }
        
        public static string IDS_MSG_PROJECT_IS_UP_TO_DATE {
            get {
                return ResourceManager.GetString("IDS_MSG_PROJECT_IS_UP_TO_DATE", resourceCulture);
            }
        }
        
        public static string IDS_MULTIUSER_MESSAGE_CRITICALERROR {
            get {
                return ResourceManager.GetString("IDS_MULTIUSER_MESSAGE_CRITICALERROR", resourceCulture);
            }
        }
        
        public static string IDS_MULTIUSER_MESSAGE_PROJECTINUSE {
            get {
                return ResourceManager.GetString("IDS_MULTIUSER_MESSAGE_PROJECTINUSE", resourceCulture);
            }
        }
        
        public static string IDS_MULTIUSER_MESSAGE_UNABLEPERFORM {
            get {
                return ResourceManager.GetString("IDS_MULTIUSER_MESSAGE_UNABLEPERFORM", resourceCulture);
            }
        }
        
        public static string IDS_MULTIUSER_TITLE_CRITICALERROR {
            get {
                return ResourceManager.GetString("IDS_MULTIUSER_TITLE_CRITICALERROR", resourceCulture);
            }
        }
        
        public static string IDS_MULTIUSER_TITLE_PROJECTINUSE {
            get {
                return ResourceManager.GetString("IDS_MULTIUSER_TITLE_PROJECTINUSE", resourceCulture);
            }
        }
        
        public static string IDS_MULTIUSER_TITLE_UNABLEPERFORM {
            get {
                return ResourceManager.GetString("IDS_MULTIUSER_TITLE_UNABLEPERFORM", resourceCulture);
            }
        }
        
        public static string IDS_New_Drawing {
            get {
                return ResourceManager.GetString("IDS_New_Drawing", resourceCulture);
            }
        }
        
        public static string IDS_NEW_FOLDER_TITLE {
            get {
                return ResourceManager.GetString("IDS_NEW_FOLDER_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_New_Iso_Drawing {
            get {
                return ResourceManager.GetString("IDS_New_Iso_Drawing", resourceCulture);
            }
        }
        
        public static string IDS_New_ortho_dwg {
            get {
                return ResourceManager.GetString("IDS_New_ortho_dwg", resourceCulture);
            }
        }
        
        public static string IDS_NewProject {
            get {
                return ResourceManager.GetString("IDS_NewProject", resourceCulture);
            }
        }
        
        public static string IDS_NEWPROJECT_WIZARD_DBSETTINGS {
            get {
                return ResourceManager.GetString("IDS_NEWPROJECT_WIZARD_DBSETTINGS", resourceCulture);
            }
        }
        
        public static string IDS_NEWPROJECTWIZARD_FINISH {
            get {
                return ResourceManager.GetString("IDS_NEWPROJECTWIZARD_FINISH", resourceCulture);
            }
        }
        
        public static string IDS_NEWPROJECTWIZARD_P3D {
            get {
                return ResourceManager.GetString("IDS_NEWPROJECTWIZARD_P3D", resourceCulture);
            }
        }
        
        public static string IDS_NEWPROJECTWIZARD_PAGE_TITLE_1 {
            get {
                return ResourceManager.GetString("IDS_NEWPROJECTWIZARD_PAGE_TITLE_1", resourceCulture);
            }
        }
        
        public static string IDS_NEWPROJECTWIZARD_PAGE_TITLE_2 {
            get {
                return ResourceManager.GetString("IDS_NEWPROJECTWIZARD_PAGE_TITLE_2", resourceCulture);
            }
        }
        
        public static string IDS_NEWPROJECTWIZARD_PAGE_TITLE_3 {
            get {
                return ResourceManager.GetString("IDS_NEWPROJECTWIZARD_PAGE_TITLE_3", resourceCulture);
            }
        }
        
        public static string IDS_NEWPROJECTWIZARD_PAGE_TITLE_4 {
            get {
                return ResourceManager.GetString("IDS_NEWPROJECTWIZARD_PAGE_TITLE_4", resourceCulture);
            }
        }
        
        public static string IDS_NEWPROJECTWIZARD_PAGE_TITLE_5 {
            get {
                return ResourceManager.GetString("IDS_NEWPROJECTWIZARD_PAGE_TITLE_5", resourceCulture);
            }
        }
        
        public static string IDS_NEWPROJECTWIZARD_PAGE_TITLE_6 {
            get {
                return ResourceManager.GetString("IDS_NEWPROJECTWIZARD_PAGE_TITLE_6", resourceCulture);
            }
        }
        
        public static string IDS_NEWPROJECTWIZARD_PID {
            get {
                return ResourceManager.GetString("IDS_NEWPROJECTWIZARD_PID", resourceCulture);
            }
        }
        
        public static string IDS_NEWPROJECTWIZARD_UNITS {
            get {
                return ResourceManager.GetString("IDS_NEWPROJECTWIZARD_UNITS", resourceCulture);
            }
        }
        
        public static string IDS_NEWPROJECTWIZARD_WELCOME {
            get {
                return ResourceManager.GetString("IDS_NEWPROJECTWIZARD_WELCOME", resourceCulture);
            }
        }
        
        public static string IDS_NO_DATABASENAME {
            get {
                return ResourceManager.GetString("IDS_NO_DATABASENAME", resourceCulture);
            }
        }
        
        public static string IDS_NO_MAPPING {
            get {
                return ResourceManager.GetString("IDS_NO_MAPPING", resourceCulture);
            }
        }
        
        public static string IDS_NO_SERVERINSTANCE {
            get {
                return ResourceManager.GetString("IDS_NO_SERVERINSTANCE", resourceCulture);
            }
        }
        
        public static string IDS_NON_PRJ_DWG_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("IDS_NON_PRJ_DWG_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_NONE {
            get {
                return ResourceManager.GetString("IDS_NONE", resourceCulture);
            }
        }
        
        public static string IDS_NOTES_SYMBOLS_IN_INCH {
            get {
                return ResourceManager.GetString("IDS_NOTES_SYMBOLS_IN_INCH", resourceCulture);
            }
        }
        
        public static string IDS_NOTES_SYMBOLS_IN_MM {
            get {
                return ResourceManager.GetString("IDS_NOTES_SYMBOLS_IN_MM", resourceCulture);
            }
        }
        
        public static string IDS_ObjectDefinition_DuplicateAlert {
            get {
                return ResourceManager.GetString("IDS_ObjectDefinition_DuplicateAlert", resourceCulture);
            }
        }
        
        public static string IDS_ObjectDefinition_DuplicateTitle {
            get {
                return ResourceManager.GetString("IDS_ObjectDefinition_DuplicateTitle", resourceCulture);
            }
        }
        
        public static string IDS_OFV_DLG_ERR_NONE_SELECTED {
            get {
                return ResourceManager.GetString("IDS_OFV_DLG_ERR_NONE_SELECTED", resourceCulture);
            }
        }
        
        public static string IDS_OFV_DLG_LAST_MODIFIED {
            get {
                return ResourceManager.GetString("IDS_OFV_DLG_LAST_MODIFIED", resourceCulture);
            }
        }
        
        public static string IDS_OFV_DLG_LAST_MODIFIED_BY_FMT {
            get {
                return ResourceManager.GetString("IDS_OFV_DLG_LAST_MODIFIED_BY_FMT", resourceCulture);
            }
        }
        
        public static string IDS_OFV_DLG_LOCALWS_FMT {
            get {
                return ResourceManager.GetString("IDS_OFV_DLG_LOCALWS_FMT", resourceCulture);
            }
        }
        
        public static string IDS_OFV_DLG_PRJ_DESC {
            get {
                return ResourceManager.GetString("IDS_OFV_DLG_PRJ_DESC", resourceCulture);
            }
        }
        
        public static string IDS_OFV_DLG_PROJECT_NAME {
            get {
                return ResourceManager.GetString("IDS_OFV_DLG_PROJECT_NAME", resourceCulture);
            }
        }
        
        public static string IDS_OFV_DLG_SERVER_LABEL_FMT {
            get {
                return ResourceManager.GetString("IDS_OFV_DLG_SERVER_LABEL_FMT", resourceCulture);
            }
        }
        
        public static string IDS_OFV_DLG_VAULT_FOLDER_PATH {
            get {
                return ResourceManager.GetString("IDS_OFV_DLG_VAULT_FOLDER_PATH", resourceCulture);
            }
        }
        
        public static string IDS_OOPS_MORE_INFO {
            get {
                return ResourceManager.GetString("IDS_OOPS_MORE_INFO", resourceCulture);
            }
        }
        
        public static string IDS_OPEN_FROM_A360 {
            get {
                return ResourceManager.GetString("IDS_OPEN_FROM_A360", resourceCulture);
            }
        }
        
        public static string IDS_OPEN_PROJECT_CANCEL {
            get {
                return ResourceManager.GetString("IDS_OPEN_PROJECT_CANCEL", resourceCulture);
            }
        }
        
        public static string IDS_OPEN_PROJECT_CANCEL_MORE_INFO {
            get {
                return ResourceManager.GetString("IDS_OPEN_PROJECT_CANCEL_MORE_INFO", resourceCulture);
            }
        }
        
        public static string IDS_OPEN_PROJECT_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_OPEN_PROJECT_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_OPEN_PROJECT_PROMPT {
            get {
                return ResourceManager.GetString("IDS_OPEN_PROJECT_PROMPT", resourceCulture);
            }
        }
        
        public static string IDS_OPEN_PROJECT_RECYCLE_BIN {
            get {
                return ResourceManager.GetString("IDS_OPEN_PROJECT_RECYCLE_BIN", resourceCulture);
            }
        }
        
        public static string IDS_OPEN_PROJECT_RECYCLE_BIN_HREF {
            get {
                return ResourceManager.GetString("IDS_OPEN_PROJECT_RECYCLE_BIN_HREF", resourceCulture);
            }
        }
        
        public static string IDS_OPEN_PROJECT_SUCCESS {
            get {
                return ResourceManager.GetString("IDS_OPEN_PROJECT_SUCCESS", resourceCulture);
            }
        }
        
        public static string IDS_OPEN_PROJECT_SUCCESS_MORE_INFO {
            get {
                return ResourceManager.GetString("IDS_OPEN_PROJECT_SUCCESS_MORE_INFO", resourceCulture);
            }
        }
        
        public static string IDS_OPENDWG_LOCKED_PROMPT {
            get {
                return ResourceManager.GetString("IDS_OPENDWG_LOCKED_PROMPT", resourceCulture);
            }
        }
        
        public static string IDS_OPENDWG_READONLY_PROMPT {
            get {
                return ResourceManager.GetString("IDS_OPENDWG_READONLY_PROMPT", resourceCulture);
            }
        }
        
        public static string IDS_OpenFromVault {
            get {
                return ResourceManager.GetString("IDS_OpenFromVault", resourceCulture);
            }
        }
        
        public static string IDS_OpenProject {
            get {
                return ResourceManager.GetString("IDS_OpenProject", resourceCulture);
            }
        }
        
        public static string IDS_OPTION_AUDIT_DATABASE {
            get {
                return ResourceManager.GetString("IDS_OPTION_AUDIT_DATABASE", resourceCulture);
            }
        }
        
        public static string IDS_OPTION_AUTOCHECKIN {
            get {
                return ResourceManager.GetString("IDS_OPTION_AUTOCHECKIN", resourceCulture);
            }
        }
        
        public static string IDS_OPTION_UPDATE_MISSING_MODELS_ORTHOS {
            get {
                return ResourceManager.GetString("IDS_OPTION_UPDATE_MISSING_MODELS_ORTHOS", resourceCulture);
            }
        }
        
        public static string IDS_OPTION_UPDATE_UPTODATE_ORTHOS {
            get {
                return ResourceManager.GetString("IDS_OPTION_UPDATE_UPTODATE_ORTHOS", resourceCulture);
            }
        }
        
        public static string IDS_ORTHO_ERROR_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ORTHO_ERROR_DLG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ORTHO_OPTS_HIDDENLINE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_ORTHO_OPTS_HIDDENLINE_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_ORTHO_PREVIEW_BROWSE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_ORTHO_PREVIEW_BROWSE_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_ORTHO_TITLEBLK_FILE_MISSING {
            get {
                return ResourceManager.GetString("IDS_ORTHO_TITLEBLK_FILE_MISSING", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_DRAWINGS_FAILED {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_DRAWINGS_FAILED", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_DRAWINGS_UPDATED {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_DRAWINGS_UPDATED", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_MISSING_APPLICATIONS {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_MISSING_APPLICATIONS", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_MISSING_MODELS {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_MISSING_MODELS", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_UI_CANCELLING {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_UI_CANCELLING", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_UI_CHECKOUT_DWG_MSG {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_UI_CHECKOUT_DWG_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_UI_OPENING_MSG {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_UI_OPENING_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_UI_REMAIN_DWG_MSG {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_UI_REMAIN_DWG_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_UI_SAVING_MSG {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_UI_SAVING_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_UI_STEP1_MSG {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_UI_STEP1_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_UI_STEP2_MSG {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_UI_STEP2_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_UI_STEP3_MSG {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_UI_STEP3_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_UI_STEP4_MSG {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_UI_STEP4_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_UI_STEP5_MSG {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_UI_STEP5_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_UI_UPDATE_DWG_MSG {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_UI_UPDATE_DWG_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_UI_UPDATING_MSG {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_UI_UPDATING_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_VIEW_FAILED {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_VIEW_FAILED", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_VIEW_UP_TO_DATE {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_VIEW_UP_TO_DATE", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_VIEW_UPDATED {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_VIEW_UPDATED", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_VIEWS_FAILED {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_VIEWS_FAILED", resourceCulture);
            }
        }
        
        public static string IDS_ORTHOUPDATE_VIEWS_UPDATED {
            get {
                return ResourceManager.GetString("IDS_ORTHOUPDATE_VIEWS_UPDATED", resourceCulture);
            }
        }
        
        public static string IDS_OVERWRITE_BLK_DEF {
            get {
                return ResourceManager.GetString("IDS_OVERWRITE_BLK_DEF", resourceCulture);
            }
        }
        
        public static string IDS_P30PROGRESS_OPENINGPROJECT {
            get {
                return ResourceManager.GetString("IDS_P30PROGRESS_OPENINGPROJECT", resourceCulture);
            }
        }
        
        public static string IDS_P30PROGRESS_OPENINGPROJECTMSG {
            get {
                return ResourceManager.GetString("IDS_P30PROGRESS_OPENINGPROJECTMSG", resourceCulture);
            }
        }
        
        public static string IDS_P360_CHECKIN_ONCLOSE {
            get {
                return ResourceManager.GetString("IDS_P360_CHECKIN_ONCLOSE", resourceCulture);
            }
        }
        
        public static string IDS_P360_CHECKIN_ONSAVE {
            get {
                return ResourceManager.GetString("IDS_P360_CHECKIN_ONSAVE", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_CONFLICTRESOLVED {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_CONFLICTRESOLVED", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_CONFLICTRESOLVED_MAIN {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_CONFLICTRESOLVED_MAIN", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_CONFLICTRESOLVED_SUB2 {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_CONFLICTRESOLVED_SUB2", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_HIDEDETAILS {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_HIDEDETAILS", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_LINKTOLOGFILE {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_LINKTOLOGFILE", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_LINKTOLOGFILE_SINGLECONFLICT {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_LINKTOLOGFILE_SINGLECONFLICT", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_SHOWDETAILS {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_SHOWDETAILS", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_DETAILS {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_SINGLETAGCONFLICTRESOLVED {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_SINGLETAGCONFLICTRESOLVED", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_SINGLETAGCONFLICTRESOLVED_MAIN {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_SINGLETAGCONFLICTRESOLVED_MAIN", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_SINGLETAGCONFLICTRESOLVED_SUB1 {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_SINGLETAGCONFLICTRESOLVED_SUB1", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_SINGLETAGCONFLICTRESOLVED_SUB2 {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_SINGLETAGCONFLICTRESOLVED_SUB2", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_TAGCONFLICTRESOLVED {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_TAGCONFLICTRESOLVED", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_TAGCONFLICTRESOLVED_MAIN {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_TAGCONFLICTRESOLVED_MAIN", resourceCulture);
            }
        }
        
        public static string IDS_P360_MERGECONFLICT_TAGCONFLICTRESOLVED_SUB2 {
            get {
                return ResourceManager.GetString("IDS_P360_MERGECONFLICT_TAGCONFLICTRESOLVED_SUB2", resourceCulture);
            }
        }
        
        public static string IDS_P360_NO_DOC_CONTROL_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_P360_NO_DOC_CONTROL_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_P360_NOT_CHECKOUT_NEWER_VERSION_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_P360_NOT_CHECKOUT_NEWER_VERSION_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_P360_OFFLINE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_P360_OFFLINE_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_P360_OFFLINE_TOOLTIP_SECONDARY {
            get {
                return ResourceManager.GetString("IDS_P360_OFFLINE_TOOLTIP_SECONDARY", resourceCulture);
            }
        }
        
        public static string IDS_P360_SYNC_BUBBLE_HEADER {
            get {
                return ResourceManager.GetString("IDS_P360_SYNC_BUBBLE_HEADER", resourceCulture);
            }
        }
        
        public static string IDS_P360_SYNC_BUBBLE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_P360_SYNC_BUBBLE_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_P360_SYNC_CONFLICTS_BUBBLE_LINK {
            get {
                return ResourceManager.GetString("IDS_P360_SYNC_CONFLICTS_BUBBLE_LINK", resourceCulture);
            }
        }
        
        public static string IDS_P360_SYNC_CONFLICTS_BUBBLE_TEXT {
            get {
                return ResourceManager.GetString("IDS_P360_SYNC_CONFLICTS_BUBBLE_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_P360_SYNC_CONFLICTS_BUBBLE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_P360_SYNC_CONFLICTS_BUBBLE_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_P360_SYNC_CONFLICTS_HEADER {
            get {
                return ResourceManager.GetString("IDS_P360_SYNC_CONFLICTS_HEADER", resourceCulture);
            }
        }
        
        public static string IDS_P360_USER_CHECKOUT_OFFLINE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_P360_USER_CHECKOUT_OFFLINE_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_A360PROJECTBRACKETED {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_A360PROJECTBRACKETED", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_A360PROJECTTOOLTIP {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_A360PROJECTTOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_ALREADYP360PROJECT {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_ALREADYP360PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_ALREADYP360PROJECTEXP {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_ALREADYP360PROJECTEXP", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_ALREADYVAULTPROJECT {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_ALREADYVAULTPROJECT", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_ALREADYVAULTPROJECTEXP {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_ALREADYVAULTPROJECTEXP", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_CONVERSIONERROR {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_CONVERSIONERROR", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_DRAWINGOPEN {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_DRAWINGOPEN", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_ERRORDURINGLOGIN {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_ERRORDURINGLOGIN", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_NOPLANTPROJECT {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_NOPLANTPROJECT", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_NOPLANTPROJECTEXP {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_NOPLANTPROJECTEXP", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_PERMISSIONERROR {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_PERMISSIONERROR", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_PERMISSIONERROREXP {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_PERMISSIONERROREXP", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_PROJECTPARTMISSING {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_PROJECTPARTMISSING", resourceCulture);
            }
        }
        
        public static string IDS_P360LOGIN_UNKNOWNERROR {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_UNKNOWNERROR", resourceCulture);
            }
        }
        
        public static string IDS_P360OPTIONS_15MINUTES {
            get {
                return ResourceManager.GetString("IDS_P360OPTIONS_15MINUTES", resourceCulture);
            }
        }
        
        public static string IDS_P360OPTIONS_2HOURS {
            get {
                return ResourceManager.GetString("IDS_P360OPTIONS_2HOURS", resourceCulture);
            }
        }
        
        public static string IDS_P360OPTIONS_30MINUTES {
            get {
                return ResourceManager.GetString("IDS_P360OPTIONS_30MINUTES", resourceCulture);
            }
        }
        
        public static string IDS_P360OPTIONS_30SECONDS {
            get {
                return ResourceManager.GetString("IDS_P360OPTIONS_30SECONDS", resourceCulture);
            }
        }
        
        public static string IDS_P360OPTIONS_5MINUTES {
            get {
                return ResourceManager.GetString("IDS_P360OPTIONS_5MINUTES", resourceCulture);
            }
        }
        
        public static string IDS_P360OPTIONS_HOUR {
            get {
                return ResourceManager.GetString("IDS_P360OPTIONS_HOUR", resourceCulture);
            }
        }
        
        public static string IDS_P360OPTIONS_MANUALLY {
            get {
                return ResourceManager.GetString("IDS_P360OPTIONS_MANUALLY", resourceCulture);
            }
        }
        
        public static string IDS_P360OPTIONS_MINUTE {
            get {
                return ResourceManager.GetString("IDS_P360OPTIONS_MINUTE", resourceCulture);
            }
        }
        
        public static string IDS_P360OPTIONS_WHENDRAWINGISCLOSED {
            get {
                return ResourceManager.GetString("IDS_P360OPTIONS_WHENDRAWINGISCLOSED", resourceCulture);
            }
        }
    }
}
