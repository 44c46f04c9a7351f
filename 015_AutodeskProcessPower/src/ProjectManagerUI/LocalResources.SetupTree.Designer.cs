namespace Autodesk.ProcessPower.ProjectManagerUI {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class LocalResources {
        
        public static string IDS_PS_SELECT_RELATEDFILES_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_RELATEDFILES_DIR", resourceCulture);
            }
        }

        public static string IDS_PS_SELECT_REPORT_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_REPORT_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_ROW {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_ROW", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_SPECSHEETS_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_SPECSHEETS_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_SYM_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_SYM_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_TEMPLATE {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_TEMPLATE", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_TYPICAL_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_TYPICAL_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_SETTINGS_CHECKED_OUT_BY_OTHERUSER {
            get {
                return ResourceManager.GetString("IDS_PS_SETTINGS_CHECKED_OUT_BY_OTHERUSER", resourceCulture);
            }
        }
        
        public static string IDS_PS_SETTINGS_CHECKEDOUT_BY {
            get {
                return ResourceManager.GetString("IDS_PS_SETTINGS_CHECKEDOUT_BY", resourceCulture);
            }
        }
        
        public static string IDS_PS_SETTINGS_CHECKEDOUT_BY_YOU {
            get {
                return ResourceManager.GetString("IDS_PS_SETTINGS_CHECKEDOUT_BY_YOU", resourceCulture);
            }
        }
        
        public static string IDS_PS_SETTINGS_CHECKEDOUT_BY_YOU_ON_ANOTHER_MACHINE {
            get {
                return ResourceManager.GetString("IDS_PS_SETTINGS_CHECKEDOUT_BY_YOU_ON_ANOTHER_MACHINE", resourceCulture);
            }
        }
        
        public static string IDS_PS_SETTINGS_LOCKED_DLG_TEXT1 {
            get {
                return ResourceManager.GetString("IDS_PS_SETTINGS_LOCKED_DLG_TEXT1", resourceCulture);
            }
        }
        
        public static string IDS_PS_SETTINGS_LOCKED_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_PS_SETTINGS_LOCKED_DLG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_PS_SETTINGS_NOT_AVAILABLE_DLG_TEXT {
            get {
                return ResourceManager.GetString("IDS_PS_SETTINGS_NOT_AVAILABLE_DLG_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_PS_SETTINGS_NOT_AVAILABLE_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_PS_SETTINGS_NOT_AVAILABLE_DLG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_PS_SETTINGS_NOT_CHEECKEDOUT_YET {
            get {
                return ResourceManager.GetString("IDS_PS_SETTINGS_NOT_CHEECKEDOUT_YET", resourceCulture);
            }
        }
        
        public static string IDS_PS_SETTINGS_NOT_SIGNEDIN {
            get {
                return ResourceManager.GetString("IDS_PS_SETTINGS_NOT_SIGNEDIN", resourceCulture);
            }
        }
        
        public static string IDS_PS_SPECIFY_DETAIL_DRAWING_NAME {
            get {
                return ResourceManager.GetString("IDS_PS_SPECIFY_DETAIL_DRAWING_NAME", resourceCulture);
            }
        }
        
        public static string IDS_PS_STYLE_DICT_MISSING {
            get {
                return ResourceManager.GetString("IDS_PS_STYLE_DICT_MISSING", resourceCulture);
            }
        }
        
        public static string IDS_PS_SUBPART_INVALID {
            get {
                return ResourceManager.GetString("IDS_PS_SUBPART_INVALID", resourceCulture);
            }
        }
        
        public static string IDS_PS_SURE_TO_DEL_REPORT {
            get {
                return ResourceManager.GetString("IDS_PS_SURE_TO_DEL_REPORT", resourceCulture);
            }
        }
        
        public static string IDS_PS_SURE_TO_DELETE_ROW {
            get {
                return ResourceManager.GetString("IDS_PS_SURE_TO_DELETE_ROW", resourceCulture);
            }
        }
        
        public static string IDS_PS_SYM_DIR_NOT_EXISTS {
            get {
                return ResourceManager.GetString("IDS_PS_SYM_DIR_NOT_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_PS_SYSTEM_PROP_DESC {
            get {
                return ResourceManager.GetString("IDS_PS_SYSTEM_PROP_DESC", resourceCulture);
            }
        }
        
        public static string IDS_PS_TAG_DICT_MISSING {
            get {
                return ResourceManager.GetString("IDS_PS_TAG_DICT_MISSING", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_ANNOTATION_STYLES {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_ANNOTATION_STYLES", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_BILL_MATERIAL_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_BILL_MATERIAL_SETTINGS", resourceCulture);
            }
        }
        
        public static string IDS_PS_TREENODE_CLASS_PROPERTY_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_CLASS_PROPERTY_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_CLASS_PROPERTY_SETTINGS_TEXT {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_CLASS_PROPERTY_SETTINGS_TEXT", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_DATABASE_SETUP {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_DATABASE_SETUP", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_DRAWING_AUTOGEN_PROPERTIES {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_DRAWING_AUTOGEN_PROPERTIES", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_DRAWING_PROPERTIES {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_DRAWING_PROPERTIES", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_END_CONNECTIONS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_END_CONNECTIONS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_EXIM_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_EXIM_SETTINGS", resourceCulture);
            }
        }
        
        public static string IDS_PS_TREENODE_FILE_NAME_FORMAT {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_FILE_NAME_FORMAT", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_GENERAL {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_GENERAL", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_GENERAL_ISO_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_GENERAL_ISO_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_GENERAL_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_GENERAL_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_GRAPHICAL_CLASS_STYLES {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_GRAPHICAL_CLASS_STYLES", resourceCulture);
            }
        }
        
        public static string IDS_PS_TREENODE_ISO_CONFIGURE_TB {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_ISO_CONFIGURE_TB", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_ISO_DIMENSIONS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_ISO_DIMENSIONS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_ISO_LABELS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_ISO_LABELS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_ISO_PATHS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_ISO_PATHS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_ISO_PREVIEW {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_ISO_PREVIEW", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_ISO_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_ISO_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_ISO_SLOPED_LINES {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_ISO_SLOPED_LINES", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_ISO_STYLE_DEFAULT_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_ISO_STYLE_DEFAULT_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_ISO_THEMES {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_ISO_THEMES", resourceCulture);
            }
        }
        
        public static string IDS_PS_TREENODE_LAYER_COLOR_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_LAYER_COLOR_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_LINE_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_LINE_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_ORTHO_CONFIGURE_TB {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_ORTHO_CONFIGURE_TB", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_ORTHO_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_ORTHO_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_ORTHO_STYLE_DEFAULT_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_ORTHO_STYLE_DEFAULT_SETTINGS", resourceCulture);
            }
        }
        
        public static string IDS_PS_TREENODE_PAINTER_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PAINTER_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_PATHS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PATHS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_PATHS3D {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PATHS3D", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_PID_DWG_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PID_DWG_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_PIPE_SPEC_OBJECT_MAPPING {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PIPE_SPEC_OBJECT_MAPPING", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_PIPE_SPECS_IN_PNID {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PIPE_SPECS_IN_PNID", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_PIPING_CONNECTION_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PIPING_CONNECTION_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_PLANT3D_CLASS_DEFINITIONS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PLANT3D_CLASS_DEFINITIONS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_PLANT3D_DWG_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PLANT3D_DWG_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_PLANT3D_PIPEBEND_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PLANT3D_PIPEBEND_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_PLANT3D_SPECUPDATE_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PLANT3D_SPECUPDATE_SETTINGS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_PROJECT_AUTOGEN_PROPERTIES {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PROJECT_AUTOGEN_PROPERTIES", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_PROJECT_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PROJECT_DETAILS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_PROJECT_DMCONFIG {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PROJECT_DMCONFIG", resourceCulture);
            }
        }
        
        public static string IDS_PS_TREENODE_PROJECT_REPORTS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_PROJECT_REPORTS", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_SHARED_CONTENT {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_SHARED_CONTENT", resourceCulture);
            }
        }

        public static string IDS_PS_TREENODE_TAG_FORMATS {
            get {
                return ResourceManager.GetString("IDS_PS_TREENODE_TAG_FORMATS", resourceCulture);
            }
        }
        
        public static string IDS_PS_VALUE {
            get {
                return ResourceManager.GetString("IDS_PS_VALUE", resourceCulture);
            }
        }

        public static string IDS_PS_VALUE_NEGATIVE {
            get {
                return ResourceManager.GetString("IDS_PS_VALUE_NEGATIVE", resourceCulture);
            }
        }

        public static string IDS_PS_VALUE_O_1 {
            get {
                return ResourceManager.GetString("IDS_PS_VALUE_O_1", resourceCulture);
            }
        }

        public static string IDS_PS_VGRIP_INVALID {
            get {
                return ResourceManager.GetString("IDS_PS_VGRIP_INVALID", resourceCulture);
            }
        }

        public static string IDS_PSM_CurrentProject {
            get {
                return ResourceManager.GetString("IDS_PSM_CurrentProject", resourceCulture);
            }
        }
        
        public static string IDS_PUBLISH_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_PUBLISH_DLG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_PUBLISH_NO_FILES_FOUND {
            get {
                return ResourceManager.GetString("IDS_PUBLISH_NO_FILES_FOUND", resourceCulture);
            }
        }
        
        public static string IDS_PWD_HAS_INVALID_CHAR {
            get {
                return ResourceManager.GetString("IDS_PWD_HAS_INVALID_CHAR", resourceCulture);
            }
        }
        
        public static string IDS_PWD_TOO_LONG {
            get {
                return ResourceManager.GetString("IDS_PWD_TOO_LONG", resourceCulture);
            }
        }
        
        public static string IDS_RAQ_3DKWRD {
            get {
                return ResourceManager.GetString("IDS_RAQ_3DKWRD", resourceCulture);
            }
        }
        
        public static string IDS_RAQ_CMD_DONE {
            get {
                return ResourceManager.GetString("IDS_RAQ_CMD_DONE", resourceCulture);
            }
        }
        
        public static string IDS_RAQ_CMD_DWGKWRD {
            get {
                return ResourceManager.GetString("IDS_RAQ_CMD_DWGKWRD", resourceCulture);
            }
        }
        
        public static string IDS_RAQ_CMD_NO_PROJECT {
            get {
                return ResourceManager.GetString("IDS_RAQ_CMD_NO_PROJECT", resourceCulture);
            }
        }

        public static string IDS_RAQ_CMD_NOT_PROJECT_DWG {
            get {
                return ResourceManager.GetString("IDS_RAQ_CMD_NOT_PROJECT_DWG", resourceCulture);
            }
        }

        public static string IDS_RAQ_CMD_PRJKWRD {
            get {
                return ResourceManager.GetString("IDS_RAQ_CMD_PRJKWRD", resourceCulture);
            }
        }
        
        public static string IDS_RAQ_CMD_PRJTYPE_PROMPT {
            get {
                return ResourceManager.GetString("IDS_RAQ_CMD_PRJTYPE_PROMPT", resourceCulture);
            }
        }
        
        public static string IDS_RAQ_CMD_SCOPE_PROMPT {
            get {
                return ResourceManager.GetString("IDS_RAQ_CMD_SCOPE_PROMPT", resourceCulture);
            }
        }
        
        public static string IDS_RAQ_CMD_WORKING {
            get {
                return ResourceManager.GetString("IDS_RAQ_CMD_WORKING", resourceCulture);
            }
        }
        
        public static string IDS_RAQ_PNIDKWRD {
            get {
                return ResourceManager.GetString("IDS_RAQ_PNIDKWRD", resourceCulture);
            }
        }
        
        public static string IDS_READONLY_INFO {
            get {
                return ResourceManager.GetString("IDS_READONLY_INFO", resourceCulture);
            }
        }
        
        public static string IDS_REFCATEGORY_BUILDING {
            get {
                return ResourceManager.GetString("IDS_REFCATEGORY_BUILDING", resourceCulture);
            }
        }
        
        public static string IDS_REFCATEGORY_EQUIPMENTITEM {
            get {
                return ResourceManager.GetString("IDS_REFCATEGORY_EQUIPMENTITEM", resourceCulture);
            }
        }
        
        public static string IDS_REFCATEGORY_FLOORLEVEL {
            get {
                return ResourceManager.GetString("IDS_REFCATEGORY_FLOORLEVEL", resourceCulture);
            }
        }
        
        public static string IDS_REFCATEGORY_GRIDLINE {
            get {
                return ResourceManager.GetString("IDS_REFCATEGORY_GRIDLINE", resourceCulture);
            }
        }
        
        public static string IDS_REFCATEGORY_HORSTEEL {
            get {
                return ResourceManager.GetString("IDS_REFCATEGORY_HORSTEEL", resourceCulture);
            }
        }
        
        public static string IDS_REFCATEGORY_MISC {
            get {
                return ResourceManager.GetString("IDS_REFCATEGORY_MISC", resourceCulture);
            }
        }
        
        public static string IDS_REFCATEGORY_PIPELINE {
            get {
                return ResourceManager.GetString("IDS_REFCATEGORY_PIPELINE", resourceCulture);
            }
        }
        
        public static string IDS_REFCATEGORY_VERSTEEL {
            get {
                return ResourceManager.GetString("IDS_REFCATEGORY_VERSTEEL", resourceCulture);
            }
        }
        
        public static string IDS_REFCATEGORY_WALL {
            get {
                return ResourceManager.GetString("IDS_REFCATEGORY_WALL", resourceCulture);
            }
        }
        
        public static string IDS_REFCENTERLINE_CENTERLINE {
            get {
                return ResourceManager.GetString("IDS_REFCENTERLINE_CENTERLINE", resourceCulture);
            }
        }
        
        public static string IDS_REFCENTERLINE_DASHEDEXISTING {
            get {
                return ResourceManager.GetString("IDS_REFCENTERLINE_DASHEDEXISTING", resourceCulture);
            }
        }
        
        public static string IDS_REFCENTERLINE_DEFAULT {
            get {
                return ResourceManager.GetString("IDS_REFCENTERLINE_DEFAULT", resourceCulture);
            }
        }
        
        public static string IDS_REFCENTERLINE_HIDDENDOTTED {
            get {
                return ResourceManager.GetString("IDS_REFCENTERLINE_HIDDENDOTTED", resourceCulture);
            }
        }
        
        public static string IDS_REFCENTERLINE_PHANTOM {
            get {
                return ResourceManager.GetString("IDS_REFCENTERLINE_PHANTOM", resourceCulture);
            }
        }
        
        public static string IDS_REFCENTERLINE_SHORTCENTERLINE {
            get {
                return ResourceManager.GetString("IDS_REFCENTERLINE_SHORTCENTERLINE", resourceCulture);
            }
        }
        
        public static string IDS_REFENCLOSURE_CIRCULAR {
            get {
                return ResourceManager.GetString("IDS_REFENCLOSURE_CIRCULAR", resourceCulture);
            }
        }
        
        public static string IDS_REFENCLOSURE_DIAMONDENDEDBOX {
            get {
                return ResourceManager.GetString("IDS_REFENCLOSURE_DIAMONDENDEDBOX", resourceCulture);
            }
        }
        
        public static string IDS_REFENCLOSURE_DIAMONDSHAPED {
            get {
                return ResourceManager.GetString("IDS_REFENCLOSURE_DIAMONDSHAPED", resourceCulture);
            }
        }
        
        public static string IDS_REFENCLOSURE_DOUBLECIRCLE {
            get {
                return ResourceManager.GetString("IDS_REFENCLOSURE_DOUBLECIRCLE", resourceCulture);
            }
        }
        
        public static string IDS_REFENCLOSURE_ELLIPSE {
            get {
                return ResourceManager.GetString("IDS_REFENCLOSURE_ELLIPSE", resourceCulture);
            }
        }
        
        public static string IDS_REFENCLOSURE_NO {
            get {
                return ResourceManager.GetString("IDS_REFENCLOSURE_NO", resourceCulture);
            }
        }
        
        public static string IDS_REFENCLOSURE_RECTANGULARBOX {
            get {
                return ResourceManager.GetString("IDS_REFENCLOSURE_RECTANGULARBOX", resourceCulture);
            }
        }
        
        public static string IDS_REFENCLOSURE_ROUNDENDEDBOX {
            get {
                return ResourceManager.GetString("IDS_REFENCLOSURE_ROUNDENDEDBOX", resourceCulture);
            }
        }
        
        public static string IDS_REFENCLOSURE_TRIANGULAR {
            get {
                return ResourceManager.GetString("IDS_REFENCLOSURE_TRIANGULAR", resourceCulture);
            }
        }
        
        public static string IDS_Refresh_DWG_Status {
            get {
                return ResourceManager.GetString("IDS_Refresh_DWG_Status", resourceCulture);
            }
        }
        
        public static string IDS_REFRESH_FROM_A360 {
            get {
                return ResourceManager.GetString("IDS_REFRESH_FROM_A360", resourceCulture);
            }
        }
        
        public static string IDS_REFRESH_FROM_VAULT {
            get {
                return ResourceManager.GetString("IDS_REFRESH_FROM_VAULT", resourceCulture);
            }
        }
        
        public static string IDS_REMOVE_FILES_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_REMOVE_FILES_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_REMOVE_FILES_FROM_PROJECT_PROMPT {
            get {
                return ResourceManager.GetString("IDS_REMOVE_FILES_FROM_PROJECT_PROMPT", resourceCulture);
            }
        }
        
        public static string IDS_RENAME_FILE_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_RENAME_FILE_DLG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_RENAME_FOLDER_DLG_LABEL {
            get {
                return ResourceManager.GetString("IDS_RENAME_FOLDER_DLG_LABEL", resourceCulture);
            }
        }
        
        public static string IDS_RENAME_FOLDER_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_RENAME_FOLDER_DLG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_RENAME_FOLDER_DLG_TITLE_CANNOT {
            get {
                return ResourceManager.GetString("IDS_RENAME_FOLDER_DLG_TITLE_CANNOT", resourceCulture);
            }
        }
        
        public static string IDS_REMOVE_FOLDER_DLG_TITLE_CANNOT {
            get {
                return ResourceManager.GetString("IDS_REMOVE_FOLDER_DLG_TITLE_CANNOT", resourceCulture);
            }
        }

        public static string IDS_RENAME_FOLDER_LOCAL_CANNOT {
            get {
                return ResourceManager.GetString("IDS_RENAME_FOLDER_LOCAL_CANNOT", resourceCulture);
            }
        }

        public static string IDS_REMOVE_FOLDER_LOCAL_CANNOT {
            get {
                return ResourceManager.GetString("IDS_REMOVE_FOLDER_LOCAL_CANNOT", resourceCulture);
            }
        }
        
        public static string IDS_RENAME_FOLDER_LOCAL_CLOSE {
            get {
                return ResourceManager.GetString("IDS_RENAME_FOLDER_LOCAL_CLOSE", resourceCulture);
            }
        }
        
        public static string IDS_REMOVE_FOLDER_LOCAL_CLOSE {
            get {
                return ResourceManager.GetString("IDS_REMOVE_FOLDER_LOCAL_CLOSE", resourceCulture);
            }
        }
        
        public static string IDS_RENAME_FOLDER_LOCAL_OPEN {
            get {
                return ResourceManager.GetString("IDS_RENAME_FOLDER_LOCAL_OPEN", resourceCulture);
            }
        }
        
        public static string IDS_RENAME_FOLDER_LOCAL_SHOW {
            get {
                return ResourceManager.GetString("IDS_RENAME_FOLDER_LOCAL_SHOW", resourceCulture);
            }
        }
        
        public static string IDS_REMOVE_FOLDER_LOCAL_SHOW {
            get {
                return ResourceManager.GetString("IDS_REMOVE_FOLDER_LOCAL_SHOW", resourceCulture);
            }
        }
        
        public static string IDS_RENAME_FOLDER_SERVER_CANNOT {
            get {
                return ResourceManager.GetString("IDS_RENAME_FOLDER_SERVER_CANNOT", resourceCulture);
            }
        }
        
        public static string IDS_REMOVE_FOLDER_SERVER_CANNOT {
            get {
                return ResourceManager.GetString("IDS_REMOVE_FOLDER_SERVER_CANNOT", resourceCulture);
            }
        }
        
        public static string IDS_RENAME_FOLDER_SERVER_CHECKED_OUT {
            get {
                return ResourceManager.GetString("IDS_RENAME_FOLDER_SERVER_CHECKED_OUT", resourceCulture);
            }
        }
        
        public static string IDS_RENAME_FOLDER_SERVER_CLOSE {
            get {
                return ResourceManager.GetString("IDS_RENAME_FOLDER_SERVER_CLOSE", resourceCulture);
            }
        }
        
        public static string IDS_REMOVE_FOLDER_SERVER_CLOSE {
            get {
                return ResourceManager.GetString("IDS_REMOVE_FOLDER_SERVER_CLOSE", resourceCulture);
            }
        }
        
        public static string IDS_RENAME_FOLDER_SERVER_SHOW {
            get {
                return ResourceManager.GetString("IDS_RENAME_FOLDER_SERVER_SHOW", resourceCulture);
            }
        }
        
        public static string IDS_REMOVE_FOLDER_SERVER_SHOW {
            get {
                return ResourceManager.GetString("IDS_REMOVE_FOLDER_SERVER_SHOW", resourceCulture);
            }
        }
        
        public static string IDS_REPORT_DRAWING {
            get {
                return ResourceManager.GetString("IDS_REPORT_DRAWING", resourceCulture);
            }
        }
        
        public static string IDS_REPORT_PIPING {
            get {
                return ResourceManager.GetString("IDS_REPORT_PIPING", resourceCulture);
            }
        }
        
        public static string IDS_REPORT_PNID {
            get {
                return ResourceManager.GetString("IDS_REPORT_PNID", resourceCulture);
            }
        }
        
        public static string IDS_ReportNameNeedDlgTitle {
            get {
                return ResourceManager.GetString("IDS_ReportNameNeedDlgTitle", resourceCulture);
            }
        }
        
        public static string IDS_ReportNameNeededAlert {
            get {
                return ResourceManager.GetString("IDS_ReportNameNeededAlert", resourceCulture);
            }
        }
        
        public static string IDS_REPORTTABLEREMOVED {
            get {
                return ResourceManager.GetString("IDS_REPORTTABLEREMOVED", resourceCulture);
            }
        }
        
        public static string IDS_SAVE_DWG_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_SAVE_DWG_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_SAVE_DWG_PROMPT {
            get {
                return ResourceManager.GetString("IDS_SAVE_DWG_PROMPT", resourceCulture);
            }
        }
        
        public static string IDS_SEARCH_HINT {
            get {
                return ResourceManager.GetString("IDS_SEARCH_HINT", resourceCulture);
            }
        }
        
        public static string IDS_SElECTION_LIST_IMPORT {
            get {
                return ResourceManager.GetString("IDS_SElECTION_LIST_IMPORT", resourceCulture);
            }
        }
        
        public static string IDS_SELECTIONLIST_ACCEPT_SHARED_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_SELECTIONLIST_ACCEPT_SHARED_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_SELECTIONLIST_ACCEPT_UNSHARED_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_SELECTIONLIST_ACCEPT_UNSHARED_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_SELECTIONLIST_EXISTING_MSG {
            get {
                return ResourceManager.GetString("IDS_SELECTIONLIST_EXISTING_MSG", resourceCulture);
            }
        }
        
        public static string IDS_SELECTIONLIST_INVALID_CHARACTERS_MSG {
            get {
                return ResourceManager.GetString("IDS_SELECTIONLIST_INVALID_CHARACTERS_MSG", resourceCulture);
            }
        }
        
        public static string IDS_SERVER_FILE_MOVED_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_SERVER_FILE_MOVED_MESSAGE", resourceCulture);
            }
        }
    }
}
