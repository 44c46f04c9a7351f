namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public enum CatalogTabType
    {
        eFamily = 0,
        // The part families tab, as CatalogPropsV2 names it.
        ePart = eFamily,
        eSize = 1,
        PartFamiliesGroup
    }

    public enum CatalogViewUpdateActionType
    {
        Add = 0,
        Remove = 1
    }

    public enum CreateCatalogFrom
    {
        eEmpty = 0,
        eFromCatalog = 1,
        eFromSpec = 2
    }

    public enum ExportType
    {
        eSpecAndBranchTable = 0,
        eFullSpec = 1,
        eCurrentCatalogFilter = 2,
        eFullCatalog = 3
    }

    public enum FamilyType
    {
        /// <summary>
        /// The value -1 keeps "no family" apart from the real kinds, which start at 0.
        /// </summary>
        eNone = -1,
        eBlockBased = 0,                          // represents block
        eP3dParametric = 1,                       // represents parametric                    
        eRouting
    }
    

    public enum NewCompGeometryType
    {
        ePlant3DParametric = 0,
        eCustomGeometry = 1
    }

    public enum PartFamilyMultiSelectType
    {
        eNone = 0,
        eSameClassSameGeoName = 1,
        eSameClassDiffGeoName = 2,
        eDiffClassDiffGeoName = 3,
        eSameGeoNameDiffSize,
        // No families of several kinds selected, as the main window reads it (PartFamilyType.Unknown).
        Unknown = eNone
    }

    public enum SelectMode
    {
        eNone = 0,
        eFamily = 1,
        eGroup = 2
    }

    /// <summary>
    /// The buttons of a task dialog with two options (017's TaskDialog.Show returns 1001 + the option's index):
    /// ButtonOk the first option, ButtonId1 the second.
    /// </summary>
    public enum ButtonType
    {
        ButtonOk = 1001,
        ButtonId1 = 1002
    }

    public enum SnCTabType
    {
        eNone = 0,
        eSpecEditor = 1,
        eBranchTableEditor = 2,
        eCatalogEditor = 3
    }

    /// <summary>
    /// There are no explicit values, so members number from 0 in declaration order. Reordering them
    /// changes their integer values.
    /// </summary>
    public enum SpecMigration_ConversionDialog_UseCase
    {
        eImportFromMDB,
        eImportFromCSV,
        eImportFromTxt,
    }

    /// <summary>
    /// Only nNone is fixed at 0. The later members take 1 through 4 in declaration order.
    /// </summary>
    public enum eSizeComponentPropType
    {
        nNone = 0,
        nPortType,
        nParameterType,
        nSizeComponent,
        nOther
    }
}
