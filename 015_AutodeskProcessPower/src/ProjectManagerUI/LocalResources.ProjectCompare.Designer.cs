#pragma warning disable 1591

namespace Autodesk.ProcessPower.ProjectManagerUI {
    using global::System;
    
    
    public partial class LocalResources {

        public static string IDS_PROJECT_COMPARE_END_CONNECTIONS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_END_CONNECTIONS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_IMPORT_EXPORT_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_IMPORT_EXPORT_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_ISO_ATTR_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_ISO_ATTR_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_ISO_BOLTS_MAPPING_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_ISO_BOLTS_MAPPING_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_ISO_CLIENT_CONFIG_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_ISO_CLIENT_CONFIG_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_ISO_CONFIG_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_ISO_CONFIG_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_ISO_DWG_SYMBOLS_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_ISO_DWG_SYMBOLS_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_ISO_DWT_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_ISO_DWT_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_ISO_PIPELINES_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_ISO_PIPELINES_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_ISO_PROPERTY_TRANS_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_ISO_PROPERTY_TRANS_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_ISO_SKEY_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_ISO_SKEY_DETAILS", resourceCulture);
            }
        }

        public static string IDS_PROJECT_COMPARE_JOINT_COLUMN_CONNECTION_PART {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_JOINT_COLUMN_CONNECTION_PART", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_JOINT_COLUMN_END1 {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_JOINT_COLUMN_END1", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_JOINT_COLUMN_END2 {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_JOINT_COLUMN_END2", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_JOINT_COLUMN_FASTENERS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_JOINT_COLUMN_FASTENERS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_JOINT_COLUMN_IMPERIAL_METRIC {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_JOINT_COLUMN_IMPERIAL_METRIC", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_JOINT_COLUMN_NAME {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_JOINT_COLUMN_NAME", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_JOINT_COLUMN_OFFSET_TOLERANCE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_JOINT_COLUMN_OFFSET_TOLERANCE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_JOINT_COLUMN_OPTIONAL_MATCHES {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_JOINT_COLUMN_OPTIONAL_MATCHES", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_JOINT_COLUMN_PART1 {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_JOINT_COLUMN_PART1", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_JOINT_COLUMN_PART2 {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_JOINT_COLUMN_PART2", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_JOINT_COLUMN_REQUIRED_MATCHES {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_JOINT_COLUMN_REQUIRED_MATCHES", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_JOINT_COLUMN_SLOPE_TOLERANCE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_JOINT_COLUMN_SLOPE_TOLERANCE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_LINE_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_LINE_SETTINGS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP_SYMBOL {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP_SYMBOL", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP_VALUE_GAP {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP_VALUE_GAP", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP_VALUE_LOOP {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP_VALUE_LOOP", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP_WIDTH {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP_WIDTH", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_LINE_SETTINGS_GRIP {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_LINE_SETTINGS_GRIP", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_LINE_SETTINGS_GRIP_VALUE_CONTINUE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_LINE_SETTINGS_GRIP_VALUE_CONTINUE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_LINE_SETTINGS_GRIP_VALUE_OFF {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_LINE_SETTINGS_GRIP_VALUE_OFF", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_LINE_SETTINGS_GRIP_VALUE_ON {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_LINE_SETTINGS_GRIP_VALUE_ON", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_LINE_SETTINGS_MAINTAIN_CONNECTION {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_LINE_SETTINGS_MAINTAIN_CONNECTION", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_LINE_SETTINGS_STANDOFF_DISTANCE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_LINE_SETTINGS_STANDOFF_DISTANCE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_MISSING_CLASSES_EXPLANATION {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_MISSING_CLASSES_EXPLANATION", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_MISSING_FILE_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_MISSING_FILE_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_MISSING_GROUP {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_MISSING_GROUP", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_MISSING_JOINTS_EXPLANATION {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_MISSING_JOINTS_EXPLANATION", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_MODIFIED_CLASSES_EXPLANATION {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_MODIFIED_CLASSES_EXPLANATION", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_MODIFIED_GROUP {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_MODIFIED_GROUP", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_MODIFIED_JOINTS_EXPLANATION {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_MODIFIED_JOINTS_EXPLANATION", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_NO {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_NO", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_OLD_DATAVIEW_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_OLD_DATAVIEW_MESSAGE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_OLD_FILEFORMATS_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_OLD_FILEFORMATS_MESSAGE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_ORTHO_CONFIG_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_ORTHO_CONFIG_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_ORTHO_DWT_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_ORTHO_DWT_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_ORTHO_QRY_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_ORTHO_QRY_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_ORTHO_TEMP_DWT_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_ORTHO_TEMP_DWT_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PID_DWT_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PID_DWT_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PID_REPORT_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PID_REPORT_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PID_STANDARD_MISMATCH {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PID_STANDARD_MISMATCH", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PID_STRING_TABLE_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PID_STRING_TABLE_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PID_SUBST_PALETTE_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PID_SUBST_PALETTE_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_BEND_CONFIG_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_BEND_CONFIG_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_CLASS_MAPPING_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_CLASS_MAPPING_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_DWT_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_DWT_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_EQP_TEMPLATE_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_EQP_TEMPLATE_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_SPEC_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_SPEC_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_SPEC_MAPPING_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_SPEC_MAPPING_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_SPEC_UPDATE_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_SPEC_UPDATE_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_UNITS_MISMATCH {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_UNITS_MISMATCH", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_VAR_CONNECTPIPETOBENDWITHWELD {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_VAR_CONNECTPIPETOBENDWITHWELD", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_VAR_MINPIPELENGTH {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_VAR_MINPIPELENGTH", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_VAR_USEWELDGAPS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_VAR_USEWELDGAPS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_VAR_WAFERBOLTROUNDING {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_VAR_WAFERBOLTROUNDING", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_VAR_WELDDIAMETER {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_VAR_WELDDIAMETER", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PIPING_VAR_WELDGAPSIZE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PIPING_VAR_WELDGAPSIZE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PROGRESS_COMPARE_TITLE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PROGRESS_COMPARE_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PROGRESS_REVIEW_TITLE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PROGRESS_REVIEW_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_PROGRESS_UPDATE_TITLE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_PROGRESS_UPDATE_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_REVIEW_BUTTON_TEXT {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_REVIEW_BUTTON_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_REVIEW_NOTCHANED_TEXT {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_REVIEW_NOTCHANED_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_REVIEW_USING_TEXT {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_REVIEW_USING_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_SIMPLE_JOINTS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_SIMPLE_JOINTS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_SUCCESS_TEXT {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_SUCCESS_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_SUMMARY_INFORMATION_MSG {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_SUMMARY_INFORMATION_MSG", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_SYNC_BUTTON_TEXT {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_SYNC_BUTTON_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_SYNC_DATAVIEW_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_SYNC_DATAVIEW_MESSAGE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_SYNC_FILEFORMATS_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_SYNC_FILEFORMATS_MESSAGE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_TEXT_FILE_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_TEXT_FILE_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_UNCHANGED_GROUP {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_UNCHANGED_GROUP", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_UNITS_MISMATCH_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_UNITS_MISMATCH_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_UNITS_OK {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_UNITS_OK", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_UNMERGEABLE_DETAILS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_UNMERGEABLE_DETAILS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_UNMERGEABLE_DUPLICATED_ANNOSTYLE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_UNMERGEABLE_DUPLICATED_ANNOSTYLE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_UNMERGEABLE_DUPLICATED_CLASS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_UNMERGEABLE_DUPLICATED_CLASS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_UNMERGEABLE_DUPLICATED_PROPERTY {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_UNMERGEABLE_DUPLICATED_PROPERTY", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_UNMERGEABLE_DUPLICATED_STYLE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_UNMERGEABLE_DUPLICATED_STYLE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_UNMERGEABLE_DUPLICATED_TAGFORMAT {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_UNMERGEABLE_DUPLICATED_TAGFORMAT", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_UNMERGEABLE_INCOMPATIBLE_STYLE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_UNMERGEABLE_INCOMPATIBLE_STYLE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_UNMERGEABLE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_UNMERGEABLE_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_WORK_HISTORY {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_WORK_HISTORY", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_WORK_HISTORY_VALUE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_WORK_HISTORY_VALUE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_WORK_HISTORY_VALUE_CLOSE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_WORK_HISTORY_VALUE_CLOSE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_WORK_HISTORY_VALUE_NEVER {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_WORK_HISTORY_VALUE_NEVER", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_WORK_HISTORY_VALUE_OPEN {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_WORK_HISTORY_VALUE_OPEN", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPARE_YES {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPARE_YES", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_COMPRESSED {
            get {
                return ResourceManager.GetString("IDS_PROJECT_COMPRESSED", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_DETAILES_VAULT_FAILED {
            get {
                return ResourceManager.GetString("IDS_PROJECT_DETAILES_VAULT_FAILED", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_FILES_LBL {
            get {
                return ResourceManager.GetString("IDS_PROJECT_FILES_LBL", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_FILES_SIZE_IN_VAULT {
            get {
                return ResourceManager.GetString("IDS_PROJECT_FILES_SIZE_IN_VAULT", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_FILTER {
            get {
                return ResourceManager.GetString("IDS_PROJECT_FILTER", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_LOCKED_MSG {
            get {
                return ResourceManager.GetString("IDS_PROJECT_LOCKED_MSG", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_LOCKED_TITLE {
            get {
                return ResourceManager.GetString("IDS_PROJECT_LOCKED_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_OOPS {
            get {
                return ResourceManager.GetString("IDS_PROJECT_OOPS", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_OOPS_2 {
            get {
                return ResourceManager.GetString("IDS_PROJECT_OOPS_2", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_PATH_PROMPT {
            get {
                return ResourceManager.GetString("IDS_PROJECT_PATH_PROMPT", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_SETUP_CHECK_OUT {
            get {
                return ResourceManager.GetString("IDS_PROJECT_SETUP_CHECK_OUT", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_SETUP_FORCE_UNDO_CHECK_OUT {
            get {
                return ResourceManager.GetString("IDS_PROJECT_SETUP_FORCE_UNDO_CHECK_OUT", resourceCulture);
            }
        }
        
        public static string IDS_PROJECT_SETUP_UNDO_CHECK_OUT {
            get {
                return ResourceManager.GetString("IDS_PROJECT_SETUP_UNDO_CHECK_OUT", resourceCulture);
            }
        }
        
        public static string IDS_PROJECTFIELD_YES {
            get {
                return ResourceManager.GetString("IDS_PROJECTFIELD_YES", resourceCulture);
            }
        }
        
        public static string IDS_ProjectReadOnly {
            get {
                return ResourceManager.GetString("IDS_ProjectReadOnly", resourceCulture);
            }
        }
        
        public static string IDS_ProjectReadOnlyDlgTitle {
            get {
                return ResourceManager.GetString("IDS_ProjectReadOnlyDlgTitle", resourceCulture);
            }
        }
        
        public static string IDS_PROJECTTYPE_ISO {
            get {
                return ResourceManager.GetString("IDS_PROJECTTYPE_ISO", resourceCulture);
            }
        }
        
        public static string IDS_PROJECTTYPE_MISC {
            get {
                return ResourceManager.GetString("IDS_PROJECTTYPE_MISC", resourceCulture);
            }
        }
        
        public static string IDS_PROJECTTYPE_ORTHO {
            get {
                return ResourceManager.GetString("IDS_PROJECTTYPE_ORTHO", resourceCulture);
            }
        }
        
        public static string IDS_PROJECTTYPE_PID {
            get {
                return ResourceManager.GetString("IDS_PROJECTTYPE_PID", resourceCulture);
            }
        }
        
        public static string IDS_PROJECTTYPE_PIPING {
            get {
                return ResourceManager.GetString("IDS_PROJECTTYPE_PIPING", resourceCulture);
            }
        }
        
        public static string IDS_ProjectXmlValidationFailedAlert {
            get {
                return ResourceManager.GetString("IDS_ProjectXmlValidationFailedAlert", resourceCulture);
            }
        }
        
        public static string IDS_ProjectXmlValidationFailedDlgTitle {
            get {
                return ResourceManager.GetString("IDS_ProjectXmlValidationFailedDlgTitle", resourceCulture);
            }
        }
        
        public static string IDS_PROMPT_XREF_INSERT_POINT {
            get {
                return ResourceManager.GetString("IDS_PROMPT_XREF_INSERT_POINT", resourceCulture);
            }
        }
        
        public static string IDS_PROMPT_XREF_ROTATION_ANGLE {
            get {
                return ResourceManager.GetString("IDS_PROMPT_XREF_ROTATION_ANGLE", resourceCulture);
            }
        }
        
        public static string IDS_PROMPT_XREF_SCALE_FACTOR {
            get {
                return ResourceManager.GetString("IDS_PROMPT_XREF_SCALE_FACTOR", resourceCulture);
            }
        }
        
        public static string IDS_PROP_ANNOT {
            get {
                return ResourceManager.GetString("IDS_PROP_ANNOT", resourceCulture);
            }
        }
        
        public static string IDS_PROP_BLKLIST {
            get {
                return ResourceManager.GetString("IDS_PROP_BLKLIST", resourceCulture);
            }
        }
        
        public static string IDS_PROP_BOOL {
            get {
                return ResourceManager.GetString("IDS_PROP_BOOL", resourceCulture);
            }
        }
        
        public static string IDS_PROP_CALCULATED {
            get {
                return ResourceManager.GetString("IDS_PROP_CALCULATED", resourceCulture);
            }
        }
        
        public static string IDS_PROP_ENDCONN {
            get {
                return ResourceManager.GetString("IDS_PROP_ENDCONN", resourceCulture);
            }
        }
        
        public static string IDS_PROP_ENUM {
            get {
                return ResourceManager.GetString("IDS_PROP_ENUM", resourceCulture);
            }
        }
        
        public static string IDS_PROP_FLAG {
            get {
                return ResourceManager.GetString("IDS_PROP_FLAG", resourceCulture);
            }
        }
        
        public static string IDS_PROP_GRAPH {
            get {
                return ResourceManager.GetString("IDS_PROP_GRAPH", resourceCulture);
            }
        }
        
        public static string IDS_PROP_LIST {
            get {
                return ResourceManager.GetString("IDS_PROP_LIST", resourceCulture);
            }
        }
        
        public static string IDS_PROP_NUM {
            get {
                return ResourceManager.GetString("IDS_PROP_NUM", resourceCulture);
            }
        }
        
        public static string IDS_PROP_STR {
            get {
                return ResourceManager.GetString("IDS_PROP_STR", resourceCulture);
            }
        }
        
        public static string IDS_PROP_STYLE {
            get {
                return ResourceManager.GetString("IDS_PROP_STYLE", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
