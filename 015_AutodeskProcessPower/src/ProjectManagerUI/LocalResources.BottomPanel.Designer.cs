namespace Autodesk.ProcessPower.ProjectManagerUI {
    public partial class LocalResources {
        
        public static string IDS_ADD_PROPERTY_DLG_PROP_DUPLICATE_NAME_TEXT {
            get {
                return ResourceManager.GetString("IDS_ADD_PROPERTY_DLG_PROP_DUPLICATE_NAME_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_ADD_PROPERTY_DLG_PROP_DUPLICATE_NAME_TITLE {
            get {
                return ResourceManager.GetString("IDS_ADD_PROPERTY_DLG_PROP_DUPLICATE_NAME_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ASSIGN_ANNOTATION_FORMAT_BUTTON {
            get {
                return ResourceManager.GetString("IDS_ASSIGN_ANNOTATION_FORMAT_BUTTON", resourceCulture);
            }
        }
        
        public static string IDS_ASSIGN_ANNOTATION_FORMAT_BUTTON_HELP {
            get {
                return ResourceManager.GetString("IDS_ASSIGN_ANNOTATION_FORMAT_BUTTON_HELP", resourceCulture);
            }
        }
        
        public static string IDS_ASSIGN_ANNOTATION_FORMAT_PROMPT {
            get {
                return ResourceManager.GetString("IDS_ASSIGN_ANNOTATION_FORMAT_PROMPT", resourceCulture);
            }
        }

        public static string IDS_ATTACH_FROM_P360_TITLE {
            get {
                return ResourceManager.GetString("IDS_ATTACH_FROM_P360_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ATTACH_FROM_VALUT_TITLE {
            get {
                return ResourceManager.GetString("IDS_ATTACH_FROM_VALUT_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_ACQFAILED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_ACQFAILED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_ACQFIXEDMODECOL {
            get {
                return ResourceManager.GetString("IDS_AUDIT_ACQFIXEDMODECOL", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_ACQFIXEDSUMMARY {
            get {
                return ResourceManager.GetString("IDS_AUDIT_ACQFIXEDSUMMARY", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_BEGIN {
            get {
                return ResourceManager.GetString("IDS_AUDIT_BEGIN", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_CHECKINGACQ {
            get {
                return ResourceManager.GetString("IDS_AUDIT_CHECKINGACQ", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_CHECKINGDBRECORD {
            get {
                return ResourceManager.GetString("IDS_AUDIT_CHECKINGDBRECORD", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_CHECKINGDRAWING {
            get {
                return ResourceManager.GetString("IDS_AUDIT_CHECKINGDRAWING", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_CHECKINGTAGREGISTRY {
            get {
                return ResourceManager.GetString("IDS_AUDIT_CHECKINGTAGREGISTRY", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_CURRENTPROJECT {
            get {
                return ResourceManager.GetString("IDS_AUDIT_CURRENTPROJECT", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_DRAWING_CHECKEDOUT_BY_OTHER {
            get {
                return ResourceManager.GetString("IDS_AUDIT_DRAWING_CHECKEDOUT_BY_OTHER", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_DRAWING_CHECKIN_FAILED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_DRAWING_CHECKIN_FAILED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_DRAWING_CHECKOUT_FAILED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_DRAWING_CHECKOUT_FAILED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_DRAWINGNOTFOUND {
            get {
                return ResourceManager.GetString("IDS_AUDIT_DRAWINGNOTFOUND", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_DUPLICATE_TAG {
            get {
                return ResourceManager.GetString("IDS_AUDIT_DUPLICATE_TAG", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_ERRORSFOUND {
            get {
                return ResourceManager.GetString("IDS_AUDIT_ERRORSFOUND", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_FAILED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_FAILED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_HASCHANGES {
            get {
                return ResourceManager.GetString("IDS_AUDIT_HASCHANGES", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_INCONSISTENTDRAWING {
            get {
                return ResourceManager.GetString("IDS_AUDIT_INCONSISTENTDRAWING", resourceCulture);
            }
        }

        public static string IDS_AUDIT_INCONSISTENTDRAWING2 {
            get {
                return ResourceManager.GetString("IDS_AUDIT_INCONSISTENTDRAWING2", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_INCONSISTENTDRAWING3 {
            get {
                return ResourceManager.GetString("IDS_AUDIT_INCONSISTENTDRAWING3", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_LINENUMBERREMOVED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_LINENUMBERREMOVED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_LINENUMBERSSUMMARY {
            get {
                return ResourceManager.GetString("IDS_AUDIT_LINENUMBERSSUMMARY", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_LOG {
            get {
                return ResourceManager.GetString("IDS_AUDIT_LOG", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_LOG_VAULT {
            get {
                return ResourceManager.GetString("IDS_AUDIT_LOG_VAULT", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_NOERRORS {
            get {
                return ResourceManager.GetString("IDS_AUDIT_NOERRORS", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_PORTRECORDCREATED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_PORTRECORDCREATED", resourceCulture);
            }
        }

        public static string IDS_AUDIT_PORTRECORDREMOVED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_PORTRECORDREMOVED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_PROJECTPART {
            get {
                return ResourceManager.GetString("IDS_AUDIT_PROJECTPART", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_RECORDAUDITED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_RECORDAUDITED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_RECORDDELETED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_RECORDDELETED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_RECORDNOTEXIST {
            get {
                return ResourceManager.GetString("IDS_AUDIT_RECORDNOTEXIST", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_RECORDNOTEXIST_LOG {
            get {
                return ResourceManager.GetString("IDS_AUDIT_RECORDNOTEXIST_LOG", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_RECORDSDELETED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_RECORDSDELETED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_ROWSDELETED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_ROWSDELETED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_TAGADDED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_TAGADDED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_TAGDELETED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_TAGDELETED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_TAGHASBEENADDED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_TAGHASBEENADDED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_TAGHASBEENDELETED {
            get {
                return ResourceManager.GetString("IDS_AUDIT_TAGHASBEENDELETED", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_UNSAVEDDATA {
            get {
                return ResourceManager.GetString("IDS_AUDIT_UNSAVEDDATA", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_VAULT_DIFF_FILES {
            get {
                return ResourceManager.GetString("IDS_AUDIT_VAULT_DIFF_FILES", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_VAULT_MASTER_AUDIT {
            get {
                return ResourceManager.GetString("IDS_AUDIT_VAULT_MASTER_AUDIT", resourceCulture);
            }
        }

        public static string IDS_AUDIT_VAULT_MUST_BE {
            get {
                return ResourceManager.GetString("IDS_AUDIT_VAULT_MUST_BE", resourceCulture);
            }
        }
        
        public static string IDS_AUDIT_VAULT_SYNCING {
            get {
                return ResourceManager.GetString("IDS_AUDIT_VAULT_SYNCING", resourceCulture);
            }
        }
        
        public static string IDS_AUDITING_DATABASE {
            get {
                return ResourceManager.GetString("IDS_AUDITING_DATABASE", resourceCulture);
            }
        }
        
        public static string IDS_AUDITING_PROJECT {
            get {
                return ResourceManager.GetString("IDS_AUDITING_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_AUTHENTICATION_SQLSERVER {
            get {
                return ResourceManager.GetString("IDS_AUTHENTICATION_SQLSERVER", resourceCulture);
            }
        }
        
        public static string IDS_AUTHENTICATION_WINDOWS {
            get {
                return ResourceManager.GetString("IDS_AUTHENTICATION_WINDOWS", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_AVAILABLE_DISK_SPACE {
            get {
                return ResourceManager.GetString("IDS_BACKUP_AVAILABLE_DISK_SPACE", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_DETACHING {
            get {
                return ResourceManager.GetString("IDS_BACKUP_DETACHING", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_DOWNLOADING {
            get {
                return ResourceManager.GetString("IDS_BACKUP_DOWNLOADING", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_DWG_OPENED_BY_OTHERS {
            get {
                return ResourceManager.GetString("IDS_BACKUP_DWG_OPENED_BY_OTHERS", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_GB_OF_SPACE {
            get {
                return ResourceManager.GetString("IDS_BACKUP_GB_OF_SPACE", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_HOW_LONG {
            get {
                return ResourceManager.GetString("IDS_BACKUP_HOW_LONG", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_HOW_LONG_FEWMINS {
            get {
                return ResourceManager.GetString("IDS_BACKUP_HOW_LONG_FEWMINS", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_HOW_LONG_HOURANDMIN {
            get {
                return ResourceManager.GetString("IDS_BACKUP_HOW_LONG_HOURANDMIN", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_HOW_LONG_HOURS {
            get {
                return ResourceManager.GetString("IDS_BACKUP_HOW_LONG_HOURS", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_HOW_LONG_MINUTES {
            get {
                return ResourceManager.GetString("IDS_BACKUP_HOW_LONG_MINUTES", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_HOW_LONG_ONEHOUR {
            get {
                return ResourceManager.GetString("IDS_BACKUP_HOW_LONG_ONEHOUR", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_HOW_LONG_ONEMINUTE {
            get {
                return ResourceManager.GetString("IDS_BACKUP_HOW_LONG_ONEMINUTE", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_HOW_MUCH_SPACE {
            get {
                return ResourceManager.GetString("IDS_BACKUP_HOW_MUCH_SPACE", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_MB_OF_SPACE {
            get {
                return ResourceManager.GetString("IDS_BACKUP_MB_OF_SPACE", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_NOW {
            get {
                return ResourceManager.GetString("IDS_BACKUP_NOW", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_PREPARING_DOWNLOAD {
            get {
                return ResourceManager.GetString("IDS_BACKUP_PREPARING_DOWNLOAD", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_PROGRESS_TEXT {
            get {
                return ResourceManager.GetString("IDS_BACKUP_PROGRESS_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_SOURCEDIR_ERROR {
            get {
                return ResourceManager.GetString("IDS_BACKUP_SOURCEDIR_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_SYNCING {
            get {
                return ResourceManager.GetString("IDS_BACKUP_SYNCING", resourceCulture);
            }
        }
        
        public static string IDS_BACKUP_UI_CANCELLING {
            get {
                return ResourceManager.GetString("IDS_BACKUP_UI_CANCELLING", resourceCulture);
            }
        }

        public static string IDS_BE_TB_TOOLBAR {
            get {
                return ResourceManager.GetString("IDS_BE_TB_TOOLBAR", resourceCulture);
            }
        }
        
        public static string IDS_BEDIT_ANNOTATION_TOOLBAR {
            get {
                return ResourceManager.GetString("IDS_BEDIT_ANNOTATION_TOOLBAR", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_DWGS_IN_FOLDER_MSG {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_DWGS_IN_FOLDER_MSG", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_MULTIPLE_NODES_MSG {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_MULTIPLE_NODES_MSG", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_NUM_DRAWINGS {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_NUM_DRAWINGS", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_NUM_FILES {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_NUM_FILES", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_NUM_SPECS {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_NUM_SPECS", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_A360_PROJECT {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_A360_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_A360_PROJECT_LOCATION {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_A360_PROJECT_LOCATION", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_A360_STATUS {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_A360_STATUS", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_A360_USERNAME {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_A360_USERNAME", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_CHECKED_OUT {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_CHECKED_OUT", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_COMMENTS {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_COMMENTS", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_DESCRIPTION_PROPERTY {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_DESCRIPTION_PROPERTY", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_DETAILS {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_FILELOCATION_PROPERTY {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_FILELOCATION_PROPERTY", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_FILENAME_PROPERTY {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_FILENAME_PROPERTY", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_FILES_CHECKED_OUT_BY_YOU {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_FILES_CHECKED_OUT_BY_YOU", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_FILESIZE_PROPERTY {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_FILESIZE_PROPERTY", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_FOLDER {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_FOLDER", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_LAST_CHECKED_IN {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_LAST_CHECKED_IN", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_NUMBER_PROPERTY {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_NUMBER_PROPERTY", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_PREVIEW {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_PREVIEW", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_PROJECT_DESCRIPTION {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_PROJECT_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_PROJECT_NAME {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_PROJECT_NAME", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_PROJECT_STD_PIIPING {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_PROJECT_STD_PIIPING", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_PROJECT_STD_PNID {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_PROJECT_STD_PNID", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_PROJECT_XML {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_PROJECT_XML", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_PROJECTPARTTYPE {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_PROJECTPARTTYPE", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_PROMPTFORTEMPLATE {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_PROMPTFORTEMPLATE", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_REVISION {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_REVISION", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_STATUS_PROPERTY {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_STATUS_PROPERTY", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_TEMPLATE {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_TEMPLATE", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_TITLE_PROPERTY {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_TITLE_PROPERTY", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_VAULT_LOCALWS {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_VAULT_LOCALWS", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_VAULT_LOCATION {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_VAULT_LOCATION", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_VAULT_STATUS {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_VAULT_STATUS", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PANEL_VAULT_USERNAME {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_VAULT_USERNAME", resourceCulture);
            }
        }

        public static string IDS_BOTTOM_PANEL_VAULTFILELOCATION_PROPERTY {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_VAULTFILELOCATION_PROPERTY", resourceCulture);
            }
        }

        public static string IDS_BOTTOM_PANEL_WORK_HISTORY {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PANEL_WORK_HISTORY", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_PRJ_NUMBER {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_PRJ_NUMBER", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_STATUS_GRID_COLUMN_COMMENTS {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_STATUS_GRID_COLUMN_COMMENTS", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_STATUS_GRID_COLUMN_DATE {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_STATUS_GRID_COLUMN_DATE", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_STATUS_GRID_COLUMN_ID {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_STATUS_GRID_COLUMN_ID", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_STATUS_GRID_COLUMN_NOTES {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_STATUS_GRID_COLUMN_NOTES", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_STATUS_GRID_COLUMN_REVISION_NAME {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_STATUS_GRID_COLUMN_REVISION_NAME", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_STATUS_GRID_COLUMN_STATUS {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_STATUS_GRID_COLUMN_STATUS", resourceCulture);
            }
        }
        
        public static string IDS_BOTTOM_STATUS_GRID_COLUMN_USER {
            get {
                return ResourceManager.GetString("IDS_BOTTOM_STATUS_GRID_COLUMN_USER", resourceCulture);
            }
        }
        
        public static string IDS_BROWSE_FOLDER_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_BROWSE_FOLDER_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_BY {
            get {
                return ResourceManager.GetString("IDS_BY", resourceCulture);
            }
        }
        
        public static string IDS_BYTES_READ {
            get {
                return ResourceManager.GetString("IDS_BYTES_READ", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_BUTTON_ADD {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_BUTTON_ADD", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_BUTTON_EDIT {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_BUTTON_EDIT", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_CLASS_ADD {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_CLASS_ADD", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_CLASS_EDIT {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_CLASS_EDIT", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_COLUMN_DETAILS {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_COLUMN_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_EXPRESSION_ERROR {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_EXPRESSION_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_EXPRESSION_PLACEHOLDER {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_EXPRESSION_PLACEHOLDER", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_ROUND_DETAILS {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_ROUND_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_SPLIT_DETAILS {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_SPLIT_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_SUBSTRING_DETAILS {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_SUBSTRING_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_TITLE_ADD {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_TITLE_ADD", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_TITLE_EDIT {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_TITLE_EDIT", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_TOLOWER_DETAILS {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_TOLOWER_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_TONUMBER_DETAILS {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_TONUMBER_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_TOSTRING_DETAILS {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_TOSTRING_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_TOUPPER_DETAILS {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_TOUPPER_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_CALCPROP_TRIM_DETAILS {
            get {
                return ResourceManager.GetString("IDS_CALCPROP_TRIM_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_CALGARY_CHECKOUT {
            get {
                return ResourceManager.GetString("IDS_CALGARY_CHECKOUT", resourceCulture);
            }
        }
        
        public static string IDS_CALGARY_DOWNLOADONLY {
            get {
                return ResourceManager.GetString("IDS_CALGARY_DOWNLOADONLY", resourceCulture);
            }
        }
        
        public static string IDS_CALGARY_FORCE_UNDO_CHECKOUT_DLG_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_CALGARY_FORCE_UNDO_CHECKOUT_DLG_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_CALGARY_XREF_DETAILS_INFO_FOR_FOLDER {
            get {
                return ResourceManager.GetString("IDS_CALGARY_XREF_DETAILS_INFO_FOR_FOLDER", resourceCulture);
            }
        }
        
        public static string IDS_CALGARY_XREF_DETAILS_INFO1 {
            get {
                return ResourceManager.GetString("IDS_CALGARY_XREF_DETAILS_INFO1", resourceCulture);
            }
        }
        
        public static string IDS_CALGARY_XREF_DETAILS_INFO3 {
            get {
                return ResourceManager.GetString("IDS_CALGARY_XREF_DETAILS_INFO3", resourceCulture);
            }
        }
        
        public static string IDS_CALGARY_XREF_FILES_INFO {
            get {
                return ResourceManager.GetString("IDS_CALGARY_XREF_FILES_INFO", resourceCulture);
            }
        }
        
        public static string IDS_CHANGE_FROM_SHARED_LIST_BUTTON1001_TEXT {
            get {
                return ResourceManager.GetString("IDS_CHANGE_FROM_SHARED_LIST_BUTTON1001_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_CHANGE_SHARED_LIST_BUTTON1002_TEXT {
            get {
                return ResourceManager.GetString("IDS_CHANGE_SHARED_LIST_BUTTON1002_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_CHANGE_TO_SHARED_LIST_BUTTON1001_TEXT {
            get {
                return ResourceManager.GetString("IDS_CHANGE_TO_SHARED_LIST_BUTTON1001_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_CHANGE_TO_SHARED_LIST_BUTTON1003_TEXT {
            get {
                return ResourceManager.GetString("IDS_CHANGE_TO_SHARED_LIST_BUTTON1003_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_CHANGE_TO_SHARED_LIST_BUTTON1004_TEXT {
            get {
                return ResourceManager.GetString("IDS_CHANGE_TO_SHARED_LIST_BUTTON1004_TEXT", resourceCulture);
            }
        }
    }
}
