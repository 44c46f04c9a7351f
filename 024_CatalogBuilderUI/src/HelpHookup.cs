/*
 * Opens help topics by id in the Windows Forms help viewer. The ids used by the catalog builder
 * dialogs are kept as string constants.
 */
using System.Windows.Forms;
using Autodesk.ProcessPower.Common;

namespace CatalogBuilderUI
{
    internal class HelpHookup
    {
        public const string P3D_TOPIC_ID_G2_DEFAULT = "catalogbuilder";
        public const string P3D_TOPIC_ID_G2_TEMPLATEDIALOG = "createcatalogtemplatedialog";
        public const string P3D_TOPIC_ID_G2_GLOBALSETTING = "catalogbuildersettingsdialog";
        public const string P3D_TOPIC_ID_G2_ADVANCEDSETTING = "catalogbuilderadvanceddefaultsettingsdialog";
        public const string P3D_TOPIC_ID_G2_GROUPLISTVIEW = "catalogbuildergrouplistview";
        public const string P3D_TOPIC_ID_G2_GROUPTILEVIEW = "catalogbuildergrouptileview";
        public const string P3D_TOPIC_ID_G2_PARTFAMILYVIEW = "catalogbuilderpartfamilyview";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_EDITLONGDESCRIPTIONSTYLESDIALOG = "EditLongDescriptionStylesDialog";
        public const string P3D_TOPIC_ID_SPEC_BUILD_CATALOG_DIALOG_BOX = "buildcatalogdialog";
        public const string P3D_TOPIC_ID_G2_CUSTOMBLOCKHELP = "plantpartconvert";
        public const string P3D_TOPIC_ID_G2_CUSTOMPYTHONHELP = "plantregistercustomscript";

        /// <summary>
        /// A null id does nothing. Otherwise RegUtils.GetWBHUrl turns the id into the address
        /// passed to Help.ShowHelp, with no parent control.
        /// </summary>
        public static void InvokeHelp(string topicID)
        {
            if (topicID == null)
                return;
            Help.ShowHelp(null, RegUtils.GetWBHUrl(topicID));
        }
    }
}
