/*
 * Maps plant command names to help topic identifiers and passes a topic identifier to the host's
 * help topic lookup.
 */
#pragma warning disable IDE1006

using Autodesk.AutoCAD.ApplicationServices;


namespace Autodesk.ProcessPower.PnP3dCOGUI
{
    class COGCommandHelpHookup
    {
        public const string TOPIC_PNP3DCOGUI_PLANTSNAPSHOTCOG_CMD  = "PLANTSNAPSHOTCOG";
        public const string TOPIC_PNPEDCOGUI_PLANTCREATEREPORT_CMD = "PLANTCREATEREPORT";

        public static void InvokeHelp(string topicID)
        {
            HelpHookup.InvokeHelpTopic(topicID);
        }
    }
}

#pragma warning restore IDE1006
