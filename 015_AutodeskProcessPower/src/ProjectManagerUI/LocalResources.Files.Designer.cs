namespace Autodesk.ProcessPower.ProjectManagerUI {
    public partial class LocalResources {
        
        public static string IDS_FILE_ADD_ERR_FILE_BELONGS_2_PROJECT {
            get {
                return ResourceManager.GetString("IDS_FILE_ADD_ERR_FILE_BELONGS_2_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_FILE_ADD_ERR_FILE_NOT_FOUND {
            get {
                return ResourceManager.GetString("IDS_FILE_ADD_ERR_FILE_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string IDS_FILE_ADD_ERR_INVALID_EXTENSTION {
            get {
                return ResourceManager.GetString("IDS_FILE_ADD_ERR_INVALID_EXTENSTION", resourceCulture);
            }
        }
        
        public static string IDS_FILE_ADD_ERR_ONEGROUP2OTHER {
            get {
                return ResourceManager.GetString("IDS_FILE_ADD_ERR_ONEGROUP2OTHER", resourceCulture);
            }
        }
        
        public static string IDS_FILE_ADD_ERR_PIPE_2_PNID {
            get {
                return ResourceManager.GetString("IDS_FILE_ADD_ERR_PIPE_2_PNID", resourceCulture);
            }
        }
        
        public static string IDS_FILE_ADD_ERR_PNID_2_PIPE {
            get {
                return ResourceManager.GetString("IDS_FILE_ADD_ERR_PNID_2_PIPE", resourceCulture);
            }
        }
        
        public static string IDS_FILE_ADD_ERR_READ_ONLY {
            get {
                return ResourceManager.GetString("IDS_FILE_ADD_ERR_READ_ONLY", resourceCulture);
            }
        }
        
        public static string IDS_FILE_CHECKED_OUT_BY {
            get {
                return ResourceManager.GetString("IDS_FILE_CHECKED_OUT_BY", resourceCulture);
            }
        }
        
        public static string IDS_FILE_CREATOR_MSG {
            get {
                return ResourceManager.GetString("IDS_FILE_CREATOR_MSG", resourceCulture);
            }
        }
        
        public static string IDS_FILE_IN_USE {
            get {
                return ResourceManager.GetString("IDS_FILE_IN_USE", resourceCulture);
            }
        }
        
        public static string IDS_FILE_IS_DIRECTORY_STATUS {
            get {
                return ResourceManager.GetString("IDS_FILE_IS_DIRECTORY_STATUS", resourceCulture);
            }
        }
        
        public static string IDS_FILE_LAST_EDITBY_MSG {
            get {
                return ResourceManager.GetString("IDS_FILE_LAST_EDITBY_MSG", resourceCulture);
            }
        }
        
        public static string IDS_FILE_LAST_SAVED_MSG {
            get {
                return ResourceManager.GetString("IDS_FILE_LAST_SAVED_MSG", resourceCulture);
            }
        }
        
        public static string IDS_FILE_LOCKED_MSG {
            get {
                return ResourceManager.GetString("IDS_FILE_LOCKED_MSG", resourceCulture);
            }
        }
        
        public static string IDS_FILE_MISSING_STATUS {
            get {
                return ResourceManager.GetString("IDS_FILE_MISSING_STATUS", resourceCulture);
            }
        }
        
        public static string IDS_FILE_NAME_FORMAT_DUPLICATE_NAME {
            get {
                return ResourceManager.GetString("IDS_FILE_NAME_FORMAT_DUPLICATE_NAME", resourceCulture);
            }
        }
        
        public static string IDS_FILE_NAME_FORMAT_EMPTY_NAME_ERR {
            get {
                return ResourceManager.GetString("IDS_FILE_NAME_FORMAT_EMPTY_NAME_ERR", resourceCulture);
            }
        }
        
        public static string IDS_FILE_NAME_FORMAT_INVALIDE_FILE_NAME_CHAR {
            get {
                return ResourceManager.GetString("IDS_FILE_NAME_FORMAT_INVALIDE_FILE_NAME_CHAR", resourceCulture);
            }
        }
        
        public static string IDS_FILE_NAME_FORMAT_TYPE_NUMERIC {
            get {
                return ResourceManager.GetString("IDS_FILE_NAME_FORMAT_TYPE_NUMERIC", resourceCulture);
            }
        }
        
        public static string IDS_FILE_NAME_FORMAT_TYPE_STRING {
            get {
                return ResourceManager.GetString("IDS_FILE_NAME_FORMAT_TYPE_STRING", resourceCulture);
            }
        }
        
        public static string IDS_FILE_NOT_FOUND {
            get {
                return ResourceManager.GetString("IDS_FILE_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string IDS_FILE_OPEN_DWGS_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_FILE_OPEN_DWGS_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_FILE_OPEN_DWGS_DIALOG_TITLE_COPY_TO {
            get {
                return ResourceManager.GetString("IDS_FILE_OPEN_DWGS_DIALOG_TITLE_COPY_TO", resourceCulture);
            }
        }
        
        public static string IDS_FILE_OPEN_DWGS_DIALOG_TITLE_LINK_TO {
            get {
                return ResourceManager.GetString("IDS_FILE_OPEN_DWGS_DIALOG_TITLE_LINK_TO", resourceCulture);
            }
        }
        
        public static string IDS_FILE_OPEN_ERROR {
            get {
                return ResourceManager.GetString("IDS_FILE_OPEN_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_FILE_OPEN_FILES_DIALOG_TITLE_COPY_TO {
            get {
                return ResourceManager.GetString("IDS_FILE_OPEN_FILES_DIALOG_TITLE_COPY_TO", resourceCulture);
            }
        }
        
        public static string IDS_FILE_OPEN_FILES_DIALOG_TITLE_LINK_TO {
            get {
                return ResourceManager.GetString("IDS_FILE_OPEN_FILES_DIALOG_TITLE_LINK_TO", resourceCulture);
            }
        }
        
        public static string IDS_FILE_OPEN_TEMPLATE_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_FILE_OPEN_TEMPLATE_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_FILE_OPEN_UPDATE_DWG_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_FILE_OPEN_UPDATE_DWG_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_FILE_READ_ONLY {
            get {
                return ResourceManager.GetString("IDS_FILE_READ_ONLY", resourceCulture);
            }
        }
        
        public static string IDS_FILE_READONLY_STATUS {
            get {
                return ResourceManager.GetString("IDS_FILE_READONLY_STATUS", resourceCulture);
            }
        }
        
        public static string IDS_FILE_SIZE_MSG {
            get {
                return ResourceManager.GetString("IDS_FILE_SIZE_MSG", resourceCulture);
            }
        }
        
        public static string IDS_FILE_TYPE_ALL {
            get {
                return ResourceManager.GetString("IDS_FILE_TYPE_ALL", resourceCulture);
            }
        }
        
        public static string IDS_FILE_TYPE_DGN {
            get {
                return ResourceManager.GetString("IDS_FILE_TYPE_DGN", resourceCulture);
            }
        }
        
        public static string IDS_FILE_TYPE_DWF {
            get {
                return ResourceManager.GetString("IDS_FILE_TYPE_DWF", resourceCulture);
            }
        }
        
        public static string IDS_FILE_TYPE_DWG {
            get {
                return ResourceManager.GetString("IDS_FILE_TYPE_DWG", resourceCulture);
            }
        }
        
        public static string IDS_FILE_TYPE_IMAGES {
            get {
                return ResourceManager.GetString("IDS_FILE_TYPE_IMAGES", resourceCulture);
            }
        }
        
        public static string IDS_FILE_TYPE_NAVISWORKS {
            get {
                return ResourceManager.GetString("IDS_FILE_TYPE_NAVISWORKS", resourceCulture);
            }
        }
        
        public static string IDS_FILE_TYPE_PDF {
            get {
                return ResourceManager.GetString("IDS_FILE_TYPE_PDF", resourceCulture);
            }
        }
        
        public static string IDS_FILE_TYPE_POINTCLOUD {
            get {
                return ResourceManager.GetString("IDS_FILE_TYPE_POINTCLOUD", resourceCulture);
            }
        }
        
        public static string IDS_FileNameTooLongDlgTitle {
            get {
                return ResourceManager.GetString("IDS_FileNameTooLongDlgTitle", resourceCulture);
            }
        }
        
        public static string IDS_FOLDER_DELETE_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("IDS_FOLDER_DELETE_NOT_ALLOWED", resourceCulture);
            }
        }
        
        public static string IDS_FOLDER_MOVE_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("IDS_FOLDER_MOVE_NOT_ALLOWED", resourceCulture);
            }
        }
        
        public static string IDS_FOLDER_RENAME_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("IDS_FOLDER_RENAME_NOT_ALLOWED", resourceCulture);
            }
        }
        
        public static string IDS_FOLDER_TEMPLATE_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_FOLDER_TEMPLATE_DIALOG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_FORMAT_BYTE_KB {
            get {
                return ResourceManager.GetString("IDS_FORMAT_BYTE_KB", resourceCulture);
            }
        }
        
        public static string IDS_FORMAT_BYTE_MB {
            get {
                return ResourceManager.GetString("IDS_FORMAT_BYTE_MB", resourceCulture);
            }
        }
        
        public static string IDS_FORMAT_EXISTS_ALREADY {
            get {
                return ResourceManager.GetString("IDS_FORMAT_EXISTS_ALREADY", resourceCulture);
            }
        }
        
        public static string IDS_FORMAT_EXISTS_ALREADY_OVERWRITE {
            get {
                return ResourceManager.GetString("IDS_FORMAT_EXISTS_ALREADY_OVERWRITE", resourceCulture);
            }
        }
        
        public static string IDS_FORMAT_EXPRESSION_TOO_LONG {
            get {
                return ResourceManager.GetString("IDS_FORMAT_EXPRESSION_TOO_LONG", resourceCulture);
            }
        }
        
        public static string IDS_FORMAT_EXPRESSION_TOO_LONG_HINT {
            get {
                return ResourceManager.GetString("IDS_FORMAT_EXPRESSION_TOO_LONG_HINT", resourceCulture);
            }
        }
        
        public static string IDS_FORMAT_NAME_TOO_LONG {
            get {
                return ResourceManager.GetString("IDS_FORMAT_NAME_TOO_LONG", resourceCulture);
            }
        }
        
        public static string IDS_FROM_A360 {
            get {
                return ResourceManager.GetString("IDS_FROM_A360", resourceCulture);
            }
        }
        
        public static string IDS_FROM_VAULT_SERVER {
            get {
                return ResourceManager.GetString("IDS_FROM_VAULT_SERVER", resourceCulture);
            }
        }
        
        public static string IDS_HAND_VALVE_TAG {
            get {
                return ResourceManager.GetString("IDS_HAND_VALVE_TAG", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_AnnotationStyles {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_AnnotationStyles", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_area_and_elevation {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_area_and_elevation", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_ClassPropertySettings {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_ClassPropertySettings", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_Connections {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_Connections", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_DMConfig {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_DMConfig", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_drawing_symbol_and_setup {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_drawing_symbol_and_setup", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_DrawingAutogen {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_DrawingAutogen", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_DrawingProperties {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_DrawingProperties", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_EndConnectors {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_EndConnectors", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_EngineeringItems {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_EngineeringItems", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_General {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_General", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_GraphicalStyles {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_GraphicalStyles", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_ImportExportSettings {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_ImportExportSettings", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_Isometric_ConfigureTB {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_Isometric_ConfigureTB", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_Isometric_Dimensions {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_Isometric_Dimensions", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_Isometric_Labels {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_Isometric_Labels", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_Isometric_Paths {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_Isometric_Paths", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_Isometric_Settings {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_Isometric_Settings", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_Isometric_SlopedLines {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_Isometric_SlopedLines", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_Joints {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_Joints", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_layer_color_settings {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_layer_color_settings", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_LineSettings {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_LineSettings", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_NonEngineeringItems {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_NonEngineeringItems", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_ortho_annotation_settings {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_ortho_annotation_settings", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_ortho_dwg_setting {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_ortho_dwg_setting", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_Paths {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_Paths", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_PipeLineGroup {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_PipeLineGroup", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_plant3d_class_definitions {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_plant3d_class_definitions", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_plant3d_dwg_settings {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_plant3d_dwg_settings", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_ProjectAutogen {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_ProjectAutogen", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_ProjectDetails {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_ProjectDetails", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_ProjectReports {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_ProjectReports", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_ProjectSettings {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_ProjectSettings", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_SelectionLists {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_SelectionLists", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_SignalLineGroup {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_SignalLineGroup", resourceCulture);
            }
        }
        
        public static string IDS_Help_ProjectSetup_TagFormats {
            get {
                return ResourceManager.GetString("IDS_Help_ProjectSetup_TagFormats", resourceCulture);
            }
        }
        
        public static string IDS_HELPLINK_CALGARY_SERVICE_UNAVAILABLE {
            get {
                return ResourceManager.GetString("IDS_HELPLINK_CALGARY_SERVICE_UNAVAILABLE", resourceCulture);
            }
        }
        
        public static string IDS_HELPTEXT_CALGARY_SERVICE_UNAVAILABLE {
            get {
                return ResourceManager.GetString("IDS_HELPTEXT_CALGARY_SERVICE_UNAVAILABLE", resourceCulture);
            }
        }
        
        public static string IDS_IMPORT_A_NEW_SELECTION_LIST {
            get {
                return ResourceManager.GetString("IDS_IMPORT_A_NEW_SELECTION_LIST", resourceCulture);
            }
        }
        
        public static string IDS_IMPORT_A_NEW_SELECTION_LIST_WITHPROMPT {
            get {
                return ResourceManager.GetString("IDS_IMPORT_A_NEW_SELECTION_LIST_WITHPROMPT", resourceCulture);
            }
        }
        
        public static string IDS_IMPORT_FROM_TITLE {
            get {
                return ResourceManager.GetString("IDS_IMPORT_FROM_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_IMPORT_TO_SELECTED_LIST {
            get {
                return ResourceManager.GetString("IDS_IMPORT_TO_SELECTED_LIST", resourceCulture);
            }
        }
        
        public static string IDS_INCREMENT {
            get {
                return ResourceManager.GetString("IDS_INCREMENT", resourceCulture);
            }
        }
        
        public static string IDS_INFO_DBNAME_PREFIX_SUCCESS {
            get {
                return ResourceManager.GetString("IDS_INFO_DBNAME_PREFIX_SUCCESS", resourceCulture);
            }
        }
        
        public static string IDS_INFO_VAULT_REMOVE_DRAWING_CAPTION {
            get {
                return ResourceManager.GetString("IDS_INFO_VAULT_REMOVE_DRAWING_CAPTION", resourceCulture);
            }
        }
        
        public static string IDS_INFO_VAULT_REMOVE_DRAWING_MSG {
            get {
                return ResourceManager.GetString("IDS_INFO_VAULT_REMOVE_DRAWING_MSG", resourceCulture);
            }
        }
        
        public static string IDS_INIT_VIEW_NAME {
            get {
                return ResourceManager.GetString("IDS_INIT_VIEW_NAME", resourceCulture);
            }
        }
        
        public static string IDS_INSTR_TAG {
            get {
                return ResourceManager.GetString("IDS_INSTR_TAG", resourceCulture);
            }
        }
        
        public static string IDS_INVALID_CHARS_FOR_VIEW_NAME {
            get {
                return ResourceManager.GetString("IDS_INVALID_CHARS_FOR_VIEW_NAME", resourceCulture);
            }
        }
        
        public static string IDS_INVALID_INPUT_ERROR_HEADER {
            get {
                return ResourceManager.GetString("IDS_INVALID_INPUT_ERROR_HEADER", resourceCulture);
            }
        }
        
        public static string IDS_INVALID_INPUT_ERROR_TITLE {
            get {
                return ResourceManager.GetString("IDS_INVALID_INPUT_ERROR_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_INVALID_MINPIPELENMAX {
            get {
                return ResourceManager.GetString("IDS_INVALID_MINPIPELENMAX", resourceCulture);
            }
        }
        
        public static string IDS_INVALID_MINPIPELENMIN {
            get {
                return ResourceManager.GetString("IDS_INVALID_MINPIPELENMIN", resourceCulture);
            }
        }
        
        public static string IDS_INVALID_PRJ_PART {
            get {
                return ResourceManager.GetString("IDS_INVALID_PRJ_PART", resourceCulture);
            }
        }
        
        public static string IDS_INVALID_WAFERBOLTROUNDINGMAX {
            get {
                return ResourceManager.GetString("IDS_INVALID_WAFERBOLTROUNDINGMAX", resourceCulture);
            }
        }
        
        public static string IDS_INVALID_WAFERBOLTROUNDINGMIN {
            get {
                return ResourceManager.GetString("IDS_INVALID_WAFERBOLTROUNDINGMIN", resourceCulture);
            }
        }
        
        public static string IDS_INVALID_WELDDOTSIZEMAX {
            get {
                return ResourceManager.GetString("IDS_INVALID_WELDDOTSIZEMAX", resourceCulture);
            }
        }
        
        public static string IDS_INVALID_WELDDOTSIZEMIN {
            get {
                return ResourceManager.GetString("IDS_INVALID_WELDDOTSIZEMIN", resourceCulture);
            }
        }
        
        public static string IDS_INVALID_WELDGAPSIZEMAX {
            get {
                return ResourceManager.GetString("IDS_INVALID_WELDGAPSIZEMAX", resourceCulture);
            }
        }
        
        public static string IDS_INVALID_WELDGAPSIZEMIN {
            get {
                return ResourceManager.GetString("IDS_INVALID_WELDGAPSIZEMIN", resourceCulture);
            }
        }
        
        public static string IDS_InvalidReportNameAlert {
            get {
                return ResourceManager.GetString("IDS_InvalidReportNameAlert", resourceCulture);
            }
        }
        
        public static string IDS_InvalidReportNameDlgTitle {
            get {
                return ResourceManager.GetString("IDS_InvalidReportNameDlgTitle", resourceCulture);
            }
        }
        
        public static string IDS_InvalidTagNameAlert {
            get {
                return ResourceManager.GetString("IDS_InvalidTagNameAlert", resourceCulture);
            }
        }
        
        public static string IDS_InvalidTagNameDlgTitle {
            get {
                return ResourceManager.GetString("IDS_InvalidTagNameDlgTitle", resourceCulture);
            }
        }
        
        public static string IDS_IS_IMPERIALMETRIC_ND {
            get {
                return ResourceManager.GetString("IDS_IS_IMPERIALMETRIC_ND", resourceCulture);
            }
        }
        
        public static string IDS_ISA_IMP {
            get {
                return ResourceManager.GetString("IDS_ISA_IMP", resourceCulture);
            }
        }
        
        public static string IDS_ISA_SYMBOL_MIGRATION_MAIN_OPERATION {
            get {
                return ResourceManager.GetString("IDS_ISA_SYMBOL_MIGRATION_MAIN_OPERATION", resourceCulture);
            }
        }
        
        public static string IDS_ISO_ADD_PROPERTY_SELECT_CLASS {
            get {
                return ResourceManager.GetString("IDS_ISO_ADD_PROPERTY_SELECT_CLASS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_ATR_MAP_NOT_MAPPED {
            get {
                return ResourceManager.GetString("IDS_ISO_ATR_MAP_NOT_MAPPED", resourceCulture);
            }
        }
        
        public static string IDS_ISO_ATTRIBUTESETUP_ANNOTMSG {
            get {
                return ResourceManager.GetString("IDS_ISO_ATTRIBUTESETUP_ANNOTMSG", resourceCulture);
            }
        }
        
        public static string IDS_ISO_BLINDFLANGESANDCAPS {
            get {
                return ResourceManager.GetString("IDS_ISO_BLINDFLANGESANDCAPS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_BOM_DOWN {
            get {
                return ResourceManager.GetString("IDS_ISO_BOM_DOWN", resourceCulture);
            }
        }
        
        public static string IDS_ISO_BOM_INVALID_INPUT {
            get {
                return ResourceManager.GetString("IDS_ISO_BOM_INVALID_INPUT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_BOM_PICK_POINT {
            get {
                return ResourceManager.GetString("IDS_ISO_BOM_PICK_POINT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_BOM_SPECIFY_WIDTH {
            get {
                return ResourceManager.GetString("IDS_ISO_BOM_SPECIFY_WIDTH", resourceCulture);
            }
        }
        
        public static string IDS_ISO_BOM_UP {
            get {
                return ResourceManager.GetString("IDS_ISO_BOM_UP", resourceCulture);
            }
        }
        
        public static string IDS_ISO_BROWSE_PCF_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ISO_BROWSE_PCF_DLG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_CANCEL {
            get {
                return ResourceManager.GetString("IDS_ISO_CANCEL", resourceCulture);
            }
        }
        
        public static string IDS_ISO_CANCEL_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_ISO_CANCEL_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_ISO_CENTER {
            get {
                return ResourceManager.GetString("IDS_ISO_CENTER", resourceCulture);
            }
        }
        
        public static string IDS_ISO_COLUMN_DIMENSION_STYLE {
            get {
                return ResourceManager.GetString("IDS_ISO_COLUMN_DIMENSION_STYLE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_COLUMN_VALVE_TYPE {
            get {
                return ResourceManager.GetString("IDS_ISO_COLUMN_VALVE_TYPE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_CREATEISOTYPE_DUPLICATE_NAME {
            get {
                return ResourceManager.GetString("IDS_ISO_CREATEISOTYPE_DUPLICATE_NAME", resourceCulture);
            }
        }
        
        public static string IDS_ISO_CREATEISOTYPE_EMPTY_NAME {
            get {
                return ResourceManager.GetString("IDS_ISO_CREATEISOTYPE_EMPTY_NAME", resourceCulture);
            }
        }
        
        public static string IDS_ISO_CREATEISOTYPE_LONG_NAME {
            get {
                return ResourceManager.GetString("IDS_ISO_CREATEISOTYPE_LONG_NAME", resourceCulture);
            }
        }
        
        public static string IDS_ISO_CREATEISOTYPE_WRONG_NAME {
            get {
                return ResourceManager.GetString("IDS_ISO_CREATEISOTYPE_WRONG_NAME", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DATE_FOUR_DIGITS_AMERICAN {
            get {
                return ResourceManager.GetString("IDS_ISO_DATE_FOUR_DIGITS_AMERICAN", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DATE_FOUR_DIGITS_BRITISH {
            get {
                return ResourceManager.GetString("IDS_ISO_DATE_FOUR_DIGITS_BRITISH", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DATE_FOUR_DIGITS_EUROPEAN {
            get {
                return ResourceManager.GetString("IDS_ISO_DATE_FOUR_DIGITS_EUROPEAN", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DATE_FOUR_DIGITS_STANDARD {
            get {
                return ResourceManager.GetString("IDS_ISO_DATE_FOUR_DIGITS_STANDARD", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DATE_TWO_DIGITS_AMERICAN {
            get {
                return ResourceManager.GetString("IDS_ISO_DATE_TWO_DIGITS_AMERICAN", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DATE_TWO_DIGITS_BRITISH {
            get {
                return ResourceManager.GetString("IDS_ISO_DATE_TWO_DIGITS_BRITISH", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DATE_TWO_DIGITS_EUROPEAN {
            get {
                return ResourceManager.GetString("IDS_ISO_DATE_TWO_DIGITS_EUROPEAN", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DATE_TWO_DIGITS_STANDARD {
            get {
                return ResourceManager.GetString("IDS_ISO_DATE_TWO_DIGITS_STANDARD", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DIMENSION_STOP_POINTS_OPTION_OFF {
            get {
                return ResourceManager.GetString("IDS_ISO_DIMENSION_STOP_POINTS_OPTION_OFF", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DRAWINGAREA_MARGIN_CAPTION {
            get {
                return ResourceManager.GetString("IDS_ISO_DRAWINGAREA_MARGIN_CAPTION", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DRAWINGAREA_MARGIN_WARNING {
            get {
                return ResourceManager.GetString("IDS_ISO_DRAWINGAREA_MARGIN_WARNING", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DS_PICK_ARROW_LOCATION {
            get {
                return ResourceManager.GetString("IDS_ISO_DS_PICK_ARROW_LOCATION", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DS_PICK_FIRST_POINT {
            get {
                return ResourceManager.GetString("IDS_ISO_DS_PICK_FIRST_POINT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_DS_PICK_SECOND_POINT {
            get {
                return ResourceManager.GetString("IDS_ISO_DS_PICK_SECOND_POINT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_ERROR_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ISO_ERROR_DLG_TITLE", resourceCulture);
            }
        }
    }
}
