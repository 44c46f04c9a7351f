/*
 * Holds the help topic ids for the pipe support commands and the add dialog's button. InvokeHelp
 * passes a topic id straight to the shared help hookup.
 */
using HH = Autodesk.ProcessPower.HelpHookup;
namespace Autodesk.ProcessPower.PnP3dPipeSupportsUI
{
    class HelpHookup
    {
        public const string PnP3D_TOPIC_ID_PLANTPIPESUPPORTADD_BTN = "CreatePipeSupportsDialog";
        public const string PnP3D_TOPIC_ID_PLANTPIPESUPPORTADD = "PlantPipeSupportAdd";
        public const string PNP3D_TOPIC_ID_PLANTPIPESUPPORTATTACH = "PlantPipeSupportAttach";
        public const string PNP3D_TOPIC_ID_PLANTPIPESUPPORTDETACH = "PlantPipeSupportDetach";
        public const string PNP3D_TOPIC_ID_PLANTPIPESUPPORTCONVERT = "PlantPipeSupportConvert";

        public static void InvokeHelp(string topicID)
        {
            HH.InvokeHelpTopic(topicID);
        }
    }
}
