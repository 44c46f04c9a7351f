namespace CatalogBuilderUI.Properties {
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CatalogBuilderUI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Icon Bullet {
            get {
                object obj = ResourceManager.GetObject("Bullet", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string IDS_CATALOG_SETTING_TITLE {
            get {
                return ResourceManager.GetString("IDS_CATALOG_SETTING_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_CATALOGBUILD_BUILDINGCATALOG {
            get {
                return ResourceManager.GetString("IDS_CATALOGBUILD_BUILDINGCATALOG", resourceCulture);
            }
        }
        
        internal static string IDS_CATALOGBUILD_UPDATINGCATALOGSCHEMA {
            get {
                return ResourceManager.GetString("IDS_CATALOGBUILD_UPDATINGCATALOGSCHEMA", resourceCulture);
            }
        }
        
        internal static string IDS_CATALOGBUILDERNAME {
            get {
                return ResourceManager.GetString("IDS_CATALOGBUILDERNAME", resourceCulture);
            }
        }
        
        internal static string IDS_DLG_ADD_EXISTING_CATALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_DLG_ADD_EXISTING_CATALOG_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_DLG_CONTENT_PACK_TITLE {
            get {
                return ResourceManager.GetString("IDS_DLG_CONTENT_PACK_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_DLG_FILTER_CATALOGFILE {
            get {
                return ResourceManager.GetString("IDS_DLG_FILTER_CATALOGFILE", resourceCulture);
            }
        }
        
        internal static string IDS_DLG_FILTER_CATALOGTEMPLATEFILE {
            get {
                return ResourceManager.GetString("IDS_DLG_FILTER_CATALOGTEMPLATEFILE", resourceCulture);
            }
        }
        
        internal static string IDS_DLG_FILTER_DWGFILE {
            get {
                return ResourceManager.GetString("IDS_DLG_FILTER_DWGFILE", resourceCulture);
            }
        }
        
        internal static string IDS_DLG_FILTER_IMAGEFILE {
            get {
                return ResourceManager.GetString("IDS_DLG_FILTER_IMAGEFILE", resourceCulture);
            }
        }
        
        internal static string IDS_DLG_FILTER_PACKFILE {
            get {
                return ResourceManager.GetString("IDS_DLG_FILTER_PACKFILE", resourceCulture);
            }
        }
        
        internal static string IDS_DLG_FILTER_SCRIPTFILE {
            get {
                return ResourceManager.GetString("IDS_DLG_FILTER_SCRIPTFILE", resourceCulture);
            }
        }
        
        internal static string IDS_DLG_NEW_CATALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_DLG_NEW_CATALOG_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_DLG_PATH_BROWNSE_TITLE {
            get {
                return ResourceManager.GetString("IDS_DLG_PATH_BROWNSE_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_DWG_FILE_SELECTION_DLG_ALERT {
            get {
                return ResourceManager.GetString("IDS_DWG_FILE_SELECTION_DLG_ALERT", resourceCulture);
            }
        }
        
        internal static string IDS_DWG_FILE_SELECTION_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_DWG_FILE_SELECTION_DLG_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_DWG_FILE_SELECTION_INVALID {
            get {
                return ResourceManager.GetString("IDS_DWG_FILE_SELECTION_INVALID", resourceCulture);
            }
        }
        
        internal static string IDS_DWG_FILE_SELECTION_INVALID_PORTNUM {
            get {
                return ResourceManager.GetString("IDS_DWG_FILE_SELECTION_INVALID_PORTNUM", resourceCulture);
            }
        }
        
        internal static string IDS_ERR_UNABLE_TO_ADD_PROPERTY {
            get {
                return ResourceManager.GetString("IDS_ERR_UNABLE_TO_ADD_PROPERTY", resourceCulture);
            }
        }
        
        internal static string IDS_ERR_VERIFY_FIELDS {
            get {
                return ResourceManager.GetString("IDS_ERR_VERIFY_FIELDS", resourceCulture);
            }
        }
        
        internal static string IDS_FILE_READONLY {
            get {
                return ResourceManager.GetString("IDS_FILE_READONLY", resourceCulture);
            }
        }
        
        internal static string IDS_FILE_READONLY_ALERT {
            get {
                return ResourceManager.GetString("IDS_FILE_READONLY_ALERT", resourceCulture);
            }
        }
        
        internal static string IDS_INVALID_PNG_FILE {
            get {
                return ResourceManager.GetString("IDS_INVALID_PNG_FILE", resourceCulture);
            }
        }
        
        internal static string IDS_LABLE_HOWTO_CONTENT {
            get {
                return ResourceManager.GetString("IDS_LABLE_HOWTO_CONTENT", resourceCulture);
            }
        }
        
        internal static string IDS_NO_EXCEL_INSTALL {
            get {
                return ResourceManager.GetString("IDS_NO_EXCEL_INSTALL", resourceCulture);
            }
        }
        
        internal static string IDS_OPEN_EXCEL_TITLE {
            get {
                return ResourceManager.GetString("IDS_OPEN_EXCEL_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_PREVIEW_FILE_SELECTION_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_PREVIEW_FILE_SELECTION_DLG_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_PROPERTYEDITOR_BOOLEAN {
            get {
                return ResourceManager.GetString("IDS_PROPERTYEDITOR_BOOLEAN", resourceCulture);
            }
        }
        
        internal static string IDS_PROPERTYEDITOR_DOUBLE {
            get {
                return ResourceManager.GetString("IDS_PROPERTYEDITOR_DOUBLE", resourceCulture);
            }
        }
        
        internal static string IDS_PROPERTYEDITOR_GUID {
            get {
                return ResourceManager.GetString("IDS_PROPERTYEDITOR_GUID", resourceCulture);
            }
        }
        
        internal static string IDS_PROPERTYEDITOR_INTEGER {
            get {
                return ResourceManager.GetString("IDS_PROPERTYEDITOR_INTEGER", resourceCulture);
            }
        }
        
        internal static string IDS_PROPERTYEDITOR_STRING {
            get {
                return ResourceManager.GetString("IDS_PROPERTYEDITOR_STRING", resourceCulture);
            }
        }
        
        internal static string IDS_PROPERTYEDITOR_UNDEFINED {
            get {
                return ResourceManager.GetString("IDS_PROPERTYEDITOR_UNDEFINED", resourceCulture);
            }
        }
        
        internal static string IDS_REMOVE_FAMILY_CAPTION {
            get {
                return ResourceManager.GetString("IDS_REMOVE_FAMILY_CAPTION", resourceCulture);
            }
        }
        
        internal static string IDS_REMOVE_FAMILY_CONFIRM {
            get {
                return ResourceManager.GetString("IDS_REMOVE_FAMILY_CONFIRM", resourceCulture);
            }
        }
        
        internal static string IDS_RIGHTCLICK_DELETE {
            get {
                return ResourceManager.GetString("IDS_RIGHTCLICK_DELETE", resourceCulture);
            }
        }
        
        internal static string IDS_RIGHTCLICK_DUPLICATE {
            get {
                return ResourceManager.GetString("IDS_RIGHTCLICK_DUPLICATE", resourceCulture);
            }
        }
        
        internal static string IDS_RIGHTCLICK_NEW {
            get {
                return ResourceManager.GetString("IDS_RIGHTCLICK_NEW", resourceCulture);
            }
        }
        
        internal static string IDS_SAVE_DLG_PROMPT {
            get {
                return ResourceManager.GetString("IDS_SAVE_DLG_PROMPT", resourceCulture);
            }
        }
        
        internal static string IDS_SCRIPT_FILE_SELECTION_DLG_INVALID_PATH {
            get {
                return ResourceManager.GetString("IDS_SCRIPT_FILE_SELECTION_DLG_INVALID_PATH", resourceCulture);
            }
        }
        
        internal static string IDS_SCRIPT_FILE_SELECTION_DLG_INVALID_SCRIPT {
            get {
                return ResourceManager.GetString("IDS_SCRIPT_FILE_SELECTION_DLG_INVALID_SCRIPT", resourceCulture);
            }
        }
        
        internal static string IDS_SCRIPT_FILE_SELECTION_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_SCRIPT_FILE_SELECTION_DLG_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_TEMPLATE_EDIT {
            get {
                return ResourceManager.GetString("IDS_TEMPLATE_EDIT", resourceCulture);
            }
        }
        
        internal static string IDS_TEMPLATE_SAVE_TITLE {
            get {
                return ResourceManager.GetString("IDS_TEMPLATE_SAVE_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_TIME_BOMB_DAYS_LEFT {
            get {
                return ResourceManager.GetString("IDS_TIME_BOMB_DAYS_LEFT", resourceCulture);
            }
        }
        
        internal static string IDS_TIME_BOMB_ENDED {
            get {
                return ResourceManager.GetString("IDS_TIME_BOMB_ENDED", resourceCulture);
            }
        }
        
        internal static string IDS_TIME_BOMB_ONE_DAY_LEFT {
            get {
                return ResourceManager.GetString("IDS_TIME_BOMB_ONE_DAY_LEFT", resourceCulture);
            }
        }
        
        internal static string IDS_TIP_BUILDING {
            get {
                return ResourceManager.GetString("IDS_TIP_BUILDING", resourceCulture);
            }
        }
        
        internal static string IDS_TIP_VALIDATING {
            get {
                return ResourceManager.GetString("IDS_TIP_VALIDATING", resourceCulture);
            }
        }
        
        internal static string IDS_UNIT_CONVERT_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_UNIT_CONVERT_DLG_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_UNIT_CONVERT_DONE {
            get {
                return ResourceManager.GetString("IDS_UNIT_CONVERT_DONE", resourceCulture);
            }
        }
        
        internal static string IDS_UNIT_CONVERT_FAILED {
            get {
                return ResourceManager.GetString("IDS_UNIT_CONVERT_FAILED", resourceCulture);
            }
        }
        
        internal static string IDS_UNIT_CONVERT_MSG {
            get {
                return ResourceManager.GetString("IDS_UNIT_CONVERT_MSG", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_BLOCK_DEPEND_CNT_SUFFIX1 {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_BLOCK_DEPEND_CNT_SUFFIX1", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_BLOCK_DEPEND_CNT_SUFFIX2 {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_BLOCK_DEPEND_CNT_SUFFIX2", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_CUSTOM_SCRIPT_DEPEND_CNT_SUFFIX1 {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_CUSTOM_SCRIPT_DEPEND_CNT_SUFFIX1", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_CUSTOM_SCRIPT_DEPEND_CNT_SUFFIX2 {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_CUSTOM_SCRIPT_DEPEND_CNT_SUFFIX2", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_BLOCK {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_BLOCK", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_COMP_STD {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_COMP_STD", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_CUSTOM_SCRIPT {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_CUSTOM_SCRIPT", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_DESIGN_STD {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_DESIGN_STD", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_DWG_PATH {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_DWG_PATH", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_ENDTYPE {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_ENDTYPE", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_ENGAGE_LEN {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_ENGAGE_LEN", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_ISO_SKEY {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_ISO_SKEY", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_ISO_TYPE {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_ISO_TYPE", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_LEN_UNIT {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_LEN_UNIT", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_LONG_DESC {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_LONG_DESC", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_NDUNIT {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_NDUNIT", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_PARMS {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_PARMS", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_PRESSURE {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_PRESSURE", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_SCRIPT {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_SCRIPT", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_SHORT_DESC {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_SHORT_DESC", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_EMPTY_SIZE_LONG_DESC {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_EMPTY_SIZE_LONG_DESC", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_ERROR_NUM_SUFFIX {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_ERROR_NUM_SUFFIX", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_ERROR_TITLE {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_ERROR_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_FAMILY_CNT_SUFFIX1 {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_FAMILY_CNT_SUFFIX1", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_FAMILY_CNT_SUFFIX2 {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_FAMILY_CNT_SUFFIX2", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_INVALID_CATEGORY {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_INVALID_CATEGORY", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_INVALID_CLASS {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_INVALID_CLASS", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_INVALID_COLUMNISMISSING {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_INVALID_COLUMNISMISSING", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_INVALID_FAMILYID {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_INVALID_FAMILYID", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_INVALID_ISEMPTY {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_INVALID_ISEMPTY", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_INVALID_NDVALUE {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_INVALID_NDVALUE", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_INVALID_PARMS {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_INVALID_PARMS", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_INVALID_PORT_CNT {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_INVALID_PORT_CNT", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_INVALID_SCRIPT_PARM {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_INVALID_SCRIPT_PARM", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_INVALID_SCRIPT_PATH {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_INVALID_SCRIPT_PATH", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_INVALID_SHEET {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_INVALID_SHEET", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_LOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_LOG_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_NO_ERROR {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_NO_ERROR", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_NO_FILE {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_NO_FILE", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_NO_WARNNING {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_NO_WARNNING", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_PART_CNT_SUFFIX1 {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_PART_CNT_SUFFIX1", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_PART_CNT_SUFFIX2 {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_PART_CNT_SUFFIX2", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_REPORT_BUILDING_NOT_POSSIBLE {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_REPORT_BUILDING_NOT_POSSIBLE", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_REPORT_BUILDING_OK {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_REPORT_BUILDING_OK", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_REPORT_BUILDING_POSSIBLE {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_REPORT_BUILDING_POSSIBLE", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_SUMMARY_TITLE {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_SUMMARY_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_TIP_LOG_FILE_CREATION {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_TIP_LOG_FILE_CREATION", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_WARNING_NUM_SUFFIX {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_WARNING_NUM_SUFFIX", resourceCulture);
            }
        }
        
        internal static string IDS_VALIDATION_WARNING_TITLE {
            get {
                return ResourceManager.GetString("IDS_VALIDATION_WARNING_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_WELCOME_TITLE {
            get {
                return ResourceManager.GetString("IDS_WELCOME_TITLE", resourceCulture);
            }
        }
    }
}
