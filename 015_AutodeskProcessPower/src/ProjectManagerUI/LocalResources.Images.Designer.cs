namespace Autodesk.ProcessPower.ProjectManagerUI {
    public partial class LocalResources {

        public static string IDS_WRN_FILEMOVE_TITLE {
            get {
                return ResourceManager.GetString("IDS_WRN_FILEMOVE_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_WRN_FILES_ARE_CHECKED_OUT {
            get {
                return ResourceManager.GetString("IDS_WRN_FILES_ARE_CHECKED_OUT", resourceCulture);
            }
        }
        
        public static string IDS_WRN_INVALID_INPUT {
            get {
                return ResourceManager.GetString("IDS_WRN_INVALID_INPUT", resourceCulture);
            }
        }
        
        public static string IDS_WRN_ISO_DIFFERENTTYPESELECTED {
            get {
                return ResourceManager.GetString("IDS_WRN_ISO_DIFFERENTTYPESELECTED", resourceCulture);
            }
        }
        
        public static string IDS_WRN_LAYER_INVALID_CHARS {
            get {
                return ResourceManager.GetString("IDS_WRN_LAYER_INVALID_CHARS", resourceCulture);
            }
        }
        
        public static string IDS_WRN_LDT_FILE_PATH {
            get {
                return ResourceManager.GetString("IDS_WRN_LDT_FILE_PATH", resourceCulture);
            }
        }
        
        public static string IDS_WRN_LOAD_ASSEMBLY_FAILED {
            get {
                return ResourceManager.GetString("IDS_WRN_LOAD_ASSEMBLY_FAILED", resourceCulture);
            }
        }
        
        public static string IDS_WRN_MOVE_FILE_OPEN {
            get {
                return ResourceManager.GetString("IDS_WRN_MOVE_FILE_OPEN", resourceCulture);
            }
        }
        
        public static string IDS_WRN_MOVE_FILE_READ_ONLY {
            get {
                return ResourceManager.GetString("IDS_WRN_MOVE_FILE_READ_ONLY", resourceCulture);
            }
        }
        
        public static string IDS_WRN_NEW_FILE_EMPTY_NAME {
            get {
                return ResourceManager.GetString("IDS_WRN_NEW_FILE_EMPTY_NAME", resourceCulture);
            }
        }
        
        public static string IDS_WRN_NEW_FILE_EXCEED_LENGTH {
            get {
                return ResourceManager.GetString("IDS_WRN_NEW_FILE_EXCEED_LENGTH", resourceCulture);
            }
        }
        
        public static string IDS_WRN_NEW_FILE_ONLY_NUMERIC_ACCEPTED {
            get {
                return ResourceManager.GetString("IDS_WRN_NEW_FILE_ONLY_NUMERIC_ACCEPTED", resourceCulture);
            }
        }
        
        public static string IDS_WRN_NOT_ON_LOCAL_DRIVE {
            get {
                return ResourceManager.GetString("IDS_WRN_NOT_ON_LOCAL_DRIVE", resourceCulture);
            }
        }
        
        public static string IDS_WRN_OPENDWG_CHECKOUT {
            get {
                return ResourceManager.GetString("IDS_WRN_OPENDWG_CHECKOUT", resourceCulture);
            }
        }
        
        public static string IDS_WRN_ORTHO_FILE_READ_ONLY {
            get {
                return ResourceManager.GetString("IDS_WRN_ORTHO_FILE_READ_ONLY", resourceCulture);
            }
        }
        
        public static string IDS_WRN_ORTHODWG_LOCKED {
            get {
                return ResourceManager.GetString("IDS_WRN_ORTHODWG_LOCKED", resourceCulture);
            }
        }
        
        public static string IDS_WRN_ORTHOREADONLYDWG {
            get {
                return ResourceManager.GetString("IDS_WRN_ORTHOREADONLYDWG", resourceCulture);
            }
        }
        
        public static string IDS_WRN_P360_CLOSE_DWGS_PROMPT {
            get {
                return ResourceManager.GetString("IDS_WRN_P360_CLOSE_DWGS_PROMPT", resourceCulture);
            }
        }
        
        public static string IDS_WRN_PRJ_FOLDER_LOCATION {
            get {
                return ResourceManager.GetString("IDS_WRN_PRJ_FOLDER_LOCATION", resourceCulture);
            }
        }
        
        public static string IDS_WRN_PROJECT_FILES_NOT_IN_RELATIVE_DIR {
            get {
                return ResourceManager.GetString("IDS_WRN_PROJECT_FILES_NOT_IN_RELATIVE_DIR", resourceCulture);
            }
        }
        
        public static string IDS_WRN_RENAME_DUPLICATE_FILENAME {
            get {
                return ResourceManager.GetString("IDS_WRN_RENAME_DUPLICATE_FILENAME", resourceCulture);
            }
        }
        
        public static string IDS_WRN_RENAME_FILE_ALREADY_EXIST {
            get {
                return ResourceManager.GetString("IDS_WRN_RENAME_FILE_ALREADY_EXIST", resourceCulture);
            }
        }
        
        public static string IDS_WRN_RENAME_FILE_OPEN {
            get {
                return ResourceManager.GetString("IDS_WRN_RENAME_FILE_OPEN", resourceCulture);
            }
        }
        
        public static string IDS_WRN_RENAME_FILE_READ_ONLY {
            get {
                return ResourceManager.GetString("IDS_WRN_RENAME_FILE_READ_ONLY", resourceCulture);
            }
        }
        
        public static string IDS_WRN_SHARE_VAULTPROJ_P360 {
            get {
                return ResourceManager.GetString("IDS_WRN_SHARE_VAULTPROJ_P360", resourceCulture);
            }
        }
        
        public static string IDS_WRN_SPEC_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("IDS_WRN_SPEC_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_WRN_SPECIFY_LOCAL_PATH {
            get {
                return ResourceManager.GetString("IDS_WRN_SPECIFY_LOCAL_PATH", resourceCulture);
            }
        }
        
        public static string IDS_WRN_SPECIFY_WORKING_FOLDER {
            get {
                return ResourceManager.GetString("IDS_WRN_SPECIFY_WORKING_FOLDER", resourceCulture);
            }
        }
        
        public static string IDS_WRN_VAULT_CANNOT_COMPLETE_ACTION {
            get {
                return ResourceManager.GetString("IDS_WRN_VAULT_CANNOT_COMPLETE_ACTION", resourceCulture);
            }
        }
        
        public static string IDS_WRN_VAULT_CHECKED_OUT {
            get {
                return ResourceManager.GetString("IDS_WRN_VAULT_CHECKED_OUT", resourceCulture);
            }
        }
        
        public static string IDS_WRN_VAULT_COMMAND_NOT_AVAIALABLE {
            get {
                return ResourceManager.GetString("IDS_WRN_VAULT_COMMAND_NOT_AVAIALABLE", resourceCulture);
            }
        }
        
        public static string IDS_WRN_VAULT_NOT_SIGNIN {
            get {
                return ResourceManager.GetString("IDS_WRN_VAULT_NOT_SIGNIN", resourceCulture);
            }
        }
        
        public static string IDS_WRN_VAULT_REFRESH_WORKSPACE {
            get {
                return ResourceManager.GetString("IDS_WRN_VAULT_REFRESH_WORKSPACE", resourceCulture);
            }
        }
        
        public static string IDS_WRN_VAULT_REFRESH_WS_MAIN {
            get {
                return ResourceManager.GetString("IDS_WRN_VAULT_REFRESH_WS_MAIN", resourceCulture);
            }
        }
        
        public static string IDS_WRN_VAULT_RELATIVE_DIR_PATH {
            get {
                return ResourceManager.GetString("IDS_WRN_VAULT_RELATIVE_DIR_PATH", resourceCulture);
            }
        }
        
        public static string IDS_WRN_VAULT_SAVE_FILE {
            get {
                return ResourceManager.GetString("IDS_WRN_VAULT_SAVE_FILE", resourceCulture);
            }
        }
        
        public static string IDS_XDB_DS_DATA_SOURCE {
            get {
                return ResourceManager.GetString("IDS_XDB_DS_DATA_SOURCE", resourceCulture);
            }
        }
        
        public static string IDS_XDB_DS_INITIAL_CATALOG {
            get {
                return ResourceManager.GetString("IDS_XDB_DS_INITIAL_CATALOG", resourceCulture);
            }
        }
        
        public static string IDS_XDB_DS_PROVIDER {
            get {
                return ResourceManager.GetString("IDS_XDB_DS_PROVIDER", resourceCulture);
            }
        }
        
        public static string IDS_XDB_DS_UNAVAILABLE {
            get {
                return ResourceManager.GetString("IDS_XDB_DS_UNAVAILABLE", resourceCulture);
            }
        }
        
        public static string IDS_XDB_MAP_PROPERTIES_CLASS {
            get {
                return ResourceManager.GetString("IDS_XDB_MAP_PROPERTIES_CLASS", resourceCulture);
            }
        }
        
        public static string IDS_XDB_MAP_PROPERTIES_COLUMN_HEADER_EXISTING {
            get {
                return ResourceManager.GetString("IDS_XDB_MAP_PROPERTIES_COLUMN_HEADER_EXISTING", resourceCulture);
            }
        }
        
        public static string IDS_XDB_MAP_PROPERTIES_COLUMN_HEADER_VIRTUAL {
            get {
                return ResourceManager.GetString("IDS_XDB_MAP_PROPERTIES_COLUMN_HEADER_VIRTUAL", resourceCulture);
            }
        }
        
        public static string IDS_XDB_MAP_PROPERTIES_DATA_SOURCE {
            get {
                return ResourceManager.GetString("IDS_XDB_MAP_PROPERTIES_DATA_SOURCE", resourceCulture);
            }
        }
        
        public static string IDS_XDB_MAP_PROPERTIES_MAPPING {
            get {
                return ResourceManager.GetString("IDS_XDB_MAP_PROPERTIES_MAPPING", resourceCulture);
            }
        }
        
        public static string IDS_XDB_MAP_PROPERTIES_MIGRATED {
            get {
                return ResourceManager.GetString("IDS_XDB_MAP_PROPERTIES_MIGRATED", resourceCulture);
            }
        }
        
        public static string IDS_XDB_MAP_PROPERTIES_SELECT_A_PROPERTY {
            get {
                return ResourceManager.GetString("IDS_XDB_MAP_PROPERTIES_SELECT_A_PROPERTY", resourceCulture);
            }
        }
        
        public static string IDS_XDB_MAP_PROPERTIES_TABLE {
            get {
                return ResourceManager.GetString("IDS_XDB_MAP_PROPERTIES_TABLE", resourceCulture);
            }
        }
        
        public static string IDS_XDB_MAP_PROPERTIES_VIRTUAL {
            get {
                return ResourceManager.GetString("IDS_XDB_MAP_PROPERTIES_VIRTUAL", resourceCulture);
            }
        }

        public static string IDS_XDB_PROPERTY_MAPPED {
            get {
                return ResourceManager.GetString("IDS_XDB_PROPERTY_MAPPED", resourceCulture);
            }
        }

        public static System.Drawing.Bitmap ImageDimensionStyle {
            get {
                object obj = ResourceManager.GetObject("ImageDimensionStyle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ImageMultiLeaderStyle {
            get {
                object obj = ResourceManager.GetObject("ImageMultiLeaderStyle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ImageTableStyle {
            get {
                object obj = ResourceManager.GetObject("ImageTableStyle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ImageTextStyle {
            get {
                object obj = ResourceManager.GetObject("ImageTextStyle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ImportFromExcel {
            get {
                object obj = ResourceManager.GetObject("ImportFromExcel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap inc_gas {
            get {
                object obj = ResourceManager.GetObject("inc_gas", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Information {
            get {
                object obj = ResourceManager.GetObject("Information", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap inherit {
            get {
                object obj = ResourceManager.GetObject("inherit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap inl_dim {
            get {
                object obj = ResourceManager.GetObject("inl_dim", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap inuse {
            get {
                object obj = ResourceManager.GetObject("inuse", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ISO_ISOTBTABLESETUP_ORTHO_TABLETYPE_GROUPBY_ITEMIZED {
            get {
                return ResourceManager.GetString("ISO_ISOTBTABLESETUP_ORTHO_TABLETYPE_GROUPBY_ITEMIZED", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Iso_symbology {
            get {
                object obj = ResourceManager.GetObject("Iso_symbology", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap IsoDims_End {
            get {
                object obj = ResourceManager.GetObject("IsoDims_End", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap IsoDims_End_Locating {
            get {
                object obj = ResourceManager.GetObject("IsoDims_End_Locating", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap IsoDims_End_String_Locating {
            get {
                object obj = ResourceManager.GetObject("IsoDims_End_String_Locating", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap IsoDims_Locating {
            get {
                object obj = ResourceManager.GetObject("IsoDims_Locating", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap IsoDims_NoDimensions {
            get {
                object obj = ResourceManager.GetObject("IsoDims_NoDimensions", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap IsoDims_Offset_Distance {
            get {
                object obj = ResourceManager.GetObject("IsoDims_Offset_Distance", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap IsoDims_Pea {
            get {
                object obj = ResourceManager.GetObject("IsoDims_Pea", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap IsoDims_String {
            get {
                object obj = ResourceManager.GetObject("IsoDims_String", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap IsoDims_String_End {
            get {
                object obj = ResourceManager.GetObject("IsoDims_String_End", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap IsoDims_String_Locating {
            get {
                object obj = ResourceManager.GetObject("IsoDims_String_Locating", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap isometricDWG_16 {
            get {
                object obj = ResourceManager.GetObject("isometricDWG_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon isometricDWGs_Node_16 {
            get {
                object obj = ResourceManager.GetObject("isometricDWGs_Node_16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Light_hover {
            get {
                object obj = ResourceManager.GetObject("Light_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Light_not_selected {
            get {
                object obj = ResourceManager.GetObject("Light_not_selected", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Light_selected {
            get {
                object obj = ResourceManager.GetObject("Light_selected", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap LightBulb_32xLG {
            get {
                object obj = ResourceManager.GetObject("LightBulb_32xLG", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap line_k {
            get {
                object obj = ResourceManager.GetObject("line_k", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap line_w {
            get {
                object obj = ResourceManager.GetObject("line_w", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap lines {
            get {
                object obj = ResourceManager.GetObject("lines", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap linkToDrawing_16 {
            get {
                object obj = ResourceManager.GetObject("linkToDrawing_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap loop1 {
            get {
                object obj = ResourceManager.GetObject("loop1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Minus {
            get {
                object obj = ResourceManager.GetObject("Minus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap missing {
            get {
                object obj = ResourceManager.GetObject("missing", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ModifyReport_Down {
            get {
                object obj = ResourceManager.GetObject("ModifyReport_Down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ModifyReport_Up {
            get {
                object obj = ResourceManager.GetObject("ModifyReport_Up", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap multi_user {
            get {
                object obj = ResourceManager.GetObject("multi_user", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ne {
            get {
                object obj = ResourceManager.GetObject("ne", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap new_sheet {
            get {
                object obj = ResourceManager.GetObject("new_sheet", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap off_k {
            get {
                object obj = ResourceManager.GetObject("off_k", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap off_w {
            get {
                object obj = ResourceManager.GetObject("off_w", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ok {
            get {
                object obj = ResourceManager.GetObject("ok", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon Open {
            get {
                object obj = ResourceManager.GetObject("Open", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Bitmap OrphanAnn {
            get {
                object obj = ResourceManager.GetObject("OrphanAnn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Back_View {
            get {
                object obj = ResourceManager.GetObject("Ortho_Back_View", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Back_View_Highlighted {
            get {
                object obj = ResourceManager.GetObject("Ortho_Back_View_Highlighted", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Bottom_View {
            get {
                object obj = ResourceManager.GetObject("Ortho_Bottom_View", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Bottom_View_Highlighted {
            get {
                object obj = ResourceManager.GetObject("Ortho_Bottom_View_Highlighted", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ortho_cornered_elbow {
            get {
                object obj = ResourceManager.GetObject("ortho_cornered_elbow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ortho_cornered_elbow_unsel {
            get {
                object obj = ResourceManager.GetObject("ortho_cornered_elbow_unsel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Current_View {
            get {
                object obj = ResourceManager.GetObject("Ortho_Current_View", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Current_View_Highlight {
            get {
                object obj = ResourceManager.GetObject("Ortho_Current_View_Highlight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ortho_curved_elbow {
            get {
                object obj = ResourceManager.GetObject("ortho_curved_elbow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ortho_curved_elbow_unsel {
            get {
                object obj = ResourceManager.GetObject("ortho_curved_elbow_unsel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Front_View {
            get {
                object obj = ResourceManager.GetObject("Ortho_Front_View", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Front_View_Highlighted {
            get {
                object obj = ResourceManager.GetObject("Ortho_Front_View_Highlighted", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Left_View {
            get {
                object obj = ResourceManager.GetObject("Ortho_Left_View", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Left_View_Highlight {
            get {
                object obj = ResourceManager.GetObject("Ortho_Left_View_Highlight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_NE_View {
            get {
                object obj = ResourceManager.GetObject("Ortho_NE_View", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_NE_View_Highlight {
            get {
                object obj = ResourceManager.GetObject("Ortho_NE_View_Highlight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_NW_View {
            get {
                object obj = ResourceManager.GetObject("Ortho_NW_View", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_NW_View_Highlight {
            get {
                object obj = ResourceManager.GetObject("Ortho_NW_View_Highlight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Right_View {
            get {
                object obj = ResourceManager.GetObject("Ortho_Right_View", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Right_View_Highlight {
            get {
                object obj = ResourceManager.GetObject("Ortho_Right_View_Highlight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_SE_View {
            get {
                object obj = ResourceManager.GetObject("Ortho_SE_View", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_SE_View_Highlight {
            get {
                object obj = ResourceManager.GetObject("Ortho_SE_View_Highlight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_SW_View {
            get {
                object obj = ResourceManager.GetObject("Ortho_SW_View", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_SW_View_Highlight {
            get {
                object obj = ResourceManager.GetObject("Ortho_SW_View_Highlight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Top_View {
            get {
                object obj = ResourceManager.GetObject("Ortho_Top_View", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ortho_Top_View_Highlight {
            get {
                object obj = ResourceManager.GetObject("Ortho_Top_View_Highlight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Orthographic_DWG_16 {
            get {
                object obj = ResourceManager.GetObject("Orthographic_DWG_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon OrthographicDWGs_Node_16 {
            get {
                object obj = ResourceManager.GetObject("OrthographicDWGs_Node_16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Bitmap oval_k {
            get {
                object obj = ResourceManager.GetObject("oval_k", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap oval_w {
            get {
                object obj = ResourceManager.GetObject("oval_w", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap paren_k {
            get {
                object obj = ResourceManager.GetObject("paren_k", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap paren_w {
            get {
                object obj = ResourceManager.GetObject("paren_w", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PCF_Export_16 {
            get {
                object obj = ResourceManager.GetObject("PCF_Export_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon pick_a_point_16x16 {
            get {
                object obj = ResourceManager.GetObject("pick_a_point_16x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon PID_drawing_16 {
            get {
                object obj = ResourceManager.GetObject("PID_drawing_16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Bitmap pipe_specs_node {
            get {
                object obj = ResourceManager.GetObject("pipe_specs_node", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap piping {
            get {
                object obj = ResourceManager.GetObject("piping", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon Piping_Drawing_16 {
            get {
                object obj = ResourceManager.GetObject("Piping_Drawing_16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Plus {
            get {
                object obj = ResourceManager.GetObject("Plus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PM_Datagrid_16 {
            get {
                object obj = ResourceManager.GetObject("PM_Datagrid_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PM_project_setup_16 {
            get {
                object obj = ResourceManager.GetObject("PM_project_setup_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PM_spec_viewer_16 {
            get {
                object obj = ResourceManager.GetObject("PM_spec_viewer_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PM_validate_new_16 {
            get {
                object obj = ResourceManager.GetObject("PM_validate_new_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PM_validateSettings_16 {
            get {
                object obj = ResourceManager.GetObject("PM_validateSettings_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PM_validateSummary_16 {
            get {
                object obj = ResourceManager.GetObject("PM_validateSummary_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PM_VaultCheckIn_16 {
            get {
                object obj = ResourceManager.GetObject("PM_VaultCheckIn_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PM_VaultCheckOut_16 {
            get {
                object obj = ResourceManager.GetObject("PM_VaultCheckOut_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PM_VaultOptions_16 {
            get {
                object obj = ResourceManager.GetObject("PM_VaultOptions_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PM_VaultUndoCheckOut_16 {
            get {
                object obj = ResourceManager.GetObject("PM_VaultUndoCheckOut_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PM_XrefToCurDWG_16 {
            get {
                object obj = ResourceManager.GetObject("PM_XrefToCurDWG_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PM_XrefToCurDWGLocal_16 {
            get {
                object obj = ResourceManager.GetObject("PM_XrefToCurDWGLocal_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap prjmgr_PS {
            get {
                object obj = ResourceManager.GetObject("prjmgr_PS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Icon PrjXrefFileIcon {
            get {
                object obj = ResourceManager.GetObject("PrjXrefFileIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon PrjXrefFileLocked {
            get {
                object obj = ResourceManager.GetObject("PrjXrefFileLocked", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Production_ISO_32 {
            get {
                object obj = ResourceManager.GetObject("Production ISO_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon proj_mgr {
            get {
                object obj = ResourceManager.GetObject("proj_mgr", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Project_Icon {
            get {
                object obj = ResourceManager.GetObject("Project_Icon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap project_setup_16 {
            get {
                object obj = ResourceManager.GetObject("project_setup_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap publish {
            get {
                object obj = ResourceManager.GetObject("publish", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Quick_ISO_32 {
            get {
                object obj = ResourceManager.GetObject("Quick ISO_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap rect_k {
            get {
                object obj = ResourceManager.GetObject("rect_k", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap rect_w {
            get {
                object obj = ResourceManager.GetObject("rect_w", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
