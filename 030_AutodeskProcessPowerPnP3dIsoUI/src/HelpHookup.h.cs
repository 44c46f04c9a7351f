/*
 * Collects help topic identifiers for the isometric creation, PCF and slope dialogs as string
 * constants, and forwards a chosen identifier to the help routine in Autodesk.ProcessPower.
 */
using Autodesk.ProcessPower;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    class HelpHookup
    {
        public const string PnP3d_TOPIC_ID_ISO_CREATEQUICKISODLG = "CreateQuickIso";
        public const string PnP3d_TOPIC_ID_ISO_CREATEQUICKISODLG_LINENUMBER = "CreateQuickIsoLineNumberDialog";
        public const string PnP3d_TOPIC_ID_ISO_CREATEPRODUCTIONISODLG = "CreateProductionIsoDialog";
        public const string PnP3d_TOPIC_ID_ISO_ADVANCEDOPTIONSDLG = "AdvancedIsoCreationOptionsDialog";
        public const string PnP3d_TOPIC_ID_ISO_CREATEISOFROMPCFDLG = "CreateIsoFromPcfDialog";
        public const string PNP3D_TOPIC_ID_ISO_ISOMETRICDETAILSDLG = "IsometricDetailsDialog";
        public const string PNP3D_TOPIC_ID_ISO_EXPORTPCFDLG = "EXPORTPCFDIALOG";

        public const string PNP3D_TOPIC_ID_SLOPEUI_CREATEISOTYPE_DLG = "CreateIsoTypeDialog";
        public const string PNP3D_TOPIC_ID_SLOPEUI_CREATEISOMESSAGE_DLG = "CreateIsoMessageDialog";
        public const string PNP3D_TOPIC_ID_SLOPEUI_CREATEISOINFORMATION_DLG = "CreateIsoInformationDialog";
        public const string PNP3D_TOPIC_ID_SLOPEUI_CONVERTSPLITPOINTS_DLG = "ConvertSplitPointsDialog";
  

        public static void InvokeHelp(string topicID)
        {
            // The global:: prefix makes the call reach the Autodesk.ProcessPower HelpHookup rather
            // than this class of the same name; InvokeHelp adds nothing but the forwarding.
            global::Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicID);
        }
    }
}
