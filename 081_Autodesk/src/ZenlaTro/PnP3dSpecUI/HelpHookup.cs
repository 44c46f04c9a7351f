/*
 * Holds help topic identifiers for the spec UI dialogs and commands and forwards a chosen topic to
 * the shared ProcessPower help hookup. DimensionUpdateForm uses the dimensional spec update topic,
 * and the command topic strings match the help topics named in the CommandMethod attributes.
 */
namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    class HelpHookup
    {
        public const string PNP3D_TOPIC_ID_SPECUI_PLANTSPECVIEWER_ESW = "plantspecviewer";
        public const string PNP3D_TOPIC_ID_SPECUI_PLANTSPECVIEWER_CMD = "specviewer";
        public const string PNP3D_TOPIC_ID_SPECUI_DIMENSIONALSPECUPDATEDIALOG = "DimensionalSpecUpdateDialog";
        public const string PNP3D_TOPIC_ID_SPECUI_PARTPLACEMENTDIALOG = "PartPlacementDialog";                
        public const string PNP3D_TOPIC_ID_SPECUI_PLANTMODIFYSHAREDCONTENTFOLDER = "PlantModifySharedContentFolder";
        public const string PNP3D_TOPIC_ID_SPECUI_PLANTMODIFYSHAREDCONTENTFOLDER_CMD = "PlantModifySharedContentFolderCmd";                
        public const string PNP3D_TOPIC_ID_DYNAMIC_TP_CMD = "PlantDynamicToolPalette";
        /// <summary>
        /// Passes the topic id unchanged to Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic.
        /// </summary>
        public static void InvokeHelp(string topicID)
        {
            Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicID);
        }
    }
}
