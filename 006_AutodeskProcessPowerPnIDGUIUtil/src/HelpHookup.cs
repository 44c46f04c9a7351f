
/*
 * Holds help topic IDs for output-settings dialogs, in pairs suffixed 2D and 3D, and for two
 * commands.
 */
namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    class HelpHookup
    {
        public const string TOPIC_PNPGUIUTIL_DWFOUPUTSETTINGSDLG_2D = "PIDDWFOutputSettingsDialog";
        public const string TOPIC_PNPGUIUTIL_DWFOUPUTSETTINGSDLG_3D = "PIPDwfoutputsettingsdialog";
        public const string TOPIC_PNPGUIUTIL_PIDDWFOUTPUTSETTINGSSHEETPROP_2D = "PIDDWFOutputSettingsDialogSheetProperties";
        public const string TOPIC_PNPGUIUTIL_PIDDWFOUTPUTSETTINGSSHEETPROP_3D = "PIPDWFOutputSettingsDialogSheetProperties";
        public const string TOPIC_PNPGUIUTIL_PLANTDWGCHECKER_CMD = "PLANTDWGCHECKER";
        public const string TOPIC_PNPGUIUTIL_SLREGROUP_CMD = "SLREGROUP";
        /// <summary>
        /// Passes the topic ID unchanged to Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic.
        /// </summary>
        public static void InvokeHelp(string topicID)
        {
            Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicID);
        }
    }
}
