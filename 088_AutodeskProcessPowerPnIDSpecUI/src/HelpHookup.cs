/*
 * Holds help topic IDs for the spec update check UI, and forwards a topic ID to the shared
 * ProcessPower help routine so callers here have one internal entry point.
 */
namespace Autodesk.ProcessPower.PnIDSpecUI
{
    using System.Xml.XPath;
    using Autodesk.ProcessPower;

    internal class HelpHookup
    {
        ///
        /// SpecUI Topics
        ///

        public const string PNP3D_TOPIC_ID_SPECUI_PLANTSPECUPDATECHECK = "plantspecupdatecheck";
        public const string PNP3D_TOPIC_ID_SPECUI_SPECUPDATESETTINGSDIALOG = "SpecUpdateCheckDialog";
        public const string PNP3D_TOPIC_ID_SPECUI_PLANTSPECNOTIFY = "PLANTSPECNOTIFY";
        public const string PNP3D_TOPIC_ID_SPECUI_PLANTSPECNOTIFYTIME = "PLANTSPECNOTIFYTIME";

        /// <summary>
        /// Passes the ID through unchanged; the constants above are the values meant to be passed.
        /// </summary>
        public static void InvokeHelp(string topicID)
        {
            Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicID);
        }
    }
}
