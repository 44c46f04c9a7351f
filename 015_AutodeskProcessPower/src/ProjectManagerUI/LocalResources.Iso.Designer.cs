namespace Autodesk.ProcessPower.ProjectManagerUI {
    public partial class LocalResources {
        
        public static string IDS_ISO_FIELDWELDS {
            get {
                return ResourceManager.GetString("IDS_ISO_FIELDWELDS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_FILE_NAME_GROUP_NAME {
            get {
                return ResourceManager.GetString("IDS_ISO_FILE_NAME_GROUP_NAME", resourceCulture);
            }
        }
        
        public static string IDS_ISO_FILE_NAME_PROPERTIES_PROPERTIES {
            get {
                return ResourceManager.GetString("IDS_ISO_FILE_NAME_PROPERTIES_PROPERTIES", resourceCulture);
            }
        }
        
        public static string IDS_ISO_FORMATTING_ARCHITECTURAL {
            get {
                return ResourceManager.GetString("IDS_ISO_FORMATTING_ARCHITECTURAL", resourceCulture);
            }
        }
        
        public static string IDS_ISO_FORMATTING_DECIMAL {
            get {
                return ResourceManager.GetString("IDS_ISO_FORMATTING_DECIMAL", resourceCulture);
            }
        }
        
        public static string IDS_ISO_FORMATTING_ENGINEERING {
            get {
                return ResourceManager.GetString("IDS_ISO_FORMATTING_ENGINEERING", resourceCulture);
            }
        }
        
        public static string IDS_ISO_FORMATTING_FRACTIONAL {
            get {
                return ResourceManager.GetString("IDS_ISO_FORMATTING_FRACTIONAL", resourceCulture);
            }
        }
        
        public static string IDS_ISO_FORMATTING_SCIENTIFIC {
            get {
                return ResourceManager.GetString("IDS_ISO_FORMATTING_SCIENTIFIC", resourceCulture);
            }
        }
        
        public static string IDS_ISO_FORMATTING_WINDOWS_DESKTOP {
            get {
                return ResourceManager.GetString("IDS_ISO_FORMATTING_WINDOWS_DESKTOP", resourceCulture);
            }
        }
        
        public static string IDS_ISO_GENERATING {
            get {
                return ResourceManager.GetString("IDS_ISO_GENERATING", resourceCulture);
            }
        }
        
        public static string IDS_ISO_GENERATION_CANCELLED {
            get {
                return ResourceManager.GetString("IDS_ISO_GENERATION_CANCELLED", resourceCulture);
            }
        }
        
        public static string IDS_ISO_GENERATION_FAILED {
            get {
                return ResourceManager.GetString("IDS_ISO_GENERATION_FAILED", resourceCulture);
            }
        }
        
        public static string IDS_Iso_Grouby_linenumber {
            get {
                return ResourceManager.GetString("IDS_Iso_Grouby_linenumber", resourceCulture);
            }
        }
        
        public static string IDS_Iso_Groupby_Drawing {
            get {
                return ResourceManager.GetString("IDS_Iso_Groupby_Drawing", resourceCulture);
            }
        }
        
        public static string IDS_ISO_INLINEBRANCHES {
            get {
                return ResourceManager.GetString("IDS_ISO_INLINEBRANCHES", resourceCulture);
            }
        }
        
        public static string IDS_ISO_INLINEINSTRUMENTS {
            get {
                return ResourceManager.GetString("IDS_ISO_INLINEINSTRUMENTS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_INVALID_DIMENSION_TEXT_HEIGHT_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_ISO_INVALID_DIMENSION_TEXT_HEIGHT_MESSAGE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_INVALID_DIMENSION_TEXT_HEIGHT_MESSAGE_TITLE {
            get {
                return ResourceManager.GetString("IDS_ISO_INVALID_DIMENSION_TEXT_HEIGHT_MESSAGE_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_ISOEXT {
            get {
                return ResourceManager.GetString("IDS_ISO_ISOEXT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_KGFORMAT {
            get {
                return ResourceManager.GetString("IDS_ISO_KGFORMAT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LBSFORMAT {
            get {
                return ResourceManager.GetString("IDS_ISO_LBSFORMAT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LDT_MESSAGE1 {
            get {
                return ResourceManager.GetString("IDS_ISO_LDT_MESSAGE1", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LDT_MESSAGE2 {
            get {
                return ResourceManager.GetString("IDS_ISO_LDT_MESSAGE2", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LDT_MESSAGE3 {
            get {
                return ResourceManager.GetString("IDS_ISO_LDT_MESSAGE3", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LINE_LOCK_UNLCOK_SUCCESS_MSG {
            get {
                return ResourceManager.GetString("IDS_ISO_LINE_LOCK_UNLCOK_SUCCESS_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LINE_LOCK_UNLOCK_FAIL_MSG {
            get {
                return ResourceManager.GetString("IDS_ISO_LINE_LOCK_UNLOCK_FAIL_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LINENUMBERSHEETNUMBERALPHA {
            get {
                return ResourceManager.GetString("IDS_ISO_LINENUMBERSHEETNUMBERALPHA", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LINENUMBERSHEETNUMBERNUM {
            get {
                return ResourceManager.GetString("IDS_ISO_LINENUMBERSHEETNUMBERNUM", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LIVEPREVIEW_BROWSE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_ISO_LIVEPREVIEW_BROWSE_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LIVEPREVIEW_GENFAILURE_TEXT {
            get {
                return ResourceManager.GetString("IDS_ISO_LIVEPREVIEW_GENFAILURE_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LIVEPREVIEW_GENFAILURE_TITLE {
            get {
                return ResourceManager.GetString("IDS_ISO_LIVEPREVIEW_GENFAILURE_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LIVEPREVIEW_NEXT_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_ISO_LIVEPREVIEW_NEXT_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LIVEPREVIEW_PREV_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_ISO_LIVEPREVIEW_PREV_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LIVEPREVIEW_UNITTYPEMISMATCH_TEXT {
            get {
                return ResourceManager.GetString("IDS_ISO_LIVEPREVIEW_UNITTYPEMISMATCH_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LIVEPREVIEW_UNITTYPEMISMATCH_TITLE {
            get {
                return ResourceManager.GetString("IDS_ISO_LIVEPREVIEW_UNITTYPEMISMATCH_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_LOCKED_LINE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_ISO_LOCKED_LINE_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MAKEUPLENFORMAT_I {
            get {
                return ResourceManager.GetString("IDS_ISO_MAKEUPLENFORMAT_I", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MAKEUPLENFORMAT_M {
            get {
                return ResourceManager.GetString("IDS_ISO_MAKEUPLENFORMAT_M", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MAXPIPELENFORMAT_I {
            get {
                return ResourceManager.GetString("IDS_ISO_MAXPIPELENFORMAT_I", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MAXPIPELENFORMAT_M {
            get {
                return ResourceManager.GetString("IDS_ISO_MAXPIPELENFORMAT_M", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MEASUREMENTS_DEFAULT {
            get {
                return ResourceManager.GetString("IDS_ISO_MEASUREMENTS_DEFAULT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MEASUREMENTS_PIPE_LENGTH {
            get {
                return ResourceManager.GetString("IDS_ISO_MEASUREMENTS_PIPE_LENGTH", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MEASUREMENTS_PIPE_LENGTH_ALT {
            get {
                return ResourceManager.GetString("IDS_ISO_MEASUREMENTS_PIPE_LENGTH_ALT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MEASUREMENTS_SIZES {
            get {
                return ResourceManager.GetString("IDS_ISO_MEASUREMENTS_SIZES", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MEASUREMENTS_SYSTEM_IMPERIAL {
            get {
                return ResourceManager.GetString("IDS_ISO_MEASUREMENTS_SYSTEM_IMPERIAL", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MEASUREMENTS_SYSTEM_METRIC {
            get {
                return ResourceManager.GetString("IDS_ISO_MEASUREMENTS_SYSTEM_METRIC", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MET {
            get {
                return ResourceManager.GetString("IDS_ISO_MET", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MIGRATED_LEGACY_ISO_NODE_TEXT {
            get {
                return ResourceManager.GetString("IDS_ISO_MIGRATED_LEGACY_ISO_NODE_TEXT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MISCFITTINGS {
            get {
                return ResourceManager.GetString("IDS_ISO_MISCFITTINGS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_MPVS {
            get {
                return ResourceManager.GetString("IDS_ISO_MPVS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_OFF {
            get {
                return ResourceManager.GetString("IDS_ISO_OFF", resourceCulture);
            }
        }
        
        public static string IDS_ISO_OLETS {
            get {
                return ResourceManager.GetString("IDS_ISO_OLETS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_ONEENDONLY {
            get {
                return ResourceManager.GetString("IDS_ISO_ONEENDONLY", resourceCulture);
            }
        }
        
        public static string IDS_ISO_OUTOFPROJECT_FOLDER_WRN {
            get {
                return ResourceManager.GetString("IDS_ISO_OUTOFPROJECT_FOLDER_WRN", resourceCulture);
            }
        }
        
        public static string IDS_ISO_OVERALL {
            get {
                return ResourceManager.GetString("IDS_ISO_OVERALL", resourceCulture);
            }
        }
        
        public static string IDS_ISO_OVERALLPLOT_SIZE_CAPTION {
            get {
                return ResourceManager.GetString("IDS_ISO_OVERALLPLOT_SIZE_CAPTION", resourceCulture);
            }
        }
        
        public static string IDS_ISO_OVERALLPLOT_SIZE_WARNING {
            get {
                return ResourceManager.GetString("IDS_ISO_OVERALLPLOT_SIZE_WARNING", resourceCulture);
            }
        }
        
        public static string IDS_ISO_PCF_FILE_FILTER {
            get {
                return ResourceManager.GetString("IDS_ISO_PCF_FILE_FILTER", resourceCulture);
            }
        }
        
        public static string IDS_ISO_PIPESUPPORTS {
            get {
                return ResourceManager.GetString("IDS_ISO_PIPESUPPORTS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_PROPERTIES_DATE {
            get {
                return ResourceManager.GetString("IDS_ISO_PROPERTIES_DATE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_PROPERTIES_DRAWING_NAME {
            get {
                return ResourceManager.GetString("IDS_ISO_PROPERTIES_DRAWING_NAME", resourceCulture);
            }
        }
        
        public static string IDS_ISO_PROPERTIES_FILE_NAME {
            get {
                return ResourceManager.GetString("IDS_ISO_PROPERTIES_FILE_NAME", resourceCulture);
            }
        }
        
        public static string IDS_ISO_PROPERTIES_LINENUMBER {
            get {
                return ResourceManager.GetString("IDS_ISO_PROPERTIES_LINENUMBER", resourceCulture);
            }
        }
        
        public static string IDS_ISO_PROPERTIES_REVISION_NUMBER {
            get {
                return ResourceManager.GetString("IDS_ISO_PROPERTIES_REVISION_NUMBER", resourceCulture);
            }
        }
        
        public static string IDS_ISO_PROPERTIES_SHEET {
            get {
                return ResourceManager.GetString("IDS_ISO_PROPERTIES_SHEET", resourceCulture);
            }
        }
        
        public static string IDS_ISO_PROPERTIES_TOTAL_COUNT {
            get {
                return ResourceManager.GetString("IDS_ISO_PROPERTIES_TOTAL_COUNT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_PROPERTIES_UNIT {
            get {
                return ResourceManager.GetString("IDS_ISO_PROPERTIES_UNIT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_REDUCERS {
            get {
                return ResourceManager.GetString("IDS_ISO_REDUCERS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_REGENERATE {
            get {
                return ResourceManager.GetString("IDS_ISO_REGENERATE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_REGENERATE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_ISO_REGENERATE_TOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SELECT_A_PCF {
            get {
                return ResourceManager.GetString("IDS_ISO_SELECT_A_PCF", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SHEET_NUMBER {
            get {
                return ResourceManager.GetString("IDS_ISO_SHEET_NUMBER", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SLOPEDDIMENSION_DEGREE {
            get {
                return ResourceManager.GetString("IDS_ISO_SLOPEDDIMENSION_DEGREE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SLOPEDDIMENSION_FALL_ANGLE {
            get {
                return ResourceManager.GetString("IDS_ISO_SLOPEDDIMENSION_FALL_ANGLE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SLOPEDDIMENSION_FALL_GRADIENT {
            get {
                return ResourceManager.GetString("IDS_ISO_SLOPEDDIMENSION_FALL_GRADIENT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SLOPEDDIMENSION_FALL_IMPERIALINCLINE {
            get {
                return ResourceManager.GetString("IDS_ISO_SLOPEDDIMENSION_FALL_IMPERIALINCLINE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SLOPEDDIMENSION_FALL_METRICINCLINE {
            get {
                return ResourceManager.GetString("IDS_ISO_SLOPEDDIMENSION_FALL_METRICINCLINE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SLOPEDDIMENSION_FALL_PERCENTAGE {
            get {
                return ResourceManager.GetString("IDS_ISO_SLOPEDDIMENSION_FALL_PERCENTAGE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SLOPEDDIMENSION_FALL_RATIO {
            get {
                return ResourceManager.GetString("IDS_ISO_SLOPEDDIMENSION_FALL_RATIO", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SLOPEDDIMENSION_GRAD {
            get {
                return ResourceManager.GetString("IDS_ISO_SLOPEDDIMENSION_GRAD", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SLOPEDDIMENSION_INCHESPERFOOT {
            get {
                return ResourceManager.GetString("IDS_ISO_SLOPEDDIMENSION_INCHESPERFOOT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SLOPEDDIMENSION_MMPERM {
            get {
                return ResourceManager.GetString("IDS_ISO_SLOPEDDIMENSION_MMPERM", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SLOPEDDIMENSION_PERCENT {
            get {
                return ResourceManager.GetString("IDS_ISO_SLOPEDDIMENSION_PERCENT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SPOOL_NAME_GROUP_NAME {
            get {
                return ResourceManager.GetString("IDS_ISO_SPOOL_NAME_GROUP_NAME", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SPOOLEXT {
            get {
                return ResourceManager.GetString("IDS_ISO_SPOOLEXT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_SPOOLNUMBER {
            get {
                return ResourceManager.GetString("IDS_ISO_SPOOLNUMBER", resourceCulture);
            }
        }
        
        public static string IDS_ISO_STANDARD_SIZE_CAPTION {
            get {
                return ResourceManager.GetString("IDS_ISO_STANDARD_SIZE_CAPTION", resourceCulture);
            }
        }
        
        public static string IDS_ISO_STANDARD_SIZE_WARNING {
            get {
                return ResourceManager.GetString("IDS_ISO_STANDARD_SIZE_WARNING", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_CATEGORY {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_CATEGORY", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_DESCRIPTION {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_END1 {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_END1", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_END2 {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_END2", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_ID {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_ID", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_LENGTH {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_LENGTH", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_MATERIAL {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_MATERIAL", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_ND {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_ND", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_PRESSURECLS {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_PRESSURECLS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_QUALITY {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_QUALITY", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_SCH {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_SCH", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_SCHCLASS {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_SCHCLASS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_SIZE {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_SIZE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_SPOOLNAME {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_SPOOLNAME", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_COLUMN_WELDTYPE {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_COLUMN_WELDTYPE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_ROW_FASTENERS {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_ROW_FASTENERS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_ROW_FITTINGS {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_ROW_FITTINGS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_ROW_FLANGES {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_ROW_FLANGES", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_ROW_MIS {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_ROW_MIS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_ROW_OLETS {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_ROW_OLETS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_ROW_PIPE {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_ROW_PIPE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_ROW_PIPESUPPORTS {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_ROW_PIPESUPPORTS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_ROW_SHOWCOLUMN {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_ROW_SHOWCOLUMN", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLE_ROW_VALVES {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLE_ROW_VALVES", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLESETUP_INVALIDLDSMESSAGE {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLESETUP_INVALIDLDSMESSAGE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLESETUP_INVALIDLDSTITLE {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLESETUP_INVALIDLDSTITLE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TABLESETUP_SELECTFILE_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_ISO_TABLESETUP_SELECTFILE_DLG_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TB_ATR_CMD_MSG {
            get {
                return ResourceManager.GetString("IDS_ISO_TB_ATR_CMD_MSG", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TB_ATR_CMD_PROMPT {
            get {
                return ResourceManager.GetString("IDS_ISO_TB_ATR_CMD_PROMPT", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TB_ATTRIBUTES_SETUP_BUTTON {
            get {
                return ResourceManager.GetString("IDS_ISO_TB_ATTRIBUTES_SETUP_BUTTON", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TB_ATTRIBUTES_SETUP_HELP {
            get {
                return ResourceManager.GetString("IDS_ISO_TB_ATTRIBUTES_SETUP_HELP", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TB_BOM_SETUP_BUTTON {
            get {
                return ResourceManager.GetString("IDS_ISO_TB_BOM_SETUP_BUTTON", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TB_BOM_SETUP_HELP {
            get {
                return ResourceManager.GetString("IDS_ISO_TB_BOM_SETUP_HELP", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TB_DRAWINGAREA_SETUP_BUTTON {
            get {
                return ResourceManager.GetString("IDS_ISO_TB_DRAWINGAREA_SETUP_BUTTON", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TB_DRAWINGAREA_SETUP_HELP {
            get {
                return ResourceManager.GetString("IDS_ISO_TB_DRAWINGAREA_SETUP_HELP", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TB_LAYERS_SETUP_ADDITEM {
            get {
                return ResourceManager.GetString("IDS_ISO_TB_LAYERS_SETUP_ADDITEM", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TB_LAYERS_SETUP_BUTTON {
            get {
                return ResourceManager.GetString("IDS_ISO_TB_LAYERS_SETUP_BUTTON", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TB_LAYERS_SETUP_HELP {
            get {
                return ResourceManager.GetString("IDS_ISO_TB_LAYERS_SETUP_HELP", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TB_LAYERS_SETUP_REMOVEITEM {
            get {
                return ResourceManager.GetString("IDS_ISO_TB_LAYERS_SETUP_REMOVEITEM", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TITLEBLK_BENDTYPE_ROUND {
            get {
                return ResourceManager.GetString("IDS_ISO_TITLEBLK_BENDTYPE_ROUND", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TITLEBLK_BENDTYPE_SQUARE {
            get {
                return ResourceManager.GetString("IDS_ISO_TITLEBLK_BENDTYPE_SQUARE", resourceCulture);
            }
        }
        
        public static string IDS_ISO_TITLEBLK_FILE_MISSING {
            get {
                return ResourceManager.GetString("IDS_ISO_TITLEBLK_FILE_MISSING", resourceCulture);
            }
        }
        
        public static string IDS_ISO_VALVES {
            get {
                return ResourceManager.GetString("IDS_ISO_VALVES", resourceCulture);
            }
        }
        
        public static string IDS_ISO_VARIES {
            get {
                return ResourceManager.GetString("IDS_ISO_VARIES", resourceCulture);
            }
        }
        
        public static string IDS_ISO_VT_BUTT_WELDED {
            get {
                return ResourceManager.GetString("IDS_ISO_VT_BUTT_WELDED", resourceCulture);
            }
        }
        
        public static string IDS_ISO_VT_CENTER_DIMENSION {
            get {
                return ResourceManager.GetString("IDS_ISO_VT_CENTER_DIMENSION", resourceCulture);
            }
        }
        
        public static string IDS_ISO_VT_COMPRESSION_ENDS {
            get {
                return ResourceManager.GetString("IDS_ISO_VT_COMPRESSION_ENDS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_VT_COMPRESSION_MPV {
            get {
                return ResourceManager.GetString("IDS_ISO_VT_COMPRESSION_MPV", resourceCulture);
            }
        }
        
        public static string IDS_ISO_VT_FLANGED_ENDS {
            get {
                return ResourceManager.GetString("IDS_ISO_VT_FLANGED_ENDS", resourceCulture);
            }
        }
        
        public static string IDS_ISO_VT_OVERALL_DIMENSION {
            get {
                return ResourceManager.GetString("IDS_ISO_VT_OVERALL_DIMENSION", resourceCulture);
            }
        }
        
        public static string IDS_ISO_VT_SOCKED_WELDED {
            get {
                return ResourceManager.GetString("IDS_ISO_VT_SOCKED_WELDED", resourceCulture);
            }
        }
        
        public static string IDS_ISO_VT_THREADED {
            get {
                return ResourceManager.GetString("IDS_ISO_VT_THREADED", resourceCulture);
            }
        }
        
        public static string IDS_ISO_WEIGHT_I {
            get {
                return ResourceManager.GetString("IDS_ISO_WEIGHT_I", resourceCulture);
            }
        }
        
        public static string IDS_ISO_WEIGHT_M {
            get {
                return ResourceManager.GetString("IDS_ISO_WEIGHT_M", resourceCulture);
            }
        }
        
        public static string IDS_ISOPATH_EXPECTEDLENGTHFORMATIMPERIAL {
            get {
                return ResourceManager.GetString("IDS_ISOPATH_EXPECTEDLENGTHFORMATIMPERIAL", resourceCulture);
            }
        }
        
        public static string IDS_ISOPATH_EXPECTEDLENGTHFORMATMETRIC {
            get {
                return ResourceManager.GetString("IDS_ISOPATH_EXPECTEDLENGTHFORMATMETRIC", resourceCulture);
            }
        }
        
        public static string IDS_ISOPATH_INCORRECTUNITS {
            get {
                return ResourceManager.GetString("IDS_ISOPATH_INCORRECTUNITS", resourceCulture);
            }
        }
        
        public static string IDS_ISOPATH_LDT {
            get {
                return ResourceManager.GetString("IDS_ISOPATH_LDT", resourceCulture);
            }
        }
        
        public static string IDS_ISOPATH_PRODOUTPUT {
            get {
                return ResourceManager.GetString("IDS_ISOPATH_PRODOUTPUT", resourceCulture);
            }
        }
        
        public static string IDS_ISOPATH_QUICKOUTPUT {
            get {
                return ResourceManager.GetString("IDS_ISOPATH_QUICKOUTPUT", resourceCulture);
            }
        }
        
        public static string IDS_ISOPATH_STYLEDIR {
            get {
                return ResourceManager.GetString("IDS_ISOPATH_STYLEDIR", resourceCulture);
            }
        }
        
        public static string IDS_ISOPATH_TITELBLOCK {
            get {
                return ResourceManager.GetString("IDS_ISOPATH_TITELBLOCK", resourceCulture);
            }
        }
        
        public static string IDS_ISOPATH_UNRECOGNIZEDCHARS {
            get {
                return ResourceManager.GetString("IDS_ISOPATH_UNRECOGNIZEDCHARS", resourceCulture);
            }
        }
        
        public static string IDS_ISOPATH_WEIGHT_IMPERIAL {
            get {
                return ResourceManager.GetString("IDS_ISOPATH_WEIGHT_IMPERIAL", resourceCulture);
            }
        }
        
        public static string IDS_ISOPATH_WEIGHT_METRIC {
            get {
                return ResourceManager.GetString("IDS_ISOPATH_WEIGHT_METRIC", resourceCulture);
            }
        }
    }
}
