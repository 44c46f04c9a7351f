using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Autodesk.ProcessPower.PnIDGUIUtil.Properties
{
    /// <summary>The part's strings (Properties/Resources.resx) and its plain images.</summary>
    public class Resources
    {
        private static ResourceManager s_resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (s_resourceManager == null)
                    s_resourceManager = new ResourceManager("Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources", typeof(Resources).Assembly);
                return s_resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string IDS_ACTUATOR_SELECT_DLG_TITLE => ResourceManager.GetString("IDS_ACTUATOR_SELECT_DLG_TITLE", Culture);
        public static string IDS_ANNODLG_READONLY_CAPTION => ResourceManager.GetString("IDS_ANNODLG_READONLY_CAPTION", Culture);
        public static string IDS_ANNODLG_READONLY_TEXT => ResourceManager.GetString("IDS_ANNODLG_READONLY_TEXT", Culture);
        public static string IDS_ANNOTATIONDLG_EXPRESSION => ResourceManager.GetString("IDS_ANNOTATIONDLG_EXPRESSION", Culture);
        public static string IDS_ANNOTATION_EMPTY_VALUE => ResourceManager.GetString("IDS_ANNOTATION_EMPTY_VALUE", Culture);
        public static string IDS_ATTACHEDLINE_TOOLTIPFORDIFFERENTGROUP => ResourceManager.GetString("IDS_ATTACHEDLINE_TOOLTIPFORDIFFERENTGROUP", Culture);
        public static string IDS_BTNCANCEL => ResourceManager.GetString("IDS_BTNCANCEL", Culture);
        public static string IDS_BTNHELP => ResourceManager.GetString("IDS_BTNHELP", Culture);
        public static string IDS_BTNOK => ResourceManager.GetString("IDS_BTNOK", Culture);
        public static string IDS_CHECKDWG_ERROR => ResourceManager.GetString("IDS_CHECKDWG_ERROR", Culture);
        public static string IDS_CHEVRON_TOOLTIP => ResourceManager.GetString("IDS_CHEVRON_TOOLTIP", Culture);
        public static string IDS_CONTROLVALVEBROWSERDLG => ResourceManager.GetString("IDS_CONTROLVALVEBROWSERDLG", Culture);
        public static string IDS_CONTROLVALVEBROWSERDLG_TITLE_SUBSTITUTION => ResourceManager.GetString("IDS_CONTROLVALVEBROWSERDLG_TITLE_SUBSTITUTION", Culture);
        public static string IDS_CREATE_IMAGE_TXT => ResourceManager.GetString("IDS_CREATE_IMAGE_TXT", Culture);
        public static string IDS_DWFOUTPUTDLG_DRAWING_PROPERTIES => ResourceManager.GetString("IDS_DWFOUTPUTDLG_DRAWING_PROPERTIES", Culture);
        public static string IDS_DWFOUTPUTDLG_PROJECT_DETAILS => ResourceManager.GetString("IDS_DWFOUTPUTDLG_PROJECT_DETAILS", Culture);
        public static string IDS_DWF_SETTINGS_TITLE => ResourceManager.GetString("IDS_DWF_SETTINGS_TITLE", Culture);
        public static string IDS_DWG_CHECKER_AUTO_OFF => ResourceManager.GetString("IDS_DWG_CHECKER_AUTO_OFF", Culture);
        public static string IDS_DWG_CHECKER_AUTO_ON => ResourceManager.GetString("IDS_DWG_CHECKER_AUTO_ON", Culture);
        public static string IDS_DWG_CHECKER_NO_INCONSISTENCIES_ARE_FOUND => ResourceManager.GetString("IDS_DWG_CHECKER_NO_INCONSISTENCIES_ARE_FOUND", Culture);
        public static string IDS_DWG_CHECKER_PROGRESS_ANNOTATION => ResourceManager.GetString("IDS_DWG_CHECKER_PROGRESS_ANNOTATION", Culture);
        public static string IDS_DWG_CHECKER_REVIEW_LATER => ResourceManager.GetString("IDS_DWG_CHECKER_REVIEW_LATER", Culture);
        public static string IDS_DWG_CHECKER_UPDATE => ResourceManager.GetString("IDS_DWG_CHECKER_UPDATE", Culture);
        public static string IDS_NOZZLEPIPECONNECTIONDLG_LEAVE_INCONSISTENT => ResourceManager.GetString("IDS_NOZZLEPIPECONNECTIONDLG_LEAVE_INCONSISTENT", Culture);
        public static string IDS_NOZZLEPIPECONNECTIONDLG_NOZZLETOPIPE => ResourceManager.GetString("IDS_NOZZLEPIPECONNECTIONDLG_NOZZLETOPIPE", Culture);
        public static string IDS_NOZZLEPIPECONNECTIONDLG_PIPETONOZZLE => ResourceManager.GetString("IDS_NOZZLEPIPECONNECTIONDLG_PIPETONOZZLE", Culture);
        public static string IDS_OFFPAGE_PROMPT_SUCCESS_CONNECTEDTO => ResourceManager.GetString("IDS_OFFPAGE_PROMPT_SUCCESS_CONNECTEDTO", Culture);
        public static string IDS_ON => ResourceManager.GetString("IDS_ON", Culture);
        public static string IDS_OPCCONNECT_ASSIGNEDTOUNASSIGNED => ResourceManager.GetString("IDS_OPCCONNECT_ASSIGNEDTOUNASSIGNED", Culture);
        public static string IDS_OPCISALREADYCONNECTEDTO => ResourceManager.GetString("IDS_OPCISALREADYCONNECTEDTO", Culture);
        public static string IDS_OPC_CONNECTION_FAILED => ResourceManager.GetString("IDS_OPC_CONNECTION_FAILED", Culture);
        public static string IDS_OutputSettingsGroupCtrlText => ResourceManager.GetString("IDS_OutputSettingsGroupCtrlText", Culture);
        public static string IDS_PPMISMATCH_GROUPBOX => ResourceManager.GetString("IDS_PPMISMATCH_GROUPBOX", Culture);
        public static string IDS_PROGRAM_FILE_NOT_FOUND => ResourceManager.GetString("IDS_PROGRAM_FILE_NOT_FOUND", Culture);
        public static string IDS_PROGRAM_INVALID_LINE_NUMBER1 => ResourceManager.GetString("IDS_PROGRAM_INVALID_LINE_NUMBER1", Culture);
        public static string IDS_PROGRAM_INVALID_LINE_NUMBER2 => ResourceManager.GetString("IDS_PROGRAM_INVALID_LINE_NUMBER2", Culture);
        public static string IDS_PROGRAM_INVALID_LINE_NUMBER5 => ResourceManager.GetString("IDS_PROGRAM_INVALID_LINE_NUMBER5", Culture);
        public static string IDS_PROGRAM_INVALID_LINE_NUMBER6 => ResourceManager.GetString("IDS_PROGRAM_INVALID_LINE_NUMBER6", Culture);
        public static string IDS_PROGRAM_SELECT_ANNOTATION_POSITION => ResourceManager.GetString("IDS_PROGRAM_SELECT_ANNOTATION_POSITION", Culture);
        public static string IDS_PROGRAM_TAG_FORMAT_NOT_FOUND => ResourceManager.GetString("IDS_PROGRAM_TAG_FORMAT_NOT_FOUND", Culture);
        public static string IDS_RUN_DWGCHECKER_AUTOMATICALLY_DISPLAY_OFF => ResourceManager.GetString("IDS_RUN_DWGCHECKER_AUTOMATICALLY_DISPLAY_OFF", Culture);
        public static string IDS_RUN_DWGCHECKER_AUTOMATICALLY_DISPLAY_ON => ResourceManager.GetString("IDS_RUN_DWGCHECKER_AUTOMATICALLY_DISPLAY_ON", Culture);
        public static string IDS_RUN_DWGCHECKER_AUTOMATICALLY_KWD_OFF => ResourceManager.GetString("IDS_RUN_DWGCHECKER_AUTOMATICALLY_KWD_OFF", Culture);
        public static string IDS_RUN_DWGCHECKER_AUTOMATICALLY_KWD_ON => ResourceManager.GetString("IDS_RUN_DWGCHECKER_AUTOMATICALLY_KWD_ON", Culture);
        public static string IDS_SELECTSEGMENTDLG_SIZE => ResourceManager.GetString("IDS_SELECTSEGMENTDLG_SIZE", Culture);
        public static string IDS_SELECTSEGMENTDLG_SPEC => ResourceManager.GetString("IDS_SELECTSEGMENTDLG_SPEC", Culture);
        public static string IDS_TAGGING_DLG_COLUMNHEADER_TITLE => ResourceManager.GetString("IDS_TAGGING_DLG_COLUMNHEADER_TITLE", Culture);
        public static string IDS_TAGGING_DLG_NOZZLE => ResourceManager.GetString("IDS_TAGGING_DLG_NOZZLE", Culture);
        public static string IDS_TAGGING_ENTER_UNIQUE_TAG_1 => ResourceManager.GetString("IDS_TAGGING_ENTER_UNIQUE_TAG_1", Culture);
        public static string IDS_TAGGING_ENTER_UNIQUE_TAG_4 => ResourceManager.GetString("IDS_TAGGING_ENTER_UNIQUE_TAG_4", Culture);
        public static string IDS_TAGGING_FAILED_TO_LOAD_PROJECT => ResourceManager.GetString("IDS_TAGGING_FAILED_TO_LOAD_PROJECT", Culture);
        public static string IDS_TAGUNIQUENESS_NOZZLE_ERROR => ResourceManager.GetString("IDS_TAGUNIQUENESS_NOZZLE_ERROR", Culture);
        public static string IDS_TITLE_CONVERT => ResourceManager.GetString("IDS_TITLE_CONVERT", Culture);
        public static string IDS_VALUEINCONNECTEDDRAWING => ResourceManager.GetString("IDS_VALUEINCONNECTEDDRAWING", Culture);
        public static string IDS_VIEWCONNECTED_CONNECTED_DRAWING => ResourceManager.GetString("IDS_VIEWCONNECTED_CONNECTED_DRAWING", Culture);
        public static string IDS_VIEWCONNECTED_CURRENT_DRAWING => ResourceManager.GetString("IDS_VIEWCONNECTED_CURRENT_DRAWING", Culture);
        public static string IDS_WHETHER_TO_RUN_DWGCHECKER_AUTOMATICALLY => ResourceManager.GetString("IDS_WHETHER_TO_RUN_DWGCHECKER_AUTOMATICALLY", Culture);
        public static string IDS_ZOOM_PAN_MIDDLE_MOUSE_BUTTON => ResourceManager.GetString("IDS_ZOOM_PAN_MIDDLE_MOUSE_BUTTON", Culture);

        public static Icon Warning => SystemIcons.Warning;
        public static Bitmap Warning_Icon => SystemIcons.Warning.ToBitmap();
        public static Bitmap IDC_CURSOR_PAN => Cursor(false);
        public static Bitmap IDC_CURSOR_ZOOM => Cursor(true);

        /// <summary>A plain 32x32 cursor image: a cross for panning, a magnifier for zooming.</summary>
        private static Bitmap Cursor(bool zoom)
        {
            Bitmap bitmap = new Bitmap(32, 32);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                if (zoom)
                {
                    g.DrawEllipse(Pens.Black, 4, 4, 16, 16);
                    g.DrawLine(Pens.Black, 18, 18, 28, 28);
                }
                else
                {
                    g.DrawLine(Pens.Black, 16, 2, 16, 30);
                    g.DrawLine(Pens.Black, 2, 16, 30, 16);
                }
            }
            return bitmap;
        }
    }
}
