// The strongly-typed strings of Properties/Resources.resx (the first commit has neither; the strings are the names
// the code reads, in plain words; the images MultiplePartFamiles, Bullet and Exclamation are not shipped and read as null).
namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties {
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string IDS_ACTUATOR_HEIGHT {
            get { return ResourceManager.GetString("IDS_ACTUATOR_HEIGHT", resourceCulture); }
        }

        internal static string IDS_ACTUATOR_WIDTH {
            get { return ResourceManager.GetString("IDS_ACTUATOR_WIDTH", resourceCulture); }
        }

        internal static string IDS_ALL {
            get { return ResourceManager.GetString("IDS_ALL", resourceCulture); }
        }

        internal static string IDS_ANTGD_GROUP_NAME {
            get { return ResourceManager.GetString("IDS_ANTGD_GROUP_NAME", resourceCulture); }
        }

        internal static string IDS_Acquire_Mode_Text {
            get { return ResourceManager.GetString("IDS_Acquire_Mode_Text", resourceCulture); }
        }

        internal static string IDS_Acquire_Mode_ToolTip {
            get { return ResourceManager.GetString("IDS_Acquire_Mode_ToolTip", resourceCulture); }
        }

        internal static string IDS_BRANCH_TABLE_CONTEXT_MENU_COPY {
            get { return ResourceManager.GetString("IDS_BRANCH_TABLE_CONTEXT_MENU_COPY", resourceCulture); }
        }

        internal static string IDS_BRANCH_TABLE_CONTEXT_MENU_CUT {
            get { return ResourceManager.GetString("IDS_BRANCH_TABLE_CONTEXT_MENU_CUT", resourceCulture); }
        }

        internal static string IDS_BRANCH_TABLE_CONTEXT_MENU_PASTE {
            get { return ResourceManager.GetString("IDS_BRANCH_TABLE_CONTEXT_MENU_PASTE", resourceCulture); }
        }

        internal static string IDS_BRANCH_TABLE_LEGEND_LEGEND {
            get { return ResourceManager.GetString("IDS_BRANCH_TABLE_LEGEND_LEGEND", resourceCulture); }
        }

        internal static string IDS_CAN_NOT_COPY_CELLS {
            get { return ResourceManager.GetString("IDS_CAN_NOT_COPY_CELLS", resourceCulture); }
        }

        internal static string IDS_CATALOGCOMPONETS_CLOSE_TABITEM {
            get { return ResourceManager.GetString("IDS_CATALOGCOMPONETS_CLOSE_TABITEM", resourceCulture); }
        }

        internal static string IDS_CATALOGNOTFOUND {
            get { return ResourceManager.GetString("IDS_CATALOGNOTFOUND", resourceCulture); }
        }

        internal static string IDS_CATALOGS {
            get { return ResourceManager.GetString("IDS_CATALOGS", resourceCulture); }
        }

        internal static string IDS_CATALOGSAVEASFAILED {
            get { return ResourceManager.GetString("IDS_CATALOGSAVEASFAILED", resourceCulture); }
        }

        internal static string IDS_CATALOG_FILE_FILTER {
            get { return ResourceManager.GetString("IDS_CATALOG_FILE_FILTER", resourceCulture); }
        }

        internal static string IDS_CATALOG_NOT_FOUND_MAIN_CONTENT {
            get { return ResourceManager.GetString("IDS_CATALOG_NOT_FOUND_MAIN_CONTENT", resourceCulture); }
        }

        internal static string IDS_CATALOG_NOT_FOUND_MAIN_INSTRUCTION {
            get { return ResourceManager.GetString("IDS_CATALOG_NOT_FOUND_MAIN_INSTRUCTION", resourceCulture); }
        }

        internal static string IDS_CATALOG_PROPERTIES_BROWSER_FILTER {
            get { return ResourceManager.GetString("IDS_CATALOG_PROPERTIES_BROWSER_FILTER", resourceCulture); }
        }

        internal static string IDS_CB_EXPORTING_READONLY_ALERT {
            get { return ResourceManager.GetString("IDS_CB_EXPORTING_READONLY_ALERT", resourceCulture); }
        }

        internal static string IDS_CB_TREENODE_TOOLTIP_DIFF {
            get { return ResourceManager.GetString("IDS_CB_TREENODE_TOOLTIP_DIFF", resourceCulture); }
        }

        internal static string IDS_CE_CORRECT_VALUE {
            get { return ResourceManager.GetString("IDS_CE_CORRECT_VALUE", resourceCulture); }
        }

        internal static string IDS_CE_PLANT_CONVERT {
            get { return ResourceManager.GetString("IDS_CE_PLANT_CONVERT", resourceCulture); }
        }

        internal static string IDS_CE_REMINDER {
            get { return ResourceManager.GetString("IDS_CE_REMINDER", resourceCulture); }
        }

        internal static string IDS_COMPONENTDESIGNATION_PROP_TOOLTIP {
            get { return ResourceManager.GetString("IDS_COMPONENTDESIGNATION_PROP_TOOLTIP", resourceCulture); }
        }

        internal static string IDS_CONTENTROOT_MISSING_DLGINSTRUCTION {
            get { return ResourceManager.GetString("IDS_CONTENTROOT_MISSING_DLGINSTRUCTION", resourceCulture); }
        }

        internal static string IDS_CONTENTROOT_MISSING_DLGTITLE {
            get { return ResourceManager.GetString("IDS_CONTENTROOT_MISSING_DLGTITLE", resourceCulture); }
        }

        internal static string IDS_CP_ALL_PORTS {
            get { return ResourceManager.GetString("IDS_CP_ALL_PORTS", resourceCulture); }
        }

        internal static string IDS_CP_BLOCK_NAME {
            get { return ResourceManager.GetString("IDS_CP_BLOCK_NAME", resourceCulture); }
        }

        internal static string IDS_CP_VALVE_OPERATOR {
            get { return ResourceManager.GetString("IDS_CP_VALVE_OPERATOR", resourceCulture); }
        }

        internal static string IDS_Catalog {
            get { return ResourceManager.GetString("IDS_Catalog", resourceCulture); }
        }

        internal static string IDS_DLG_TITLE_ERROR {
            get { return ResourceManager.GetString("IDS_DLG_TITLE_ERROR", resourceCulture); }
        }

        internal static string IDS_DUPLICATE_PARTFAMILY_COPY {
            get { return ResourceManager.GetString("IDS_DUPLICATE_PARTFAMILY_COPY", resourceCulture); }
        }

        internal static string IDS_EDITPARTS_DUPLICATEPROPERTY {
            get { return ResourceManager.GetString("IDS_EDITPARTS_DUPLICATEPROPERTY", resourceCulture); }
        }

        internal static string IDS_EDITPARTS_MULTIPLE {
            get { return ResourceManager.GetString("IDS_EDITPARTS_MULTIPLE", resourceCulture); }
        }

        internal static string IDS_EDITPARTS_SIMPLEBRACKETS {
            get { return ResourceManager.GetString("IDS_EDITPARTS_SIMPLEBRACKETS", resourceCulture); }
        }

        internal static string IDS_EDIT_MULTIPLE_PART_FAMILIES {
            get { return ResourceManager.GetString("IDS_EDIT_MULTIPLE_PART_FAMILIES", resourceCulture); }
        }

        internal static string IDS_EP_EDIT_ASSIGNMENT {
            get { return ResourceManager.GetString("IDS_EP_EDIT_ASSIGNMENT", resourceCulture); }
        }

        internal static string IDS_ERROR {
            get { return ResourceManager.GetString("IDS_ERROR", resourceCulture); }
        }

        internal static string IDS_ERR_INVALID_FILE_TYPE {
            get { return ResourceManager.GetString("IDS_ERR_INVALID_FILE_TYPE", resourceCulture); }
        }

        internal static string IDS_EXCEL_FILE_FILTER {
            get { return ResourceManager.GetString("IDS_EXCEL_FILE_FILTER", resourceCulture); }
        }

        internal static string IDS_EXPORT_BRANCHTABLE {
            get { return ResourceManager.GetString("IDS_EXPORT_BRANCHTABLE", resourceCulture); }
        }

        internal static string IDS_EXPORT_ERROR {
            get { return ResourceManager.GetString("IDS_EXPORT_ERROR", resourceCulture); }
        }

        internal static string IDS_EXPORT_ERRORTEXT {
            get { return ResourceManager.GetString("IDS_EXPORT_ERRORTEXT", resourceCulture); }
        }

        internal static string IDS_EXPORT_FILENOTOPEN {
            get { return ResourceManager.GetString("IDS_EXPORT_FILENOTOPEN", resourceCulture); }
        }

        internal static string IDS_EXPORT_FILENOTOPEN_TITLE {
            get { return ResourceManager.GetString("IDS_EXPORT_FILENOTOPEN_TITLE", resourceCulture); }
        }

        internal static string IDS_EXPORT_SPECSHEET {
            get { return ResourceManager.GetString("IDS_EXPORT_SPECSHEET", resourceCulture); }
        }

        internal static string IDS_EXPORT_SPEC_FILE_FILTER {
            get { return ResourceManager.GetString("IDS_EXPORT_SPEC_FILE_FILTER", resourceCulture); }
        }

        internal static string IDS_EXPORT_TITLE {
            get { return ResourceManager.GetString("IDS_EXPORT_TITLE", resourceCulture); }
        }

        internal static string IDS_EXPORT_TO {
            get { return ResourceManager.GetString("IDS_EXPORT_TO", resourceCulture); }
        }

        internal static string IDS_EXPORT_TO_EXCEL_FILTER {
            get { return ResourceManager.GetString("IDS_EXPORT_TO_EXCEL_FILTER", resourceCulture); }
        }

        internal static string IDS_FAILED_TO_CREATE_CAT {
            get { return ResourceManager.GetString("IDS_FAILED_TO_CREATE_CAT", resourceCulture); }
        }

        internal static string IDS_FAILED_TO_CREATE_SPEC {
            get { return ResourceManager.GetString("IDS_FAILED_TO_CREATE_SPEC", resourceCulture); }
        }

        internal static string IDS_FILENAME_ERROR {
            get { return ResourceManager.GetString("IDS_FILENAME_ERROR", resourceCulture); }
        }

        internal static string IDS_FILE_FILTER {
            get { return ResourceManager.GetString("IDS_FILE_FILTER", resourceCulture); }
        }

        internal static string IDS_FILE_FILTER_CATALOGPRIORITY {
            get { return ResourceManager.GetString("IDS_FILE_FILTER_CATALOGPRIORITY", resourceCulture); }
        }

        internal static string IDS_FILE_FILTER_SPECPRIORITY {
            get { return ResourceManager.GetString("IDS_FILE_FILTER_SPECPRIORITY", resourceCulture); }
        }

        internal static string IDS_FILE_NOT_FOUND {
            get { return ResourceManager.GetString("IDS_FILE_NOT_FOUND", resourceCulture); }
        }

        internal static string IDS_FILE_READ_ONLY {
            get { return ResourceManager.GetString("IDS_FILE_READ_ONLY", resourceCulture); }
        }

        internal static string IDS_FILE_READ_ONLY_CANNOT_SAVE {
            get { return ResourceManager.GetString("IDS_FILE_READ_ONLY_CANNOT_SAVE", resourceCulture); }
        }

        internal static string IDS_FILTER_SET_PLACEHOLDER {
            get { return ResourceManager.GetString("IDS_FILTER_SET_PLACEHOLDER", resourceCulture); }
        }

        internal static string IDS_FRMT_CATALOG {
            get { return ResourceManager.GetString("IDS_FRMT_CATALOG", resourceCulture); }
        }

        internal static string IDS_FRMT_CATALOG_PARTS {
            get { return ResourceManager.GetString("IDS_FRMT_CATALOG_PARTS", resourceCulture); }
        }

        internal static string IDS_FRMT_FILELOCATION {
            get { return ResourceManager.GetString("IDS_FRMT_FILELOCATION", resourceCulture); }
        }

        internal static string IDS_FRMT_LASTSAVED {
            get { return ResourceManager.GetString("IDS_FRMT_LASTSAVED", resourceCulture); }
        }

        internal static string IDS_FRMT_READONLY {
            get { return ResourceManager.GetString("IDS_FRMT_READONLY", resourceCulture); }
        }

        internal static string IDS_FRMT_SPEC {
            get { return ResourceManager.GetString("IDS_FRMT_SPEC", resourceCulture); }
        }

        internal static string IDS_FRMT_SPEC_PARTS {
            get { return ResourceManager.GetString("IDS_FRMT_SPEC_PARTS", resourceCulture); }
        }

        internal static string IDS_HiddenMsg_Header {
            get { return ResourceManager.GetString("IDS_HiddenMsg_Header", resourceCulture); }
        }

        internal static string IDS_HiddenMsg_MainText {
            get { return ResourceManager.GetString("IDS_HiddenMsg_MainText", resourceCulture); }
        }

        internal static string IDS_ILLEGAL_CHARACTERS_MSG {
            get { return ResourceManager.GetString("IDS_ILLEGAL_CHARACTERS_MSG", resourceCulture); }
        }

        internal static string IDS_IMPORT_ERROR_NOTIMPORTABLESPECDATA {
            get { return ResourceManager.GetString("IDS_IMPORT_ERROR_NOTIMPORTABLESPECDATA", resourceCulture); }
        }

        internal static string IDS_IMPORT_ERROR_NOTSPECDATA {
            get { return ResourceManager.GetString("IDS_IMPORT_ERROR_NOTSPECDATA", resourceCulture); }
        }

        internal static string IDS_IMPORT_FAILD {
            get { return ResourceManager.GetString("IDS_IMPORT_FAILD", resourceCulture); }
        }

        internal static string IDS_IMPORT_FAILD_MESSAGE {
            get { return ResourceManager.GetString("IDS_IMPORT_FAILD_MESSAGE", resourceCulture); }
        }

        internal static string IDS_IMPORT_FROM {
            get { return ResourceManager.GetString("IDS_IMPORT_FROM", resourceCulture); }
        }

        internal static string IDS_IMPORT_FROM_EXCEL_CHECK_EXCEL {
            get { return ResourceManager.GetString("IDS_IMPORT_FROM_EXCEL_CHECK_EXCEL", resourceCulture); }
        }

        internal static string IDS_IMPORT_FROM_EXCEL_MAININFO {
            get { return ResourceManager.GetString("IDS_IMPORT_FROM_EXCEL_MAININFO", resourceCulture); }
        }

        internal static string IDS_IMPORT_MORE_PARTS_MAININSTRUCTION {
            get { return ResourceManager.GetString("IDS_IMPORT_MORE_PARTS_MAININSTRUCTION", resourceCulture); }
        }

        internal static string IDS_IMPORT_MORE_PARTS_OPTION_CANCLE {
            get { return ResourceManager.GetString("IDS_IMPORT_MORE_PARTS_OPTION_CANCLE", resourceCulture); }
        }

        internal static string IDS_IMPORT_MORE_PARTS_OPTION_IGNORE {
            get { return ResourceManager.GetString("IDS_IMPORT_MORE_PARTS_OPTION_IGNORE", resourceCulture); }
        }

        internal static string IDS_IMPORT_MORE_PARTS_TITLE {
            get { return ResourceManager.GetString("IDS_IMPORT_MORE_PARTS_TITLE", resourceCulture); }
        }

        internal static string IDS_IMPORT_TOOLTIP {
            get { return ResourceManager.GetString("IDS_IMPORT_TOOLTIP", resourceCulture); }
        }

        internal static string IDS_IMPORT_TOOLTIP_UNASSIGNED {
            get { return ResourceManager.GetString("IDS_IMPORT_TOOLTIP_UNASSIGNED", resourceCulture); }
        }

        internal static string IDS_INVALIDFILE {
            get { return ResourceManager.GetString("IDS_INVALIDFILE", resourceCulture); }
        }

        internal static string IDS_INVALIDFILE_MESSAGE {
            get { return ResourceManager.GetString("IDS_INVALIDFILE_MESSAGE", resourceCulture); }
        }

        internal static string IDS_INVALID_NUM_MSG {
            get { return ResourceManager.GetString("IDS_INVALID_NUM_MSG", resourceCulture); }
        }

        internal static string IDS_LEGEND_NOTES {
            get { return ResourceManager.GetString("IDS_LEGEND_NOTES", resourceCulture); }
        }

        internal static string IDS_MAPPING_BASE_CONNECTION_PORT {
            get { return ResourceManager.GetString("IDS_MAPPING_BASE_CONNECTION_PORT", resourceCulture); }
        }

        internal static string IDS_MAPPING_BASE_DISPLAY {
            get { return ResourceManager.GetString("IDS_MAPPING_BASE_DISPLAY", resourceCulture); }
        }

        internal static string IDS_MIGRATE_CATALOGS {
            get { return ResourceManager.GetString("IDS_MIGRATE_CATALOGS", resourceCulture); }
        }

        internal static string IDS_MIGRATE_COMPLETE_OPT1 {
            get { return ResourceManager.GetString("IDS_MIGRATE_COMPLETE_OPT1", resourceCulture); }
        }

        internal static string IDS_MIGRATE_COMPLETE_OPT2 {
            get { return ResourceManager.GetString("IDS_MIGRATE_COMPLETE_OPT2", resourceCulture); }
        }

        internal static string IDS_MIGRATE_COMPLETE_TEXT {
            get { return ResourceManager.GetString("IDS_MIGRATE_COMPLETE_TEXT", resourceCulture); }
        }

        internal static string IDS_MIGRATE_COMPLETE_TITLE {
            get { return ResourceManager.GetString("IDS_MIGRATE_COMPLETE_TITLE", resourceCulture); }
        }

        internal static string IDS_MIGRATE_DESC1 {
            get { return ResourceManager.GetString("IDS_MIGRATE_DESC1", resourceCulture); }
        }

        internal static string IDS_MIGRATE_DESC2 {
            get { return ResourceManager.GetString("IDS_MIGRATE_DESC2", resourceCulture); }
        }

        internal static string IDS_MIGRATE_OPT1 {
            get { return ResourceManager.GetString("IDS_MIGRATE_OPT1", resourceCulture); }
        }

        internal static string IDS_MIGRATE_OPT2 {
            get { return ResourceManager.GetString("IDS_MIGRATE_OPT2", resourceCulture); }
        }

        internal static string IDS_MIGRATE_ORIG_CONTENT_NEEDED_DESC {
            get { return ResourceManager.GetString("IDS_MIGRATE_ORIG_CONTENT_NEEDED_DESC", resourceCulture); }
        }

        internal static string IDS_MIGRATE_ORIG_CONTENT_NEEDED_HEADER {
            get { return ResourceManager.GetString("IDS_MIGRATE_ORIG_CONTENT_NEEDED_HEADER", resourceCulture); }
        }

        internal static string IDS_MIGRATE_ORIG_CONTENT_NEEDED_OP1 {
            get { return ResourceManager.GetString("IDS_MIGRATE_ORIG_CONTENT_NEEDED_OP1", resourceCulture); }
        }

        internal static string IDS_MIGRATE_ORIG_CONTENT_NEEDED_OP2 {
            get { return ResourceManager.GetString("IDS_MIGRATE_ORIG_CONTENT_NEEDED_OP2", resourceCulture); }
        }

        internal static string IDS_MIGRATE_ORIG_CONTENT_NEEDED_TITLE {
            get { return ResourceManager.GetString("IDS_MIGRATE_ORIG_CONTENT_NEEDED_TITLE", resourceCulture); }
        }

        internal static string IDS_MIGRATE_ORIG_FOLDER_SELECT {
            get { return ResourceManager.GetString("IDS_MIGRATE_ORIG_FOLDER_SELECT", resourceCulture); }
        }

        internal static string IDS_MIGRATE_PLANT2010 {
            get { return ResourceManager.GetString("IDS_MIGRATE_PLANT2010", resourceCulture); }
        }

        internal static string IDS_MIGRATE_PLANT2011 {
            get { return ResourceManager.GetString("IDS_MIGRATE_PLANT2011", resourceCulture); }
        }

        internal static string IDS_MIGRATE_SELECT_FILTER {
            get { return ResourceManager.GetString("IDS_MIGRATE_SELECT_FILTER", resourceCulture); }
        }

        internal static string IDS_MIGRATE_SELECT_TITLE {
            get { return ResourceManager.GetString("IDS_MIGRATE_SELECT_TITLE", resourceCulture); }
        }

        internal static string IDS_MIGRATE_SPECS {
            get { return ResourceManager.GetString("IDS_MIGRATE_SPECS", resourceCulture); }
        }

        internal static string IDS_MIGRATE_TEXT {
            get { return ResourceManager.GetString("IDS_MIGRATE_TEXT", resourceCulture); }
        }

        internal static string IDS_MIGRATE_TITLE {
            get { return ResourceManager.GetString("IDS_MIGRATE_TITLE", resourceCulture); }
        }

        internal static string IDS_MIGRATION_FILES_FAILED {
            get { return ResourceManager.GetString("IDS_MIGRATION_FILES_FAILED", resourceCulture); }
        }

        internal static string IDS_MIGRATION_FILES_FAILED_HEADER {
            get { return ResourceManager.GetString("IDS_MIGRATION_FILES_FAILED_HEADER", resourceCulture); }
        }

        internal static string IDS_MIGRATION_FILES_UP_TO_DATE {
            get { return ResourceManager.GetString("IDS_MIGRATION_FILES_UP_TO_DATE", resourceCulture); }
        }

        internal static string IDS_MIGRATION_PROGRESS {
            get { return ResourceManager.GetString("IDS_MIGRATION_PROGRESS", resourceCulture); }
        }

        internal static string IDS_MIGRATION_TIP {
            get { return ResourceManager.GetString("IDS_MIGRATION_TIP", resourceCulture); }
        }

        internal static string IDS_MI_CLEARLIST {
            get { return ResourceManager.GetString("IDS_MI_CLEARLIST", resourceCulture); }
        }

        internal static string IDS_MULTI_BRANCH_SELECTION {
            get { return ResourceManager.GetString("IDS_MULTI_BRANCH_SELECTION", resourceCulture); }
        }

        internal static string IDS_MVOW_COPY_MENU {
            get { return ResourceManager.GetString("IDS_MVOW_COPY_MENU", resourceCulture); }
        }

        internal static string IDS_MVOW_CUT_MENU {
            get { return ResourceManager.GetString("IDS_MVOW_CUT_MENU", resourceCulture); }
        }

        internal static string IDS_MVOW_GROUP_COPY_MENU {
            get { return ResourceManager.GetString("IDS_MVOW_GROUP_COPY_MENU", resourceCulture); }
        }

        internal static string IDS_MVOW_GROUP_PASTE_MENU {
            get { return ResourceManager.GetString("IDS_MVOW_GROUP_PASTE_MENU", resourceCulture); }
        }

        internal static string IDS_MVOW_PASTE_MENU {
            get { return ResourceManager.GetString("IDS_MVOW_PASTE_MENU", resourceCulture); }
        }

        internal static string IDS_NEW_FILEALREADYOPEN {
            get { return ResourceManager.GetString("IDS_NEW_FILEALREADYOPEN", resourceCulture); }
        }

        internal static string IDS_NEW_INVALID_FILE {
            get { return ResourceManager.GetString("IDS_NEW_INVALID_FILE", resourceCulture); }
        }

        internal static string IDS_NEW_INVALID_NAME {
            get { return ResourceManager.GetString("IDS_NEW_INVALID_NAME", resourceCulture); }
        }

        internal static string IDS_NEW_PART_DESCRIPTION_FAMILY {
            get { return ResourceManager.GetString("IDS_NEW_PART_DESCRIPTION_FAMILY", resourceCulture); }
        }

        internal static string IDS_NEW_PART_DESCRIPTION_SIZE {
            get { return ResourceManager.GetString("IDS_NEW_PART_DESCRIPTION_SIZE", resourceCulture); }
        }

        internal static string IDS_NEW_PART_REQUIRED {
            get { return ResourceManager.GetString("IDS_NEW_PART_REQUIRED", resourceCulture); }
        }

        internal static string IDS_NO_ACTUATOR {
            get { return ResourceManager.GetString("IDS_NO_ACTUATOR", resourceCulture); }
        }

        internal static string IDS_NO_SIZE_SELECTED {
            get { return ResourceManager.GetString("IDS_NO_SIZE_SELECTED", resourceCulture); }
        }

        internal static string IDS_OPEN_CATALOG {
            get { return ResourceManager.GetString("IDS_OPEN_CATALOG", resourceCulture); }
        }

        internal static string IDS_Override_Mode_ToolTip {
            get { return ResourceManager.GetString("IDS_Override_Mode_ToolTip", resourceCulture); }
        }

        internal static string IDS_PIPING_COMP_MODIFIED_MAINTEXT {
            get { return ResourceManager.GetString("IDS_PIPING_COMP_MODIFIED_MAINTEXT", resourceCulture); }
        }

        internal static string IDS_PIPING_COMP_MODIFIED_OPT_DISCARD {
            get { return ResourceManager.GetString("IDS_PIPING_COMP_MODIFIED_OPT_DISCARD", resourceCulture); }
        }

        internal static string IDS_PIPING_COMP_MODIFIED_OPT_SAVE {
            get { return ResourceManager.GetString("IDS_PIPING_COMP_MODIFIED_OPT_SAVE", resourceCulture); }
        }

        internal static string IDS_PIPING_COMP_MODIFIED_TITLE {
            get { return ResourceManager.GetString("IDS_PIPING_COMP_MODIFIED_TITLE", resourceCulture); }
        }

        internal static string IDS_PRINT_LONGDESC {
            get { return ResourceManager.GetString("IDS_PRINT_LONGDESC", resourceCulture); }
        }

        internal static string IDS_PRINT_MAXSIZE {
            get { return ResourceManager.GetString("IDS_PRINT_MAXSIZE", resourceCulture); }
        }

        internal static string IDS_PRINT_MINSIZE {
            get { return ResourceManager.GetString("IDS_PRINT_MINSIZE", resourceCulture); }
        }

        internal static string IDS_PRINT_PRINTJOBDESC {
            get { return ResourceManager.GetString("IDS_PRINT_PRINTJOBDESC", resourceCulture); }
        }

        internal static string IDS_PRINT_TO {
            get { return ResourceManager.GetString("IDS_PRINT_TO", resourceCulture); }
        }

        internal static string IDS_PROGRESS_DELETINGSELECTEDOBJECTS {
            get { return ResourceManager.GetString("IDS_PROGRESS_DELETINGSELECTEDOBJECTS", resourceCulture); }
        }

        internal static string IDS_PROGRESS_LOADING {
            get { return ResourceManager.GetString("IDS_PROGRESS_LOADING", resourceCulture); }
        }

        internal static string IDS_PROGRESS_NOWDELETING {
            get { return ResourceManager.GetString("IDS_PROGRESS_NOWDELETING", resourceCulture); }
        }

        internal static string IDS_PROGRESS_OPENINGFILE {
            get { return ResourceManager.GetString("IDS_PROGRESS_OPENINGFILE", resourceCulture); }
        }

        internal static string IDS_PROGRESS_POPULATINGCE {
            get { return ResourceManager.GetString("IDS_PROGRESS_POPULATINGCE", resourceCulture); }
        }

        internal static string IDS_PROGRESS_REMOVINGFROMSPEC {
            get { return ResourceManager.GetString("IDS_PROGRESS_REMOVINGFROMSPEC", resourceCulture); }
        }

        internal static string IDS_PROGRESS_SAVINGCATALOGFILE {
            get { return ResourceManager.GetString("IDS_PROGRESS_SAVINGCATALOGFILE", resourceCulture); }
        }

        internal static string IDS_PROGRESS_SAVINGPARTPROPERTIES {
            get { return ResourceManager.GetString("IDS_PROGRESS_SAVINGPARTPROPERTIES", resourceCulture); }
        }

        internal static string IDS_PROGRES_REFRESHSPECVIEW {
            get { return ResourceManager.GetString("IDS_PROGRES_REFRESHSPECVIEW", resourceCulture); }
        }

        internal static string IDS_PROPERTYINVALID_CONTENT {
            get { return ResourceManager.GetString("IDS_PROPERTYINVALID_CONTENT", resourceCulture); }
        }

        internal static string IDS_PROPERTYINVALID_HEADER {
            get { return ResourceManager.GetString("IDS_PROPERTYINVALID_HEADER", resourceCulture); }
        }

        internal static string IDS_PROPERTYINVALID_TITLE {
            get { return ResourceManager.GetString("IDS_PROPERTYINVALID_TITLE", resourceCulture); }
        }

        internal static string IDS_PROPERTY_DEFAULTOPERATOR {
            get { return ResourceManager.GetString("IDS_PROPERTY_DEFAULTOPERATOR", resourceCulture); }
        }

        internal static string IDS_PROPERTY_EDITOR_CATALOG {
            get { return ResourceManager.GetString("IDS_PROPERTY_EDITOR_CATALOG", resourceCulture); }
        }

        internal static string IDS_PROPERTY_EDITOR_SPEC {
            get { return ResourceManager.GetString("IDS_PROPERTY_EDITOR_SPEC", resourceCulture); }
        }

        internal static string IDS_PROPERTY_ISO_SKEY_DISPLAY_NAME {
            get { return ResourceManager.GetString("IDS_PROPERTY_ISO_SKEY_DISPLAY_NAME", resourceCulture); }
        }

        internal static string IDS_PROPERTY_ISO_TYPE_DISPLAY_NAME {
            get { return ResourceManager.GetString("IDS_PROPERTY_ISO_TYPE_DISPLAY_NAME", resourceCulture); }
        }

        internal static string IDS_PROPERTY_SIZEFILTER {
            get { return ResourceManager.GetString("IDS_PROPERTY_SIZEFILTER", resourceCulture); }
        }

        internal static string IDS_PUP_PARTGROUP {
            get { return ResourceManager.GetString("IDS_PUP_PARTGROUP", resourceCulture); }
        }

        internal static string IDS_REQUIRED_PROVAL_MSG {
            get { return ResourceManager.GetString("IDS_REQUIRED_PROVAL_MSG", resourceCulture); }
        }

        internal static string IDS_RemoveParts_Button_Text {
            get { return ResourceManager.GetString("IDS_RemoveParts_Button_Text", resourceCulture); }
        }

        internal static string IDS_Remove_Catalog_Part_Warning {
            get { return ResourceManager.GetString("IDS_Remove_Catalog_Part_Warning", resourceCulture); }
        }

        internal static string IDS_Remove_Spec_Part_Warning {
            get { return ResourceManager.GetString("IDS_Remove_Spec_Part_Warning", resourceCulture); }
        }

        internal static string IDS_SAVEASERROR {
            get { return ResourceManager.GetString("IDS_SAVEASERROR", resourceCulture); }
        }

        internal static string IDS_SAVETOCATALOG_PART_SIZES_NO_BLOCK {
            get { return ResourceManager.GetString("IDS_SAVETOCATALOG_PART_SIZES_NO_BLOCK", resourceCulture); }
        }

        internal static string IDS_SBDW_DONOT_HAVE_BLOCKS {
            get { return ResourceManager.GetString("IDS_SBDW_DONOT_HAVE_BLOCKS", resourceCulture); }
        }

        internal static string IDS_SBDW_HAVE_BLOCKS {
            get { return ResourceManager.GetString("IDS_SBDW_HAVE_BLOCKS", resourceCulture); }
        }

        internal static string IDS_SBLAM_STDNAMEMSG {
            get { return ResourceManager.GetString("IDS_SBLAM_STDNAMEMSG", resourceCulture); }
        }

        internal static string IDS_SBLAM_TASKDIALOG_HEADER {
            get { return ResourceManager.GetString("IDS_SBLAM_TASKDIALOG_HEADER", resourceCulture); }
        }

        internal static string IDS_SBLAM_TASKDIALOG_OPT1 {
            get { return ResourceManager.GetString("IDS_SBLAM_TASKDIALOG_OPT1", resourceCulture); }
        }

        internal static string IDS_SBLAM_TASKDIALOG_OPT2 {
            get { return ResourceManager.GetString("IDS_SBLAM_TASKDIALOG_OPT2", resourceCulture); }
        }

        internal static string IDS_SBLAM_TASKDIALOG_OPT2_HLP {
            get { return ResourceManager.GetString("IDS_SBLAM_TASKDIALOG_OPT2_HLP", resourceCulture); }
        }

        internal static string IDS_SBLAM_TASKDIALOG_TITLE {
            get { return ResourceManager.GetString("IDS_SBLAM_TASKDIALOG_TITLE", resourceCulture); }
        }

        internal static string IDS_SMM_ENTERUNIQUENAME {
            get { return ResourceManager.GetString("IDS_SMM_ENTERUNIQUENAME", resourceCulture); }
        }

        internal static string IDS_SMM_ENTERVALIDNAME {
            get { return ResourceManager.GetString("IDS_SMM_ENTERVALIDNAME", resourceCulture); }
        }

        internal static string IDS_SPECCATALOGNAME {
            get { return ResourceManager.GetString("IDS_SPECCATALOGNAME", resourceCulture); }
        }

        internal static string IDS_SPECLISTVIEWEXPANDER_HEADER_HIDE {
            get { return ResourceManager.GetString("IDS_SPECLISTVIEWEXPANDER_HEADER_HIDE", resourceCulture); }
        }

        internal static string IDS_SPECLISTVIEWEXPANDER_HEADER_SHOW {
            get { return ResourceManager.GetString("IDS_SPECLISTVIEWEXPANDER_HEADER_SHOW", resourceCulture); }
        }

        internal static string IDS_SPECS {
            get { return ResourceManager.GetString("IDS_SPECS", resourceCulture); }
        }

        internal static string IDS_SPECSAVEASFAILED {
            get { return ResourceManager.GetString("IDS_SPECSAVEASFAILED", resourceCulture); }
        }

        internal static string IDS_SPECSELECTOR_NEW_SPEC {
            get { return ResourceManager.GetString("IDS_SPECSELECTOR_NEW_SPEC", resourceCulture); }
        }

        internal static string IDS_SPECSELECTOR_OPEN_SPEC {
            get { return ResourceManager.GetString("IDS_SPECSELECTOR_OPEN_SPEC", resourceCulture); }
        }

        internal static string IDS_SPECS_AND_CATALOGS_EDITOR {
            get { return ResourceManager.GetString("IDS_SPECS_AND_CATALOGS_EDITOR", resourceCulture); }
        }

        internal static string IDS_SPEC_2_CATALOG {
            get { return ResourceManager.GetString("IDS_SPEC_2_CATALOG", resourceCulture); }
        }

        internal static string IDS_SPEC_FILE_FILTER {
            get { return ResourceManager.GetString("IDS_SPEC_FILE_FILTER", resourceCulture); }
        }

        internal static string IDS_SPEC_NOT_FOUND_MAIN_CONTENT {
            get { return ResourceManager.GetString("IDS_SPEC_NOT_FOUND_MAIN_CONTENT", resourceCulture); }
        }

        internal static string IDS_SPEC_NOT_FOUND_MAIN_INSTRUCTION {
            get { return ResourceManager.GetString("IDS_SPEC_NOT_FOUND_MAIN_INSTRUCTION", resourceCulture); }
        }

        internal static string IDS_SPEC_OVERRIDES_TOOLTIP {
            get { return ResourceManager.GetString("IDS_SPEC_OVERRIDES_TOOLTIP", resourceCulture); }
        }

        internal static string IDS_SPEC_OVERRIDE_DUPLICATE_PROPERTY_TEXT {
            get { return ResourceManager.GetString("IDS_SPEC_OVERRIDE_DUPLICATE_PROPERTY_TEXT", resourceCulture); }
        }

        internal static string IDS_SYNC_CANNOTOPENREFERENCE {
            get { return ResourceManager.GetString("IDS_SYNC_CANNOTOPENREFERENCE", resourceCulture); }
        }

        internal static string IDS_SYNC_INITIALIZING {
            get { return ResourceManager.GetString("IDS_SYNC_INITIALIZING", resourceCulture); }
        }

        internal static string IDS_SYNC_MISSINGREFERENCE {
            get { return ResourceManager.GetString("IDS_SYNC_MISSINGREFERENCE", resourceCulture); }
        }

        internal static string IDS_SYNC_NOREFERENCES {
            get { return ResourceManager.GetString("IDS_SYNC_NOREFERENCES", resourceCulture); }
        }

        internal static string IDS_SYNC_NOREFERENCESTEXT {
            get { return ResourceManager.GetString("IDS_SYNC_NOREFERENCESTEXT", resourceCulture); }
        }

        internal static string IDS_SYNC_PROGRESS {
            get { return ResourceManager.GetString("IDS_SYNC_PROGRESS", resourceCulture); }
        }

        internal static string IDS_SYNC_SYNCING {
            get { return ResourceManager.GetString("IDS_SYNC_SYNCING", resourceCulture); }
        }

        internal static string IDS_Spec {
            get { return ResourceManager.GetString("IDS_Spec", resourceCulture); }
        }

        internal static string IDS_TIMEBOMB_MESSAGE1 {
            get { return ResourceManager.GetString("IDS_TIMEBOMB_MESSAGE1", resourceCulture); }
        }

        internal static string IDS_TIMEBOMB_MESSAGE2 {
            get { return ResourceManager.GetString("IDS_TIMEBOMB_MESSAGE2", resourceCulture); }
        }

        internal static string IDS_TIMEBOMB_MESSAGE3 {
            get { return ResourceManager.GetString("IDS_TIMEBOMB_MESSAGE3", resourceCulture); }
        }

        internal static string IDS_TIMEBOMB_TITLE {
            get { return ResourceManager.GetString("IDS_TIMEBOMB_TITLE", resourceCulture); }
        }

        internal static string IDS_UNDEFINED {
            get { return ResourceManager.GetString("IDS_UNDEFINED", resourceCulture); }
        }

        internal static string IDS_UNIT_IMPERIAL {
            get { return ResourceManager.GetString("IDS_UNIT_IMPERIAL", resourceCulture); }
        }

        internal static string IDS_UNIT_METRIC {
            get { return ResourceManager.GetString("IDS_UNIT_METRIC", resourceCulture); }
        }

        internal static string IDS_UNSAVED_PROMPT_TEXT {
            get { return ResourceManager.GetString("IDS_UNSAVED_PROMPT_TEXT", resourceCulture); }
        }

        internal static string IDS_VALUE_CANNOT_BE_CONVERTED_TO_TARGET_TYPE {
            get { return ResourceManager.GetString("IDS_VALUE_CANNOT_BE_CONVERTED_TO_TARGET_TYPE", resourceCulture); }
        }

        internal static string IDS_VARIES {
            get { return ResourceManager.GetString("IDS_VARIES", resourceCulture); }
        }

        internal static string IDS_VM_MISS_OPERATOR {
            get { return ResourceManager.GetString("IDS_VM_MISS_OPERATOR", resourceCulture); }
        }

        internal static string IDS_VM_SPEC_NAME {
            get { return ResourceManager.GetString("IDS_VM_SPEC_NAME", resourceCulture); }
        }

        internal static string IDS_VOMH_NO_ACTUATORS {
            get { return ResourceManager.GetString("IDS_VOMH_NO_ACTUATORS", resourceCulture); }
        }

        internal static string IDS_WARNING {
            get { return ResourceManager.GetString("IDS_WARNING", resourceCulture); }
        }

        internal static string IDS_WRNG_CATALOG_NOT_FOUND {
            get { return ResourceManager.GetString("IDS_WRNG_CATALOG_NOT_FOUND", resourceCulture); }
        }

        internal static string IDS_WRNG_CATALOG_NOT_FOUND_CAPTION {
            get { return ResourceManager.GetString("IDS_WRNG_CATALOG_NOT_FOUND_CAPTION", resourceCulture); }
        }

        internal static string IDS_WRNG_PLACEHOLDER_HEADER {
            get { return ResourceManager.GetString("IDS_WRNG_PLACEHOLDER_HEADER", resourceCulture); }
        }

        internal static string IDS_WRNG_PLACEHOLDER_TEXT {
            get { return ResourceManager.GetString("IDS_WRNG_PLACEHOLDER_TEXT", resourceCulture); }
        }

        internal static string IDS_WRNG_PLACEHOLDER_TITLE {
            get { return ResourceManager.GetString("IDS_WRNG_PLACEHOLDER_TITLE", resourceCulture); }
        }

        internal static string IDS_WRONG_CAT_TEMPLATE {
            get { return ResourceManager.GetString("IDS_WRONG_CAT_TEMPLATE", resourceCulture); }
        }

        internal static string IDS_WRONG_SPEC_TEMPLATE {
            get { return ResourceManager.GetString("IDS_WRONG_SPEC_TEMPLATE", resourceCulture); }
        }

        internal static string IDS_WTAD_MAINTEXT {
            get { return ResourceManager.GetString("IDS_WTAD_MAINTEXT", resourceCulture); }
        }

        internal static string IDS_WTEMD_PROGRESS_FILTER {
            get { return ResourceManager.GetString("IDS_WTEMD_PROGRESS_FILTER", resourceCulture); }
        }

        internal static string IDS_WTEMD_PROGRESS_SAVE {
            get { return ResourceManager.GetString("IDS_WTEMD_PROGRESS_SAVE", resourceCulture); }
        }

        internal static System.Drawing.Icon Bullet {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Bullet", resourceCulture); }
        }

        internal static System.Drawing.Icon Exclamation {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Exclamation", resourceCulture); }
        }

        internal static System.Drawing.Bitmap MultiplePartFamiles {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("MultiplePartFamiles", resourceCulture); }
        }
    }
}
