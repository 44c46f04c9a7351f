/*
 * Maps the editor's windows, dialogs and dialog tabs to help topic identifiers and opens help for
 * one of them. Each constant holds the topic string that a caller passes to InvokeHelp, which
 * turns it into a help location through RegUtils.GetWBHUrl and shows it with the Windows Forms
 * Help class. The class keeps no state, and only the string values matter, because no constant
 * name is looked at when help is opened.
 */
using Autodesk.ProcessPower.Common;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    internal class HelpHookup
    {
        /// <summary>
        /// Topic identifiers for the main editor windows and the catalog browser. The value, not
        /// the constant name, reaches the help lookup, so renaming a constant changes nothing while
        /// editing its string changes which topic opens.
        /// </summary>
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_SPECSANDCATALOGSEDITOR = "SpecsAndCatalogsEditor";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_SPECEDITOR = "SpecEditor";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_BRANCHTABLEEDITOR = "BranchTableEditor";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_CATALOGEDITOR = "CatalogEditor";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_CATALOGBROWSER = "CatalogBrowser";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_ADDCOMPONENTADVANCEDEDITINGTABLE = "AddComponentAdvancedEditingTable";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_CATALOGEDITORPARTGEOMETRY = "CatalogEditorPartGeometry";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_CATALOGCONNECTIONPORTS = "CatalogConnectionPorts";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_CATALOGEDITORSIZES = "CatalogEditorSizes";
        /// <summary>
        /// Topic identifiers for the creation, copy and editing dialogs. A name and its value can
        /// differ in wording, as with the valve operator and wall thickness mapping entries, so
        /// match topics by value.
        /// </summary>
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_CREATESPECDIALOG = "CreateSpecDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_CREATESPECFROMEXISTINGDIALOG = "CreateSpecFromExistingDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_CREATECATALOGFROMEXISTINGDIALOG = "CreateCatalogFromExistingDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_DUPLICATEPARTFAMILYDIALOG = "DuplicatePartFamilyDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_EDITPARTSDIALOGPARTLISTDIALOG = "EditPartsDialogPartListDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_EDITPARTSDIALOGEDITPROPERTIESDIALOG = "EditPartsDialogEditPropertiesDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_EXPORTDATADIALOG = "SpecsAndCatalogsExportDataDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_PARTUSEPRIORITYDIALOG = "PartUsePriorityDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_SPECEDITORLAYOUTANDSETTINGSDIALOG = "SpecEditorLayoutAndSettingsDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_RESOLVEEXCELIMPORTCHANGESDIALOG = "ResolveExcelImportChangesDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_BRANCHTABLESETUPDIALOG = "BranchTableSetupDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_SELECTBRANCHLISTDIALOG = "SelectBranchListDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_ADDPARTSTOSPECDIALOG = "AddPartsToSpecDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_MODIFYCATALOGPROPERTIESDIALOG = "ModifyCatalogPropertiesDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_ASSIGNVALVEOPERTATORS = "AssignValveOperatorsDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_ASSIGNWALLMAPPING = "AssignDINWallThicknessMappingDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_EDITWALLMAPPING = "EditDINWallThicknessMappingTableDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_SELECTBRANCHCONNECTIONDIALOG = "SelectBranchConnectionDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_EXPANDGROUPDIALOG = "ExpandGroupDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_EDITSPECDESCRIPTIONDIALOG = "EditSpecDescriptionDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_ADDNOTESTOGROUPDIALOG = "AddNotesToGroupDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_SELECTBLOCKDEFINITIONDIALOG = "SelectBlockDefinitionDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_GENERATESIZERANGEDIALOG = "GenerateSizeRangeDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_VALVEOPERATORMAPPINGDIALOG = "ValveOperatorMappingDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_FILTERSIZERANGEDIALOG = "FilterSizeRangeDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_SPECOVERRIDESDIALOG = "SpecOverridesDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_CREATENEWP3DPARAMETRICGRAPHICS = "AddComponentPlant3DParametricGraphics";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_CREATENEWCUSTOMPARAMETRICGRAPHICS = "AddComponentCustomGraphics";
        /// <summary>
        /// Topic identifiers for the tabs of the class mapping dialog used when migrating specs
        /// from another source, three tab topics per source. For the CADWorx source, the constant
        /// named for the equivalent conversion tab holds the property translation tab topic.
        /// </summary>
        public const string P3D_TOPIC_ID_SPEC_MIGRATION_AUTOPLANTTOP3DMAPPINGDLGCLASSMAPPINGTAB = "AutoPlantToPlant3DClassMappingDialogClassMappingTab";
        public const string P3D_TOPIC_ID_SPEC_MIGRATION_AUTOPLANTTOP3DMAPPINGDLGGEOMAPPINGTAB = "AutoPlantToPlant3DClassMappingDialogGeometryMappingTab";
        public const string P3D_TOPIC_ID_SPEC_MIGRATION_AUTOPLANTTOP3DMAPPINGDLGEQUIVALENTCONVERSIONTAB = "AutoPlantToPlant3DClassMappingDialogEquivalentConversionTab";
        public const string P3D_TOPIC_ID_SPEC_MIGRATION_CADWORXTOP3DMAPPINGDLGCLASSMAPPINGTAB = "CADWorxToPlant3DClassMappingDialogClassMappingTab";
        public const string P3D_TOPIC_ID_SPEC_MIGRATION_CADWORXTOP3DMAPPINGDLGGEOMAPPINGTAB = "CADWorxToPlant3DClassMappingDialogGeometryMappingTab";
        public const string P3D_TOPIC_ID_SPEC_MIGRATION_CADWORXTOP3DMAPPINGDLGEQUIVALENTCONVERSIONTAB = "CADWorxToPlant3DClassMappingDialogPropertyTranslationTab";

        /// <summary>
        /// The constants named EXTERNAL hold topics that begin with CSV, so the external source's
        /// mapping tabs resolve to those CSV topic strings.
        /// </summary>
        public const string P3D_TOPIC_ID_SPEC_MIGRATION_EXTERNALTOP3DMAPPINGDLGCLASSMAPPINGTAB = "CSVToPlant3DClassMappingDialogClassMappingTab";
        public const string P3D_TOPIC_ID_SPEC_MIGRATION_EXTERNALTOP3DMAPPINGDLGGEOMAPPINGTAB = "CSVToPlant3DClassMappingDialogGeometryMappingTab  ";
        public const string P3D_TOPIC_ID_SPEC_MIGRATION_EXTERNALTOP3DMAPPINGDLGEQUIVALENTCONVERSIONTAB = "CSVToPlant3DClassMappingDialogPropertyTranslationTab";

        /// <summary>
        /// Topic identifiers for batch and conversion dialogs. The constant named for AutoPlant
        /// conversion holds the external conversion topic, while the one named EXTERNAL holds the
        /// topic that ends in CSV.
        /// </summary>
        public const string P3D_TOPIC_ID_SPEC_CATALOG_BATCHASSIGNLONGDESCRIPTIONSTYLES = "BatchAssignLongDescriptionStyles";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_CONVERTAUTOPLANTSPECSANDCATALOGSDIALOG = "ConvertExternalSpecsAndCatalogsDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_CONVERTCADWORXSPECSANDCATALOGSDIALOG = "ConvertCadworxSpecsDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_CONVERTEXTERNALSPECSANDCATALOGSDIALOG = "ConvertExternalSpecsAndCatalogsDialogCSV";
        /// <summary>
        /// Topic identifiers for adding and editing standard bolt length mappings.
        /// </summary>
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_ADDSTANDARDBOLTLENGTHMAPPING = "StandardBoltLengthMappingAddDialog";
        public const string P3D_TOPIC_ID_SPEC_CATALOG_UI_EDITSTANDARDBOLTLENGTHMAPPING = "StandardBoltLengthMappingEditDialog";
        /// <summary>
        /// Unlike the others, this value is a single upper-case word rather than a dialog name.
        /// </summary>
        public const string P3D_TOPIC_ID_SPEC_CATALOG_BLOCKBASEDCOMPONENT = "PLANTPARTCONVERT";

        /// <summary> 
        /// This method is invoked when [F1] help is called up 
        /// </summary> 
        public static void InvokeHelp(string topicID)
        {
            // A null topic shows nothing and returns at once; an empty string is not filtered here
            // and goes on to the lookup.
            if (topicID == null) return;

            // Help.ShowHelp receives no parent control and the string that RegUtils.GetWBHUrl
            // builds for the topic; the Windows Forms help system opens whatever that string
            // names.
            Help.ShowHelp(null, RegUtils.GetWBHUrl(topicID));      
        }
    }
}
