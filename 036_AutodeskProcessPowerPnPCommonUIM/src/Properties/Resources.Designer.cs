using System.Globalization;
using System.Resources;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties
{
    /// <summary>The part's strings (Properties/Resources.resx).</summary>
    public class Resources
    {
        private static ResourceManager s_resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (s_resourceManager == null)
                    s_resourceManager = new ResourceManager("Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources", typeof(Resources).Assembly);
                return s_resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string IDS_3DSIZE_UNASSIGNED => ResourceManager.GetString("IDS_3DSIZE_UNASSIGNED", Culture);
        public static string IDS_3D_SIZE => ResourceManager.GetString("IDS_3D_SIZE", Culture);
        public static string IDS_3D_SIZE_METRIC => ResourceManager.GetString("IDS_3D_SIZE_METRIC", Culture);
        public static string IDS_BTNCANCEL => ResourceManager.GetString("IDS_BTNCANCEL", Culture);
        public static string IDS_BTNHELP => ResourceManager.GetString("IDS_BTNHELP", Culture);
        public static string IDS_BTNOK => ResourceManager.GetString("IDS_BTNOK", Culture);
        public static string IDS_CHECKDWG_ERROR => ResourceManager.GetString("IDS_CHECKDWG_ERROR", Culture);
        public static string IDS_Default_Actuator_Display_Name => ResourceManager.GetString("IDS_Default_Actuator_Display_Name", Culture);
        public static string IDS_FROM_LABEL => ResourceManager.GetString("IDS_FROM_LABEL", Culture);
        public static string IDS_IMPERIAL => ResourceManager.GetString("IDS_IMPERIAL", Culture);
        public static string IDS_LINE_NUMBER => ResourceManager.GetString("IDS_LINE_NUMBER", Culture);
        public static string IDS_METRIC => ResourceManager.GetString("IDS_METRIC", Culture);
        public static string IDS_MULTIUSER_MESSAGE_RETRYSUCCEED => ResourceManager.GetString("IDS_MULTIUSER_MESSAGE_RETRYSUCCEED", Culture);
        public static string IDS_MULTIUSER_TITLE_RETRYSUCCEED => ResourceManager.GetString("IDS_MULTIUSER_TITLE_RETRYSUCCEED", Culture);
        public static string IDS_SELECTSEGMENTDLG_SIZE => ResourceManager.GetString("IDS_SELECTSEGMENTDLG_SIZE", Culture);
        public static string IDS_SELECTSEGMENTDLG_SPEC => ResourceManager.GetString("IDS_SELECTSEGMENTDLG_SPEC", Culture);
        public static string IDS_TAGFIELD_EXHAUSTED_NUMBERS => ResourceManager.GetString("IDS_TAGFIELD_EXHAUSTED_NUMBERS", Culture);
        public static string IDS_TAGGINGDLG_ANNOTATION_CHECKBOX => ResourceManager.GetString("IDS_TAGGINGDLG_ANNOTATION_CHECKBOX", Culture);
        public static string IDS_TAGGINGDLG_BTNASSIGN => ResourceManager.GetString("IDS_TAGGINGDLG_BTNASSIGN", Culture);
        public static string IDS_TAGGINGDLG_CLASS => ResourceManager.GetString("IDS_TAGGINGDLG_CLASS", Culture);
        public static string IDS_TAGGINGDLG_PNPID => ResourceManager.GetString("IDS_TAGGINGDLG_PNPID", Culture);
        public static string IDS_TAGGINGDLG_TAG => ResourceManager.GetString("IDS_TAGGINGDLG_TAG", Culture);
        public static string IDS_TAGGINGDLG_TAGFORMATMISMATCH => ResourceManager.GetString("IDS_TAGGINGDLG_TAGFORMATMISMATCH", Culture);
        public static string IDS_TAGGING_CLICK_BROWSE => ResourceManager.GetString("IDS_TAGGING_CLICK_BROWSE", Culture);
        public static string IDS_TAGGING_DEFINE_TAG => ResourceManager.GetString("IDS_TAGGING_DEFINE_TAG", Culture);
        public static string IDS_TAGGING_ENTER_VALID_CHARACTERS => ResourceManager.GetString("IDS_TAGGING_ENTER_VALID_CHARACTERS", Culture);
        public static string IDS_TAGGING_EXISTING => ResourceManager.GetString("IDS_TAGGING_EXISTING", Culture);
        public static string IDS_TAGGING_EXPRESSION => ResourceManager.GetString("IDS_TAGGING_EXPRESSION", Culture);
        public static string IDS_TAGGING_FAILED_TO_LOAD_PROJECT => ResourceManager.GetString("IDS_TAGGING_FAILED_TO_LOAD_PROJECT", Culture);
        public static string IDS_TAGGING_TAG => ResourceManager.GetString("IDS_TAGGING_TAG", Culture);
        public static string IDS_TAGGING_TAG_UNAVAILABLE => ResourceManager.GetString("IDS_TAGGING_TAG_UNAVAILABLE", Culture);
        public static string IDS_TAGUNIQUENESS_LINENUMBER_BODY => ResourceManager.GetString("IDS_TAGUNIQUENESS_LINENUMBER_BODY", Culture);
        public static string IDS_TAGUNIQUENESS_LINENUMBER_TITLE => ResourceManager.GetString("IDS_TAGUNIQUENESS_LINENUMBER_TITLE", Culture);
        public static string IDS_TAGUNIQUENESS_RADIO1 => ResourceManager.GetString("IDS_TAGUNIQUENESS_RADIO1", Culture);
        public static string IDS_TAGUNIQUENESS_RADIO2 => ResourceManager.GetString("IDS_TAGUNIQUENESS_RADIO2", Culture);
        public static string IDS_TASK_DIALOG_MESSAGE_10 => ResourceManager.GetString("IDS_TASK_DIALOG_MESSAGE_10", Culture);
        public static string IDS_TASK_DIALOG_MESSAGE_4 => ResourceManager.GetString("IDS_TASK_DIALOG_MESSAGE_4", Culture);
        public static string IDS_TASK_DIALOG_MESSAGE_5 => ResourceManager.GetString("IDS_TASK_DIALOG_MESSAGE_5", Culture);
        public static string IDS_TASK_DIALOG_MESSAGE_6 => ResourceManager.GetString("IDS_TASK_DIALOG_MESSAGE_6", Culture);
        public static string IDS_Tooltip_Acquring => ResourceManager.GetString("IDS_Tooltip_Acquring", Culture);
        public static string IDS_Tooltip_Conflict => ResourceManager.GetString("IDS_Tooltip_Conflict", Culture);
        public static string IDS_Tooltip_MultipleSource => ResourceManager.GetString("IDS_Tooltip_MultipleSource", Culture);
        public static string IDS_Tooltip_NoDataSource => ResourceManager.GetString("IDS_Tooltip_NoDataSource", Culture);
        public static string IDS_Tooltip_Overriden => ResourceManager.GetString("IDS_Tooltip_Overriden", Culture);

        // The tag fields' button and menu images, drawn plainly: browse (three dots), acquiring (a link), local (a
        // pencil), automatic value (a star) and next number (a plus).
        public static System.Drawing.Bitmap BrowseTag => Glyph("...");
        public static System.Drawing.Bitmap AcquiringMode_Icon => Glyph("~");
        public static System.Drawing.Bitmap LocalMode_Icon => Glyph("/");
        public static System.Drawing.Bitmap AutoGenerateValue => Glyph("*");
        public static System.Drawing.Bitmap AutoGenerateNumber => Glyph("+");

        private static System.Drawing.Bitmap Glyph(string text)
        {
            var bitmap = new System.Drawing.Bitmap(16, 16);
            using (var g = System.Drawing.Graphics.FromImage(bitmap))
            using (var font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8))
                g.DrawString(text, font, System.Drawing.Brushes.Black, 0, 1);
            return bitmap;
        }
    }
}
