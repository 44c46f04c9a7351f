/*
 * Collects the help topic identifiers for the ortho drawing commands and dialogs as string
 * constants, and forwards one of them to the shared Autodesk.ProcessPower help service. The class
 * holds no state, and callers pass one of these constants to InvokeHelp.
 */
using Autodesk.ProcessPower;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    class HelpHookup
    {
        /// <summary>
        /// Topic identifiers for the ortho view commands. Each value is passed on exactly as
        /// written, including its mixed casing.
        /// </summary>
        public const string HELP_TOPIC_ID_PLANTORTHOCREATE = "PlantOrthoCreate";
        public const string HELP_TOPIC_ID_PLANTORTHOVALIDVIEW = "PLANTORTHOVALIDATEVIEW";
        public const string HELP_TOPIC_ID_PLANTORTHOADJACENT = "plantorthoadjacent";
        public const string HELP_TOPIC_ID_PLANTORTHOANNOTATE = "PlantOrthoAnnotate";
        public const string HELP_TOPIC_ID_PLANTORTHODELETE = "plantorthodelete";
        public const string HELP_TOPIC_ID_PLANTORTHOEDIT = "plantorthoedit";
        public const string HELP_TOPIC_ID_PLANTORTHOLOCATE = "plantortholocate";
        public const string HELP_TOPIC_ID_PLANTORTHOUPDATE = "plantorthoupdate";
        public const string HELP_TOPIC_ID_PLANTORTHOUPDATEANNOTATION = "PlantOrthoUpdateAnnotation";

        /// <summary>
        /// Topic identifiers for the dialogs that the ortho commands open.
        /// </summary>
        public const string HELP_TOPIC_ID_SELECTREFERENCEMODELSDIALOG = "SelectReferenceModelsDialog";
        public const string HELP_TOPIC_ID_SELECTORTHOGRAPHICVIEWDIALOG = "SelectOrthographicViewDialog";
        public const string HELP_TOPIC_ID_CREATEANADJACENTVIEWDIALOG = "CreateAdjacentViewDialog";
        public const string HELP_TOPIC_ID_SELECTORTHOVIEWSCALEDIALOG = "SelectOrthoViewScaleDialog";
        public const string HELP_TOPIC_ID_LOADVIEWDIALOG = "LoadViewDialog";
        public const string HELP_TOPIC_ID_SAVEVIEWDIALOG = "SaveViewDialog";
        public const string HELP_TOPIC_ID_SELECTORTHOGRAPHICDRAWINGDIALOG = "SelectOrthographicDrawingDialog";

        /// <summary>
        /// Topic identifiers for the further ortho commands, such as jogs, hidden lines, pipe
        /// display, bills of materials and recovery.
        /// </summary>
        public const string HELP_TOPIC_ID_PLANTORTHOADDJOG = "PlantOrthoAddJog";
        public const string HELP_TOPIC_ID_PLANTORTHOHIDDENLINEMODE = "PlantOrthoHiddenLineMode";
        public const string HELP_TOPIC_ID_PLANTORTHOPIPEGAP = "PlantOrthoPipeGap";
        public const string HELP_TOPIC_ID_PLANTORTHOPIPEINSULATION = "PlantOrthoPipeInsulation";
        public const string HELP_TOPIC_ID_PLANTORTHOPAPERCHECK = "PlantOrthoPaperCheck";
        public const string HELP_TOPIC_ID_PLANTORTHOPLACEBOM = "PlantOrthoPlaceBOM";
        public const string HELP_TOPIC_ID_PLANTORTHOUPDATEBOM = "PlantOrthoUPDATEBOM";
        public const string HELP_TOPIC_ID_PLANTORTHOPLACEBOMTEMPLATE = "PlantOrthoPlaceBOMTemplate";
        public const string HELP_TOPIC_ID_PLANTORTHOANNOTATEBOM = "PlantOrthoAnnotateBOM";
        public const string HELP_TOPIC_ID_PLANTORTHODELETEBOMSETTINGS = "PlantOrthoDeleteBOMSettings";
        public const string HELP_TOPIC_ID_PLANTORTHOSINGLELINEPIPING = "PlantOrthoSingleLinePiping";
        public const string HELP_TOPIC_ID_PLANTORTHORECOVER = "PlantOrthoRecover";

        /// <summary>
        /// Does no lookup or checking of its own and hands the identifier straight to the shared
        /// help service.
        /// </summary>
        public static void InvokeHelp(string topicID)
        {
            // The namespace must be written out in full here. Inside this class, an unqualified
            // HelpHookup would resolve to this class itself, which has no InvokeHelpTopic member.
            Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicID);
        }
    }
}
