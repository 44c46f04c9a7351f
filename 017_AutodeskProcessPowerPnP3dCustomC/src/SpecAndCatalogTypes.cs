namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    // The spec and catalog editors' event kinds, row kinds and filter keys (this library's own types; the
    // enums hold the members the callers name).

    public delegate void SpecAndCatalog_EventHandler(object sender, SpecAndCatalog_EventArgs e);

    public enum SnCEventType
    {
        eEventProgress,
        eCatalogListSelectionChanged_CatalogListView,
        AddToSpecCM_CatalogListView,
        RemoveFromCatalogCM_CatalogListView,
        DuplicateComponentCM_CatalogListView,
        eFiltersReset_CommonFilters,
        eReomveCatalogListView_CatalogEditorV2,
        eUpdateCatalogListView_CatalogEditorV2,
        eUpdateCatalogListView_DragFlag_SwitchWorkspace,
        eUpdateColumnFilterSource_CatalogEditorV2,
        eIsSpecEditor_MainUIV2,
        FolderChange,
        SheetDoubleClicked,
        OnDataGridDoubleClickEvent,
        OnDataGridSelectionChangedEvent,
    }

    /// <summary>
    /// Kind of a spec sheet or catalog row; HelperUtils.GetSpecialRowString names each.
    /// </summary>
    public enum SpecialRowType
    {
        eNone,
        eNormalRow,
        eFileDetails,
        eConversionError,
        eClassSeperator,
        eEmptySeperator,
        eTypeSeperator,
        eHeader,
        eNotes,
        eInvalidFilters,
        Regular,
        Tee,
        Branch,
        Xunion,
    }

    /// <summary>
    /// What was edited in a branch table cell (BranchTableCellEditedData).
    /// </summary>
    public enum BranchTableCellEditedType
    {
        Text,
        BranchText,
        MultiBranchText,
        RemoveSymbol,
    }

    /// <summary>
    /// The keys of a FilterData dictionary.
    /// </summary>
    public enum FilterType
    {
        PartCategory,
        Class,
        PartFamilyId,
        BeginSize,
        EndSize,
    }

    /// <summary>
    /// The catalog list view's filter button: Default (no filter), Active (filter shown), Actived (filter applied).
    /// </summary>
    public enum FilterButtonStatus
    {
        Default,
        Active,
        Actived,
    }
}

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Which spec viewer list a column belongs to (Helper_SpecViewer keeps a column cache for each).
    /// </summary>
    public enum SpecPart
    {
        SpecFamilyList,
        SpecSizeList,
    }
}
