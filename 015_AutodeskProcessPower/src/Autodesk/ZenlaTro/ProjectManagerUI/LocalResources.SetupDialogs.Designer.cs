namespace Autodesk.ProcessPower.ProjectManagerUI {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class LocalResources {
        
        public static string IDS_PROP_SYMLIST {
            get {
                return ResourceManager.GetString("IDS_PROP_SYMLIST", resourceCulture);
            }
        }
        
        public static string IDS_PROP_TAG {
            get {
                return ResourceManager.GetString("IDS_PROP_TAG", resourceCulture);
            }
        }
        
        public static string IDS_PROPERTY_MAPPING_CUSTOM_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_PROPERTY_MAPPING_CUSTOM_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_PROPERTY_MAPPING_INHERIT_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_PROPERTY_MAPPING_INHERIT_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_PROPERTY_MAPPING_SPEC_DRIVEN_OFF_MSG {
            get {
                return ResourceManager.GetString("IDS_PROPERTY_MAPPING_SPEC_DRIVEN_OFF_MSG", resourceCulture);
            }
        }
        
        public static string IDS_PROPERTY_MATCH_BOTH {
            get {
                return ResourceManager.GetString("IDS_PROPERTY_MATCH_BOTH", resourceCulture);
            }
        }
        
        public static string IDS_PROPERTY_MATCH_BOTH_PREFIX {
            get {
                return ResourceManager.GetString("IDS_PROPERTY_MATCH_BOTH_PREFIX", resourceCulture);
            }
        }
        
        public static string IDS_PROPERTY_MATCH_END {
            get {
                return ResourceManager.GetString("IDS_PROPERTY_MATCH_END", resourceCulture);
            }
        }
        
        public static string IDS_PROPERTY_MATCH_END1_PREFIX {
            get {
                return ResourceManager.GetString("IDS_PROPERTY_MATCH_END1_PREFIX", resourceCulture);
            }
        }
        
        public static string IDS_PROPERTY_MATCH_END2_PREFIX {
            get {
                return ResourceManager.GetString("IDS_PROPERTY_MATCH_END2_PREFIX", resourceCulture);
            }
        }
        
        public static string IDS_PS_ACCESS_DENIED {
            get {
                return ResourceManager.GetString("IDS_PS_ACCESS_DENIED", resourceCulture);
            }
        }
        
        public static string IDS_PS_ADD_CATEGORY {
            get {
                return ResourceManager.GetString("IDS_PS_ADD_CATEGORY", resourceCulture);
            }
        }
        
        public static string IDS_PS_ADD_ROW {
            get {
                return ResourceManager.GetString("IDS_PS_ADD_ROW", resourceCulture);
            }
        }
        
        public static string IDS_PS_ADD_SELECTION_LIST {
            get {
                return ResourceManager.GetString("IDS_PS_ADD_SELECTION_LIST", resourceCulture);
            }
        }
        
        public static string IDS_PS_ANN_DICT_MISSING {
            get {
                return ResourceManager.GetString("IDS_PS_ANN_DICT_MISSING", resourceCulture);
            }
        }
        
        public static string IDS_PS_ANNOTATION_NAME_COLON {
            get {
                return ResourceManager.GetString("IDS_PS_ANNOTATION_NAME_COLON", resourceCulture);
            }
        }
        
        public static string IDS_PS_ARE_SURE_DELETE {
            get {
                return ResourceManager.GetString("IDS_PS_ARE_SURE_DELETE", resourceCulture);
            }
        }
        
        public static string IDS_PS_ASSEM_DIR_NOT_FOUND {
            get {
                return ResourceManager.GetString("IDS_PS_ASSEM_DIR_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string IDS_PS_CATEGORY_DUP_NAME {
            get {
                return ResourceManager.GetString("IDS_PS_CATEGORY_DUP_NAME", resourceCulture);
            }
        }
        
        public static string IDS_PS_CATEGORY_DUP_NAME2 {
            get {
                return ResourceManager.GetString("IDS_PS_CATEGORY_DUP_NAME2", resourceCulture);
            }
        }
        
        public static string IDS_PS_CATEGORY_NAME_EMPTY_ERROR {
            get {
                return ResourceManager.GetString("IDS_PS_CATEGORY_NAME_EMPTY_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_PS_CATEGORY_NAME_INVALID {
            get {
                return ResourceManager.GetString("IDS_PS_CATEGORY_NAME_INVALID", resourceCulture);
            }
        }
        
        public static string IDS_PS_CELL_VALUE_TOO_LONG {
            get {
                return ResourceManager.GetString("IDS_PS_CELL_VALUE_TOO_LONG", resourceCulture);
            }
        }
        
        public static string IDS_PS_CHECKEDOUT_BY_OTHER_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_PS_CHECKEDOUT_BY_OTHER_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_PS_CHECKEDOUT_BY_YOU_ON_ANOTHER_MAHCINE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_PS_CHECKEDOUT_BY_YOU_ON_ANOTHER_MAHCINE_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_PS_CLASS_PROPERTY_PANEL_GROUPBOX_TEXT {
            get {
                return ResourceManager.GetString("IDS_PS_CLASS_PROPERTY_PANEL_GROUPBOX_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_PS_COPY_OF {
            get {
                return ResourceManager.GetString("IDS_PS_COPY_OF", resourceCulture);
            }
        }
        
        public static string IDS_PS_COPY_OF2 {
            get {
                return ResourceManager.GetString("IDS_PS_COPY_OF2", resourceCulture);
            }
        }
        
        public static string IDS_PS_DEF_DUPLICATE_NAME {
            get {
                return ResourceManager.GetString("IDS_PS_DEF_DUPLICATE_NAME", resourceCulture);
            }
        }
        
        public static string IDS_PS_DEFINE_EXPRESSION {
            get {
                return ResourceManager.GetString("IDS_PS_DEFINE_EXPRESSION", resourceCulture);
            }
        }
        
        public static string IDS_PS_DEL_END_CONNECTION {
            get {
                return ResourceManager.GetString("IDS_PS_DEL_END_CONNECTION", resourceCulture);
            }
        }
        
        public static string IDS_PS_DEL_OBJ_DEF {
            get {
                return ResourceManager.GetString("IDS_PS_DEL_OBJ_DEF", resourceCulture);
            }
        }
        
        public static string IDS_PS_DEL_PROPERTY {
            get {
                return ResourceManager.GetString("IDS_PS_DEL_PROPERTY", resourceCulture);
            }
        }
        
        public static string IDS_PS_DEL_SEL_CATEGORY {
            get {
                return ResourceManager.GetString("IDS_PS_DEL_SEL_CATEGORY", resourceCulture);
            }
        }
        
        public static string IDS_PS_DEL_SEL_LIST {
            get {
                return ResourceManager.GetString("IDS_PS_DEL_SEL_LIST", resourceCulture);
            }
        }
        
        public static string IDS_PS_DEL_STYLE {
            get {
                return ResourceManager.GetString("IDS_PS_DEL_STYLE", resourceCulture);
            }
        }
        
        public static string IDS_PS_DEL_TAG {
            get {
                return ResourceManager.GetString("IDS_PS_DEL_TAG", resourceCulture);
            }
        }
        
        public static string IDS_PS_DESCRIPTION {
            get {
                return ResourceManager.GetString("IDS_PS_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string IDS_PS_DIG_TITLE_INVALID_VALUE {
            get {
                return ResourceManager.GetString("IDS_PS_DIG_TITLE_INVALID_VALUE", resourceCulture);
            }
        }
        
        public static string IDS_PS_DIR_NOT_FOUND {
            get {
                return ResourceManager.GetString("IDS_PS_DIR_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string IDS_PS_DLG_CAPTION_DUP_END_CONN_NAME {
            get {
                return ResourceManager.GetString("IDS_PS_DLG_CAPTION_DUP_END_CONN_NAME", resourceCulture);
            }
        }
        
        public static string IDS_PS_DLG_CAPTION_DUP_NAME {
            get {
                return ResourceManager.GetString("IDS_PS_DLG_CAPTION_DUP_NAME", resourceCulture);
            }
        }
        
        public static string IDS_PS_DLG_CAPTION_END_CONN_BLOCKDEF {
            get {
                return ResourceManager.GetString("IDS_PS_DLG_CAPTION_END_CONN_BLOCKDEF", resourceCulture);
            }
        }
        
        public static string IDS_PS_DLG_CAPTION_ERROR {
            get {
                return ResourceManager.GetString("IDS_PS_DLG_CAPTION_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_PS_DLG_CAPTION_INVALID_NAME {
            get {
                return ResourceManager.GetString("IDS_PS_DLG_CAPTION_INVALID_NAME", resourceCulture);
            }
        }
        
        public static string IDS_PS_DLG_CAPTION_NO_NAME {
            get {
                return ResourceManager.GetString("IDS_PS_DLG_CAPTION_NO_NAME", resourceCulture);
            }
        }
        
        public static string IDS_PS_DLG_TITLE_ALERT {
            get {
                return ResourceManager.GetString("IDS_PS_DLG_TITLE_ALERT", resourceCulture);
            }
        }
        
        public static string IDS_PS_DLG_TITLE_CONFIRM_DELETE {
            get {
                return ResourceManager.GetString("IDS_PS_DLG_TITLE_CONFIRM_DELETE", resourceCulture);
            }
        }
        
        public static string IDS_PS_DLG_TITLE_SELECT_FILE {
            get {
                return ResourceManager.GetString("IDS_PS_DLG_TITLE_SELECT_FILE", resourceCulture);
            }
        }
        
        public static string IDS_PS_DO_YOU_WANT_TO_DEL_ROW {
            get {
                return ResourceManager.GetString("IDS_PS_DO_YOU_WANT_TO_DEL_ROW", resourceCulture);
            }
        }
        
        public static string IDS_PS_DRAWINGFIELD_YES {
            get {
                return ResourceManager.GetString("IDS_PS_DRAWINGFIELD_YES", resourceCulture);
            }
        }
        
        public static string IDS_PS_DUP_KEY {
            get {
                return ResourceManager.GetString("IDS_PS_DUP_KEY", resourceCulture);
            }
        }
        
        public static string IDS_PS_DUP_STYLE {
            get {
                return ResourceManager.GetString("IDS_PS_DUP_STYLE", resourceCulture);
            }
        }
        
        public static string IDS_PS_DWG_TITLE_DESC {
            get {
                return ResourceManager.GetString("IDS_PS_DWG_TITLE_DESC", resourceCulture);
            }
        }
        
        public static string IDS_PS_EMPTY_FORMAT {
            get {
                return ResourceManager.GetString("IDS_PS_EMPTY_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_PS_END_CONN_BLOCKDEF {
            get {
                return ResourceManager.GetString("IDS_PS_END_CONN_BLOCKDEF", resourceCulture);
            }
        }
        
        public static string IDS_PS_END_CONN_DEFAULT_TYPE_FLANGE {
            get {
                return ResourceManager.GetString("IDS_PS_END_CONN_DEFAULT_TYPE_FLANGE", resourceCulture);
            }
        }
        
        public static string IDS_PS_END_CONN_DEFAULT_TYPE_SOCKETWELDED {
            get {
                return ResourceManager.GetString("IDS_PS_END_CONN_DEFAULT_TYPE_SOCKETWELDED", resourceCulture);
            }
        }
        
        public static string IDS_PS_END_CONN_DEFAULT_TYPE_UNSPECIFIED {
            get {
                return ResourceManager.GetString("IDS_PS_END_CONN_DEFAULT_TYPE_UNSPECIFIED", resourceCulture);
            }
        }
        
        public static string IDS_PS_END_CONN_DEFAULT_TYPE_WELDED {
            get {
                return ResourceManager.GetString("IDS_PS_END_CONN_DEFAULT_TYPE_WELDED", resourceCulture);
            }
        }
        
        public static string IDS_PS_END_CONN_DUPLICATE_NAME {
            get {
                return ResourceManager.GetString("IDS_PS_END_CONN_DUPLICATE_NAME", resourceCulture);
            }
        }
        
        public static string IDS_PS_END_CONN_NAME_EMPTY {
            get {
                return ResourceManager.GetString("IDS_PS_END_CONN_NAME_EMPTY", resourceCulture);
            }
        }
        
        public static string IDS_PS_END_CONN_NAME_TOO_LONG {
            get {
                return ResourceManager.GetString("IDS_PS_END_CONN_NAME_TOO_LONG", resourceCulture);
            }
        }
        
        public static string IDS_PS_END_CONN_SYMBOL_NAME_INVALID {
            get {
                return ResourceManager.GetString("IDS_PS_END_CONN_SYMBOL_NAME_INVALID", resourceCulture);
            }
        }
        
        public static string IDS_PS_ENTER_INTEGER {
            get {
                return ResourceManager.GetString("IDS_PS_ENTER_INTEGER", resourceCulture);
            }
        }
        
        public static string IDS_PS_ENTER_VALID_DETAIL_DRAWING_NAME {
            get {
                return ResourceManager.GetString("IDS_PS_ENTER_VALID_DETAIL_DRAWING_NAME", resourceCulture);
            }
        }
        
        public static string IDS_PS_ENTER_VALID_INTEGER {
            get {
                return ResourceManager.GetString("IDS_PS_ENTER_VALID_INTEGER", resourceCulture);
            }
        }
        
        public static string IDS_PS_EQUIP_SNAPSHOTS_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_EQUIP_SNAPSHOTS_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_ERR_BUILDING_FORMAT {
            get {
                return ResourceManager.GetString("IDS_PS_ERR_BUILDING_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_PS_ERR_CREATING_FOLDER {
            get {
                return ResourceManager.GetString("IDS_PS_ERR_CREATING_FOLDER", resourceCulture);
            }
        }
        
        public static string IDS_PS_ERR_INVALID_DRAWING_FILE {
            get {
                return ResourceManager.GetString("IDS_PS_ERR_INVALID_DRAWING_FILE", resourceCulture);
            }
        }
        
        public static string IDS_PS_ERR_INVALID_TEMPLATE {
            get {
                return ResourceManager.GetString("IDS_PS_ERR_INVALID_TEMPLATE", resourceCulture);
            }
        }
        
        public static string IDS_PS_ERR_LOADING_SCHEMA {
            get {
                return ResourceManager.GetString("IDS_PS_ERR_LOADING_SCHEMA", resourceCulture);
            }
        }
        
        public static string IDS_PS_ERROR_COLON {
            get {
                return ResourceManager.GetString("IDS_PS_ERROR_COLON", resourceCulture);
            }
        }
        
        public static string IDS_PS_FAILED_TO_LOAD_PROJECT {
            get {
                return ResourceManager.GetString("IDS_PS_FAILED_TO_LOAD_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_PS_FAILED_TO_LOAD_PROJECT_0 {
            get {
                return ResourceManager.GetString("IDS_PS_FAILED_TO_LOAD_PROJECT_0", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_DIR_TOO_LONG1 {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_DIR_TOO_LONG1", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_DIR_TOO_LONG2 {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_DIR_TOO_LONG2", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_DIR_TOO_LONG3 {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_DIR_TOO_LONG3", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_INVALID_EXT_NOT_EXISTS {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_INVALID_EXT_NOT_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_NOT_FOUND {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_NOT_FOUND2 {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_NOT_FOUND2", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_OPEN_TITLE_SELECT_3DDWG_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_OPEN_TITLE_SELECT_3DDWG_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_OPEN_TITLE_SELECT_DWG_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_OPEN_TITLE_SELECT_DWG_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_OPEN_TITLE_SELECT_ORTHO_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_OPEN_TITLE_SELECT_ORTHO_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_OPEN_TITLE_SELECT_PISO_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_OPEN_TITLE_SELECT_PISO_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_OPEN_TITLE_SELECT_PRO_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_OPEN_TITLE_SELECT_PRO_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_OPEN_TITLE_SELECT_QISO_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_OPEN_TITLE_SELECT_QISO_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_OPEN_TITLE_SELECT_RELFILES_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_OPEN_TITLE_SELECT_RELFILES_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_FILE_OPEN_TITLE_SELECT_SS_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_FILE_OPEN_TITLE_SELECT_SS_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_INCREMENT_COLON {
            get {
                return ResourceManager.GetString("IDS_PS_INCREMENT_COLON", resourceCulture);
            }
        }
        
        public static string IDS_PS_INTEGER_FOR_INCREMENT {
            get {
                return ResourceManager.GetString("IDS_PS_INTEGER_FOR_INCREMENT", resourceCulture);
            }
        }
        
        public static string IDS_PS_INTEGER_FOR_LAST_USED {
            get {
                return ResourceManager.GetString("IDS_PS_INTEGER_FOR_LAST_USED", resourceCulture);
            }
        }
        
        public static string IDS_PS_INVALID_FILE_ENTER_VALID_FILE {
            get {
                return ResourceManager.GetString("IDS_PS_INVALID_FILE_ENTER_VALID_FILE", resourceCulture);
            }
        }
        
        public static string IDS_PS_INVALID_NUMBER {
            get {
                return ResourceManager.GetString("IDS_PS_INVALID_NUMBER", resourceCulture);
            }
        }
        
        public static string IDS_PS_LASTUSEDVALUE_COLON {
            get {
                return ResourceManager.GetString("IDS_PS_LASTUSEDVALUE_COLON", resourceCulture);
            }
        }
        
        public static string IDS_PS_MODIFY_REPORT_COLON {
            get {
                return ResourceManager.GetString("IDS_PS_MODIFY_REPORT_COLON", resourceCulture);
            }
        }
        
        public static string IDS_PS_MODIFY_TYPICAL {
            get {
                return ResourceManager.GetString("IDS_PS_MODIFY_TYPICAL", resourceCulture);
            }
        }
        
        public static string IDS_PS_NAME {
            get {
                return ResourceManager.GetString("IDS_PS_NAME", resourceCulture);
            }
        }
        
        public static string IDS_PS_NAME_EMPTY_ERR {
            get {
                return ResourceManager.GetString("IDS_PS_NAME_EMPTY_ERR", resourceCulture);
            }
        }
        
        public static string IDS_PS_NEW_ANN_STYLE {
            get {
                return ResourceManager.GetString("IDS_PS_NEW_ANN_STYLE", resourceCulture);
            }
        }
        
        public static string IDS_PS_NEW_CATEGORY_NAME {
            get {
                return ResourceManager.GetString("IDS_PS_NEW_CATEGORY_NAME", resourceCulture);
            }
        }
        
        public static string IDS_PS_NEW_DRAWING_AUTOGEN_PROP {
            get {
                return ResourceManager.GetString("IDS_PS_NEW_DRAWING_AUTOGEN_PROP", resourceCulture);
            }
        }
        
        public static string IDS_PS_NEW_REPORT_COLON {
            get {
                return ResourceManager.GetString("IDS_PS_NEW_REPORT_COLON", resourceCulture);
            }
        }
        
        public static string IDS_PS_NEW_SELECTION_LIST_NAME {
            get {
                return ResourceManager.GetString("IDS_PS_NEW_SELECTION_LIST_NAME", resourceCulture);
            }
        }
        
        public static string IDS_PS_NO_BLOCKDEF_END_CONNECTION {
            get {
                return ResourceManager.GetString("IDS_PS_NO_BLOCKDEF_END_CONNECTION", resourceCulture);
            }
        }
        
        public static string IDS_PS_NO_TAG_FORMAT_EXISTS_IN_DRAWING {
            get {
                return ResourceManager.GetString("IDS_PS_NO_TAG_FORMAT_EXISTS_IN_DRAWING", resourceCulture);
            }
        }
        
        public static string IDS_PS_NODE_NOT_FOUND {
            get {
                return ResourceManager.GetString("IDS_PS_NODE_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string IDS_PS_OBJ_DEF_DISPLAY_NAME_EMPTY_ERROR {
            get {
                return ResourceManager.GetString("IDS_PS_OBJ_DEF_DISPLAY_NAME_EMPTY_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_PS_OBJ_DEF_DISPLAY_NAME_TOO_LONG {
            get {
                return ResourceManager.GetString("IDS_PS_OBJ_DEF_DISPLAY_NAME_TOO_LONG", resourceCulture);
            }
        }
        
        public static string IDS_PS_OBJ_DEF_HAS_INSTANCE_DELETE {
            get {
                return ResourceManager.GetString("IDS_PS_OBJ_DEF_HAS_INSTANCE_DELETE", resourceCulture);
            }
        }
        
        public static string IDS_PS_OBJ_DEF_HAS_INSTANCE_RENAME {
            get {
                return ResourceManager.GetString("IDS_PS_OBJ_DEF_HAS_INSTANCE_RENAME", resourceCulture);
            }
        }
        
        public static string IDS_PS_OBJ_DEF_NAME_EMPTY_ERROR {
            get {
                return ResourceManager.GetString("IDS_PS_OBJ_DEF_NAME_EMPTY_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_PS_OBJ_DEF_NAME_INVALID {
            get {
                return ResourceManager.GetString("IDS_PS_OBJ_DEF_NAME_INVALID", resourceCulture);
            }
        }
        
        public static string IDS_PS_OBJ_DEF_NAME_TOO_LONG {
            get {
                return ResourceManager.GetString("IDS_PS_OBJ_DEF_NAME_TOO_LONG", resourceCulture);
            }
        }
        
        public static string IDS_PS_OBJ_NAME_STARTS_WITH_NUMBER {
            get {
                return ResourceManager.GetString("IDS_PS_OBJ_NAME_STARTS_WITH_NUMBER", resourceCulture);
            }
        }
        
        public static string IDS_PS_OBJ_NAME_STARTS_WITH_PNP {
            get {
                return ResourceManager.GetString("IDS_PS_OBJ_NAME_STARTS_WITH_PNP", resourceCulture);
            }
        }
        
        public static string IDS_PS_PATH_HAS_DUP_PROJECT {
            get {
                return ResourceManager.GetString("IDS_PS_PATH_HAS_DUP_PROJECT", resourceCulture);
            }
        }
        
        public static string IDS_PS_PLEASE_ENTER_VALID_EXP {
            get {
                return ResourceManager.GetString("IDS_PS_PLEASE_ENTER_VALID_EXP", resourceCulture);
            }
        }
        
        public static string IDS_PS_PLEASE_SPECIFY_AUTOGEN {
            get {
                return ResourceManager.GetString("IDS_PS_PLEASE_SPECIFY_AUTOGEN", resourceCulture);
            }
        }
        
        public static string IDS_PS_PNID_DESC {
            get {
                return ResourceManager.GetString("IDS_PS_PNID_DESC", resourceCulture);
            }
        }
        
        public static string IDS_PS_PRJ_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("IDS_PS_PRJ_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        public static string IDS_PS_PROJ_DWG_DIR_NOT_FOUND {
            get {
                return ResourceManager.GetString("IDS_PS_PROJ_DWG_DIR_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string IDS_PS_PROJECT_DIR_INVALID {
            get {
                return ResourceManager.GetString("IDS_PS_PROJECT_DIR_INVALID", resourceCulture);
            }
        }
        
        public static string IDS_PS_PROJECT_NAME_INVALID {
            get {
                return ResourceManager.GetString("IDS_PS_PROJECT_NAME_INVALID", resourceCulture);
            }
        }
        
        public static string IDS_PS_PROJECT_PATH_INVALID {
            get {
                return ResourceManager.GetString("IDS_PS_PROJECT_PATH_INVALID", resourceCulture);
            }
        }
        
        public static string IDS_PS_PROJECTFIELD_YES {
            get {
                return ResourceManager.GetString("IDS_PS_PROJECTFIELD_YES", resourceCulture);
            }
        }
        
        public static string IDS_PS_PROP_NAME_EMPTY {
            get {
                return ResourceManager.GetString("IDS_PS_PROP_NAME_EMPTY", resourceCulture);
            }
        }
        
        public static string IDS_PS_PROPERTY_NAME_EMPTY_ERROR {
            get {
                return ResourceManager.GetString("IDS_PS_PROPERTY_NAME_EMPTY_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_PS_PROPERTY_NAME_STARTS_WITH_NUMBER {
            get {
                return ResourceManager.GetString("IDS_PS_PROPERTY_NAME_STARTS_WITH_NUMBER", resourceCulture);
            }
        }
        
        public static string IDS_PS_PROPERTYNAME_LINENUMBER {
            get {
                return ResourceManager.GetString("IDS_PS_PROPERTYNAME_LINENUMBER", resourceCulture);
            }
        }
        
        public static string IDS_PS_PROPERTYNAME_MATERIAL {
            get {
                return ResourceManager.GetString("IDS_PS_PROPERTYNAME_MATERIAL", resourceCulture);
            }
        }
        
        public static string IDS_PS_PROPERTYNAME_NOMINAL_DIAMETER {
            get {
                return ResourceManager.GetString("IDS_PS_PROPERTYNAME_NOMINAL_DIAMETER", resourceCulture);
            }
        }
        
        public static string IDS_PS_PROPERTYNAME_SERVICE {
            get {
                return ResourceManager.GetString("IDS_PS_PROPERTYNAME_SERVICE", resourceCulture);
            }
        }
        
        public static string IDS_PS_PROPERTYNAME_SPEC {
            get {
                return ResourceManager.GetString("IDS_PS_PROPERTYNAME_SPEC", resourceCulture);
            }
        }
        
        public static string IDS_PS_REPORT_DIR_NOT_FOUND {
            get {
                return ResourceManager.GetString("IDS_PS_REPORT_DIR_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string IDS_PS_SCHEMA_ERROR_FORMAT {
            get {
                return ResourceManager.GetString("IDS_PS_SCHEMA_ERROR_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_PS_SCHEMA_LOADED_FAILED {
            get {
                return ResourceManager.GetString("IDS_PS_SCHEMA_LOADED_FAILED", resourceCulture);
            }
        }
        
        public static string IDS_PS_SCHEMA_LOADED_SUCC {
            get {
                return ResourceManager.GetString("IDS_PS_SCHEMA_LOADED_SUCC", resourceCulture);
            }
        }
        
        public static string IDS_PS_SCHEMA_RELOAD {
            get {
                return ResourceManager.GetString("IDS_PS_SCHEMA_RELOAD", resourceCulture);
            }
        }
        
        public static string IDS_PS_SCHEMA_VALIDATION_ERROR {
            get {
                return ResourceManager.GetString("IDS_PS_SCHEMA_VALIDATION_ERROR", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_ASSEM_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_ASSEM_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_BLOCK_DRAWING {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_BLOCK_DRAWING", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_CLASS_PROP {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_CLASS_PROP", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_DRAWING_AUTOGEN_PROP {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_DRAWING_AUTOGEN_PROP", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_DRAWING_FILE {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_DRAWING_FILE", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_DRAWING_PROP {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_DRAWING_PROP", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_DWG_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_DWG_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_END_CONNECT_SOURCE {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_END_CONNECT_SOURCE", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_END_CONNECTION {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_END_CONNECTION", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_EQUIP_SNAPSHOTS_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_EQUIP_SNAPSHOTS_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_ORHO_DWG_DIR {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_ORHO_DWG_DIR", resourceCulture);
            }
        }
        
        public static string IDS_PS_SELECT_PROJECT_PROP {
            get {
                return ResourceManager.GetString("IDS_PS_SELECT_PROJECT_PROP", resourceCulture);
            }
        }
    }
}
