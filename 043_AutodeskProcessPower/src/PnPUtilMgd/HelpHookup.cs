/*
 * Holds the help topic ID for the workspace-switching dialog and passes any topic ID to the
 * ProcessPower help hookup, so code in this namespace can open a help topic.
 */
namespace Autodesk.ProcessPower.PnPUtilMgd
{
    using System;

    internal class HelpHookup
    {
        /// <summary>
        /// HELP_TOPIC_ID_MANAGEAUTOMATEDWORKSPACESWITCHINGDIALOG
        /// </summary>
        public const String HELP_TOPIC_ID_MANAGEAUTOMATEDWORKSPACESWITCHINGDIALOG =
            "ManageAutomatedWorkspaceSwitchingDialog";

        public static void InvokeHelp(string topicID)
        {
            Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicID);
        }
    }
}
