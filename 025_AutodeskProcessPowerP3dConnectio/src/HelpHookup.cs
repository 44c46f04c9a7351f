/*
 * Holds help topic identifiers and forwards a topic to the ProcessPower help hook, named in full
 * so the call does not resolve to this same-named class.
 */
namespace Autodesk.ProcessPower.P3dConnectionManagerUI
{
    class HelpHookup
    {
        public const string PnP3D_TOPIC_ID_PLANT_END_CODES            = "plantendcodes";
        public const string PnP3D_TOPIC_ID_MANAGE_END_CODES_DLG       = "ManageEndcodesDialog";
        public const string PnP3D_TOPIC_ID_ADD_END_CODES_DLG          = "AddEndcodeDialog";

        public static void InvokeHelp( string topicID )
        {
            Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicID );
        }
    }
}
