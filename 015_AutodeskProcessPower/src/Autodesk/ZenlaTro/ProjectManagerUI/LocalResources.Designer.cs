namespace Autodesk.ProcessPower.ProjectManagerUI {
    public partial class LocalResources {
        
        public static string IDS_ISOTBATTRIBUTE_DELBUTTONTOOLTIP {
            get {
                return ResourceManager.GetString("IDS_ISOTBATTRIBUTE_DELBUTTONTOOLTIP", resourceCulture);
            }
        }

        public static string IDS_ISOTBTABLESETUP_ORTHO_TABLETYPE_GROUPBY_DEFAULT {
            get {
                return ResourceManager.GetString("IDS_ISOTBTABLESETUP_ORTHO_TABLETYPE_GROUPBY_DEFAULT", resourceCulture);
            }
        }

        public static string IDS_ISOTBTABLESETUP_ORTHO_TABLETYPE_GROUPBY_MIXED {
            get {
                return ResourceManager.GetString("IDS_ISOTBTABLESETUP_ORTHO_TABLETYPE_GROUPBY_MIXED", resourceCulture);
            }
        }

        public static string IDS_ITEMS_MOVEDOWN {
            get {
                return ResourceManager.GetString("IDS_ITEMS_MOVEDOWN", resourceCulture);
            }
        }

        public static string IDS_ITEMS_MOVEUP {
            get {
                return ResourceManager.GetString("IDS_ITEMS_MOVEUP", resourceCulture);
            }
        }

        public static string IDS_JIS_MET {
            get {
                return ResourceManager.GetString("IDS_JIS_MET", resourceCulture);
            }
        }

        public static string IDS_JOINT {
            get {
                return ResourceManager.GetString("IDS_JOINT", resourceCulture);
            }
        }

        public static string IDS_JOINT_DIALOG_ADD {
            get {
                return ResourceManager.GetString("IDS_JOINT_DIALOG_ADD", resourceCulture);
            }
        }

        public static string IDS_JOINT_DIALOG_MODIFY {
            get {
                return ResourceManager.GetString("IDS_JOINT_DIALOG_MODIFY", resourceCulture);
            }
        }

        public static string IDS_JOINT_INVALID {
            get {
                return ResourceManager.GetString("IDS_JOINT_INVALID", resourceCulture);
            }
        }

        public static string IDS_JOINT_INVALID_DLG {
            get {
                return ResourceManager.GetString("IDS_JOINT_INVALID_DLG", resourceCulture);
            }
        }

        public static string IDS_JOINT_PARSE_ERROR {
            get {
                return ResourceManager.GetString("IDS_JOINT_PARSE_ERROR", resourceCulture);
            }
        }

        public static string IDS_JOINT_UNNAMED {
            get {
                return ResourceManager.GetString("IDS_JOINT_UNNAMED", resourceCulture);
            }
        }
        public static string IDS_JOINTPROP_MATCHING_VALUES_FOR {
            get {
                return ResourceManager.GetString("IDS_JOINTPROP_MATCHING_VALUES_FOR", resourceCulture);
            }
        }
        
        public static string IDS_KeywordAlert {
            get {
                return ResourceManager.GetString("IDS_KeywordAlert", resourceCulture);
            }
        }
        
        public static string IDS_KeywordDlgTitle {
            get {
                return ResourceManager.GetString("IDS_KeywordDlgTitle", resourceCulture);
            }
        }

        public static string IDS_LASTUSEDVALUE {
            get {
                return ResourceManager.GetString("IDS_LASTUSEDVALUE", resourceCulture);
            }
        }

        public static string IDS_LAUNCH_VAULT_CAPTION {
            get {
                return ResourceManager.GetString("IDS_LAUNCH_VAULT_CAPTION", resourceCulture);
            }
        }

        public static string IDS_LAUNCH_VAULT_FAIL_CAPTION {
            get {
                return ResourceManager.GetString("IDS_LAUNCH_VAULT_FAIL_CAPTION", resourceCulture);
            }
        }

        public static string IDS_LAUNCH_VAULT_FAIL_CONTENT {
            get {
                return ResourceManager.GetString("IDS_LAUNCH_VAULT_FAIL_CONTENT", resourceCulture);
            }
        }
        public static string IDS_LAUNCH_VAULT_FAIL_MAIN {
            get {
                return ResourceManager.GetString("IDS_LAUNCH_VAULT_FAIL_MAIN", resourceCulture);
            }
        }
        
        public static string IDS_LAYER_COLOR_AUTOMATION_DEFAULT_SCHEME_NAME {
            get {
                return ResourceManager.GetString("IDS_LAYER_COLOR_AUTOMATION_DEFAULT_SCHEME_NAME", resourceCulture);
            }
        }
        
        public static string IDS_LAYERCOLORDLG_COLOR_BY_PROP_LAYER {
            get {
                return ResourceManager.GetString("IDS_LAYERCOLORDLG_COLOR_BY_PROP_LAYER", resourceCulture);
            }
        }

        public static string IDS_LBL_P360_PATH {
            get {
                return ResourceManager.GetString("IDS_LBL_P360_PATH", resourceCulture);
            }
        }

        public static string IDS_LBL_SELECT_TEMPLATE_PROJECT_FILE {
            get {
                return ResourceManager.GetString("IDS_LBL_SELECT_TEMPLATE_PROJECT_FILE", resourceCulture);
            }
        }

        public static string IDS_LBL_SELECT_VAULT_TEMPLATE_PROJ {
            get {
                return ResourceManager.GetString("IDS_LBL_SELECT_VAULT_TEMPLATE_PROJ", resourceCulture);
            }
        }

        public static string IDS_LINE_NUM_TAG {
            get {
                return ResourceManager.GetString("IDS_LINE_NUM_TAG", resourceCulture);
            }
        }

        public static string IDS_link_to_drawing {
            get {
                return ResourceManager.GetString("IDS_link_to_drawing", resourceCulture);
            }
        }

        public static string IDS_Link_to_ortho_dwg {
            get {
                return ResourceManager.GetString("IDS_Link_to_ortho_dwg", resourceCulture);
            }
        }

        public static string IDS_LINKTP_CMD_FEEDBACK {
            get {
                return ResourceManager.GetString("IDS_LINKTP_CMD_FEEDBACK", resourceCulture);
            }
        }
        
        public static string IDS_LINKTP_PROMPT_OPTION {
            get {
                return ResourceManager.GetString("IDS_LINKTP_PROMPT_OPTION", resourceCulture);
            }
        }

        public static string IDS_LIST_ALL_ACCOUNTS {
            get {
                return ResourceManager.GetString("IDS_LIST_ALL_ACCOUNTS", resourceCulture);
            }
        }

        public static string IDS_LIST_ALL_PROJECTS {
            get {
                return ResourceManager.GetString("IDS_LIST_ALL_PROJECTS", resourceCulture);
            }
        }

        public static string IDS_LIST_NO_PROJECT {
            get {
                return ResourceManager.GetString("IDS_LIST_NO_PROJECT", resourceCulture);
            }
        }
        public static string IDS_LIST_NO_PROJECT_MORE_INFO {
            get {
                return ResourceManager.GetString("IDS_LIST_NO_PROJECT_MORE_INFO", resourceCulture);
            }
        }

        public static string IDS_LIST_PROJECT_CANCEL {
            get {
                return ResourceManager.GetString("IDS_LIST_PROJECT_CANCEL", resourceCulture);
            }
        }

        public static string IDS_LIST_PROJECT_ERROR {
            get {
                return ResourceManager.GetString("IDS_LIST_PROJECT_ERROR", resourceCulture);
            }
        }

        public static string IDS_LOADING_PLANT_PROJECTS_FROM_PROJECT {
            get {
                return ResourceManager.GetString("IDS_LOADING_PLANT_PROJECTS_FROM_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_LOADING_PROJECTS {
            get {
                return ResourceManager.GetString("IDS_LOADING_PROJECTS", resourceCulture);
            }
        }
        
        public static string IDS_LOADING_PROJECTS_FROM_ACCOUNT {
            get {
                return ResourceManager.GetString("IDS_LOADING_PROJECTS_FROM_ACCOUNT", resourceCulture);
            }
        }

        public static string IDS_LOCALNAME_DEFAULTPROJECT {
            get {
                return ResourceManager.GetString("IDS_LOCALNAME_DEFAULTPROJECT", resourceCulture);
            }
        }
        
        public static string IDS_LOCALNAME_DEFAULTPROJECT_DESC {
            get {
                return ResourceManager.GetString("IDS_LOCALNAME_DEFAULTPROJECT_DESC", resourceCulture);
            }
        }

        public static string IDS_LOOKUP_ENDCONNECTIONS {
            get {
                return ResourceManager.GetString("IDS_LOOKUP_ENDCONNECTIONS", resourceCulture);
            }
        }

        public static string IDS_LOOKUP_LIST {
            get {
                return ResourceManager.GetString("IDS_LOOKUP_LIST", resourceCulture);
            }
        }
        
        public static string IDS_LOOKUP_SIZE {
            get {
                return ResourceManager.GetString("IDS_LOOKUP_SIZE", resourceCulture);
            }
        }

        public static string IDS_Manage {
            get {
                return ResourceManager.GetString("IDS_Manage", resourceCulture);
            }
        }
        
        public static string IDS_MIGR_SPEC_CONTENTNOTFOUND {
            get {
                return ResourceManager.GetString("IDS_MIGR_SPEC_CONTENTNOTFOUND", resourceCulture);
            }
        }
        
        public static string IDS_MIGR_SPEC_FAILED {
            get {
                return ResourceManager.GetString("IDS_MIGR_SPEC_FAILED", resourceCulture);
            }
        }
        
        public static string IDS_MIGR_SPEC_REFERENCE_CATALOGS {
            get {
                return ResourceManager.GetString("IDS_MIGR_SPEC_REFERENCE_CATALOGS", resourceCulture);
            }
        }
        
        public static string IDS_MIGR_SPEC_SUCCESS {
            get {
                return ResourceManager.GetString("IDS_MIGR_SPEC_SUCCESS", resourceCulture);
            }
        }
        
        public static string IDS_MIGR_SPEC_SUMMARY {
            get {
                return ResourceManager.GetString("IDS_MIGR_SPEC_SUMMARY", resourceCulture);
            }
        }
        
        public static string IDS_MIGR_SPEC_WARNING1 {
            get {
                return ResourceManager.GetString("IDS_MIGR_SPEC_WARNING1", resourceCulture);
            }
        }
        
        public static string IDS_MIGR_SPEC_WARNING2 {
            get {
                return ResourceManager.GetString("IDS_MIGR_SPEC_WARNING2", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATE_DRAWING_FILES_FORMAT {
            get {
                return ResourceManager.GetString("IDS_MIGRATE_DRAWING_FILES_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATE_DRAWING_MSG {
            get {
                return ResourceManager.GetString("IDS_MIGRATE_DRAWING_MSG", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATE_DRAWING_TITLE {
            get {
                return ResourceManager.GetString("IDS_MIGRATE_DRAWING_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATE_EXTFILES_CONTEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATE_EXTFILES_CONTEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATE_EXTFILES_HREF {
            get {
                return ResourceManager.GetString("IDS_MIGRATE_EXTFILES_HREF", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATE_EXTFILES_MAIN {
            get {
                return ResourceManager.GetString("IDS_MIGRATE_EXTFILES_MAIN", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATE_PROJECT_MSG {
            get {
                return ResourceManager.GetString("IDS_MIGRATE_PROJECT_MSG", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATE_PROJECT_TITLE {
            get {
                return ResourceManager.GetString("IDS_MIGRATE_PROJECT_TITLE", resourceCulture);
            }
        }

        public static string IDS_MIGRATE_SYSTEM_FILES_FORMAT {
            get {
                return ResourceManager.GetString("IDS_MIGRATE_SYSTEM_FILES_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATE3D_DRAWING_MSG {
            get {
                return ResourceManager.GetString("IDS_MIGRATE3D_DRAWING_MSG", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATE3D_PROJECT_MSG {
            get {
                return ResourceManager.GetString("IDS_MIGRATE3D_PROJECT_MSG", resourceCulture);
            }
        }

        public static string IDS_MIGRATION_ABORTED {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_ABORTED", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_ADDFILESTEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_ADDFILESTEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_ATTENTION_TEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_ATTENTION_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_BACKUP_ADDITIONAL_FOLDER {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_BACKUP_ADDITIONAL_FOLDER", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_BACKUP_FILEALREADYINLIST {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_BACKUP_FILEALREADYINLIST", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_BACKUP_INVALIDPATH {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_BACKUP_INVALIDPATH", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_BACKUP_MIGRATE_SUBFOLDER {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_BACKUP_MIGRATE_SUBFOLDER", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_BACKUP_NAME_CONFLICTS {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_BACKUP_NAME_CONFLICTS", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_BACKUP_PATHTOOLONG {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_BACKUP_PATHTOOLONG", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_BACKUP_RELATIVEPATH {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_BACKUP_RELATIVEPATH", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_BEINGCANCELLED {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_BEINGCANCELLED", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_BROWSETEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_BROWSETEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_CANCELTEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_CANCELTEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_CANT_ENLIST {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_CANT_ENLIST", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_CHKFILE_MSG {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_CHKFILE_MSG", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_CONTINUETEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_CONTINUETEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_DRAWING_BACKUP_OPTIONTEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_DRAWING_BACKUP_OPTIONTEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_DRAWING_BROWSEFOLDER_TITLE {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_DRAWING_BROWSEFOLDER_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_DRAWING_COMPLETE_TEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_DRAWING_COMPLETE_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_DRAWING_FAIL_TEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_DRAWING_FAIL_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_DRAWING_FAIL_UNACCESSIBLE {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_DRAWING_FAIL_UNACCESSIBLE", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_DRAWING_HEADER {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_DRAWING_HEADER", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_DRAWING_MSG01 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_DRAWING_MSG01", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_DRAWING_MSG02 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_DRAWING_MSG02", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_DRAWING_MSG03 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_DRAWING_MSG03", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_DRAWING_NAME_CONFLICT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_DRAWING_NAME_CONFLICT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_DWG_FILEINUSE {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_DWG_FILEINUSE", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_DWG_FILEMISSING {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_DWG_FILEMISSING", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_EXIT_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_EXIT_MESSAGE", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_EXITTEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_EXITTEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_FILE_FAILURE_TEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_FILE_FAILURE_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_FILE_READONLY_ERROR {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_FILE_READONLY_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_FILES_LOCKED {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_FILES_LOCKED", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_FILESTATUS_HEADER {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_FILESTATUS_HEADER", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_FINISHTEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_FINISHTEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_GUINNESSFILE_ALERT_HEADER {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_GUINNESSFILE_ALERT_HEADER", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_GUINNESSFILE_ALERT_TEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_GUINNESSFILE_ALERT_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_GUINNESSFILE_MESSAGE_CANCEL {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_GUINNESSFILE_MESSAGE_CANCEL", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_HELPTEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_HELPTEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_ICON_INUSE_TEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_ICON_INUSE_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_ICON_MISSING_TEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_ICON_MISSING_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_INFO_LINKTEXT01 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_INFO_LINKTEXT01", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_INFO_LINKTEXT02 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_INFO_LINKTEXT02", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_INFO_LINKTEXT03 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_INFO_LINKTEXT03", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_INFO_LINKTEXT04 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_INFO_LINKTEXT04", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_INFO_LINKTEXT05 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_INFO_LINKTEXT05", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_INFO_LINKTEXT06 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_INFO_LINKTEXT06", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_INFO_TITLE {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_INFO_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LISTVIEW_MSG01 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LISTVIEW_MSG01", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LISTVIEW_MSG02 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LISTVIEW_MSG02", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_BACKUP {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_BACKUP", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_CANCEL {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_CANCEL", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_COMPLETE {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_COMPLETE", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_DRAWING {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_DRAWING", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_ENDED {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_ENDED", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_ERRORBACKUP {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_ERRORBACKUP", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_ERRORFILESTATUS {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_ERRORFILESTATUS", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_ERRORMIGRATE {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_ERRORMIGRATE", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_FAIL {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_FAIL", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_FILENAME {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_FILENAME", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_HEADER {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_HEADER", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_INUSE {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_INUSE", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_MIGRATION {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_MIGRATION", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_MISSING {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_MISSING", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_NOBACKUP {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_NOBACKUP", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_NOTFOUND {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_NOTFOUND", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_PROJECT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_STARTED {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_STARTED", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_SUCCESSBACKUP {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_SUCCESSBACKUP", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_LOG_SUCCESSMIGRATE {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_LOG_SUCCESSMIGRATE", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_MIGRATETEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_MIGRATETEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_MISSING_OPTIONAL_FILE {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_MISSING_OPTIONAL_FILE", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_NEXTTEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_NEXTTEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_NOTMIGRATED {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_NOTMIGRATED", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROGRESS_MSG {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROGRESS_MSG", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_BACKINGUP_MSG {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_BACKINGUP_MSG", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_BACKUP_COMPLETE_MSG {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_BACKUP_COMPLETE_MSG", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_BACKUP_FAIL_MSG {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_BACKUP_FAIL_MSG", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_BACKUP_HEADER1 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_BACKUP_HEADER1", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_BACKUP_HEADER2 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_BACKUP_HEADER2", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_BACKUP_MSG {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_BACKUP_MSG", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_BACKUP_OPTIONTEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_BACKUP_OPTIONTEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_BACKUP_STATUS {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_BACKUP_STATUS", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_BROWSEFOLDER_TITLE {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_BROWSEFOLDER_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_COMPLETE_TEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_COMPLETE_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_COMPLETETEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_COMPLETETEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_FAIL_TEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_FAIL_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_HEADER {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_HEADER", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_PROGRESS_HEADER {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_PROGRESS_HEADER", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_PROGRESS_SETUPTEXT01 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_PROGRESS_SETUPTEXT01", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_PROJECT_PROGRESS_SETUPTEXT02 {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_PROJECT_PROGRESS_SETUPTEXT02", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_REMOVETEXT {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_REMOVETEXT", resourceCulture);
            }
        }
        
        public static string IDS_MIGRATION_TITLE {
            get {
                return ResourceManager.GetString("IDS_MIGRATION_TITLE", resourceCulture);
            }
        }
    }
}
