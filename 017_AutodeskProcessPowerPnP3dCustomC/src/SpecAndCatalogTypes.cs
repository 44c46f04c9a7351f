/*
 * Plain enums that the spec and catalog editors pass between each other. SnCEventType is the kind
 * carried by a SpecAndCatalog_EventArgs sent through the SnC manager, and SpecialRowType marks a
 * SpecSheetEditorRow's kind. The rest name cell edits, filter keys, button states and spec viewer
 * lists. A member without an explicit value is numbered one past the member before it, and several
 * members are second names for an earlier value, so two names can compare equal.
 */
namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    // The spec and catalog editors' event kinds, row kinds and filter keys (this library's own types; the
    // enums hold the members the callers name).

    public delegate void SpecAndCatalog_EventHandler(object sender, SpecAndCatalog_EventArgs e);

    /// <summary>
    /// Values run from 0 in declaration order (eEventProgress 0, OnDataGridSelectionChangedEvent
    /// 14, AcceptChange 15), so inserting a member renumbers every later one.
    /// </summary>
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
        /// <summary>
        /// eIsSpecEditor_MainUIV2 and eIsMainUISpecEditor below are separate values; a handler
        /// matching one does not see the other.
        /// </summary>
        eIsSpecEditor_MainUIV2,
        FolderChange,
        SheetDoubleClicked,
        /// <summary>
        /// SpecListView raises this on a double click, and OnDataGridSelectionChangedEvent on a
        /// selection change, through its SnC manager.
        /// </summary>
        OnDataGridDoubleClickEvent,
        OnDataGridSelectionChangedEvent,
        // Event kinds the spec and catalog editor (018) raises and handles.
        AcceptChange,
        AddPartFamilyPreviewImageToFileReference,
        AssignActuator,
        BDEdit,
        BackupCatalog,
        BranchTableEditeCell,
        Branch_cell_value_changed,
        Branch_symbol_row_added,
        Branch_symbol_row_changed,
        Branch_symbol_row_deleted,
        CATALOG_MODIFIED,
        CatalogClosed,
        CatalogDeleteComponents,
        CatalogDuplicateComponent,
        CatalogListClear,
        CatalogPartFamilyUpdated,
        CatalogRefreshPartListCache,
        CatalogSelect,
        CatalogTabGroupEdited,
        CatalogTreeRefreshPropById,
        CatalogTreeSelectPartFamilies,
        Catalog_SavePartFamily,
        CircularCopySize,
        CircularPasteComponents,
        CircularPasteSize,
        GiveFocustoContentControl,
        ImgEdit_NoCatalogCopy,
        ImgEdit_NoSpecCopy,
        ImgEdit_PartSize,
        ImgEdit_Repreview,
        InsertBranchSymbolRows,
        LayoutAndSettings,
        MSOurRefresh,
        MultiBranchBaseCellChanged,
        NewCatalogPartsListItemActivated,
        OnRightClickInWelcomeScreenMainWindow_Catalog_NewFromExisting,
        OnRightClickInWelcomeScreenMainWindow_Catalog_Open,
        OnRightClickInWelcomeScreenMainWindow_Content,
        OnRightClickInWelcomeScreenMainWindow_Help,
        OnRightClickInWelcomeScreenMainWindow_RecentFile,
        OnRightClickInWelcomeScreenMainWindow_Sample,
        OnRightClickInWelcomeScreenMainWindow_Spec_New,
        OnRightClickInWelcomeScreenMainWindow_Spec_NewFromExisting,
        OnRightClickInWelcomeScreenMainWindow_Spec_OpenExisting,
        P3dDeleteWithTool,
        PFCreateDup,
        PFDelete,
        PFDuplicateComponent,
        PartFamilyWrapperUpdated,
        Part_ImgSize,
        REBuildCatalogBrowserTreeNode,
        RULES_CHANGED,
        RefreshCatalogPartFamily,
        RefreshPartFamilyChanged,
        RefreshPartsPreview,
        RefreshSearchDialog,
        RefreshSpecAndBranch,
        RefreshSpecGrid,
        RefreshSpecWindow,
        RefreshTreeProp,
        RemovedPartsAction,
        ReplacedPartAction,
        SaveBranchSymbolRows,
        /// <summary>
        /// SaveSpec, SaveSpecForcefully, eSave and eSaveSpec are four distinct values, not aliases.
        /// </summary>
        SaveSpec,
        SaveSpecForcefully,
        SpecCommandLaunched,
        SpecEditorCreateNewSpec,
        SpecEditorLayoutAndSettings,
        SpecEditorSettingsChanged,
        SpecSelect,
        Spec_SavePartFamily,
        ValidateAndRefreshMapProp,
        beginEdit,
        eAddCatalog,
        eAddNotesToGroup,
        eAddPartsToSpec,
        eAddToSpec,
        eAliasChange,
        eAliasReset,
        eCatModified,
        eCatalogChanged,
        eCatalogCleared,
        eCatalogNameModified,
        eCatalogShowCatalogWS,
        eCatalogShowSpec,
        eCatalogShowSpecWS,
        eCheckForCatalogUpdates,
        eCloseFile,
        eColumnFilterSourceUpdate,
        eCreateNewCatalogWizardWS,
        eCreateNewSpecFile,
        eCreateNewSpecFileWS,
        eCreateNewSpecWizardWS,
        eDoesPartSizeSpecRequireLongDescStyle,
        eDoesPipeSpecHaveValveOperators,
        eDoesPipeSpecRequireLongDescStyle,
        eDuplicatePartFamily,
        eEnableDisableSearchControls,
        eHelpWS,
        eHideTitle,
        eIHSWS,
        eIsMainUISpecEditor,
        eJumpToCatalog,
        eMoveCategoryDown,
        eMoveCategoryUp,
        eMoveClassDown,
        eMoveClassUp,
        eOpenCatalogEditorMenuRequest,
        eOpenEditDlgMenuRequest,
        eOpenLDStylesDialog,
        eOpenSpecSizeLDStylesDialog,
        ePartListRowDblClkOpenEditDlg,
        ePartListSelectionChanged,
        ePartsRepositoryModified,
        ePropertyEditorKeyDown,
        eReBuildLongDescription,
        eRedefinePartFamilyOrSize,
        eRefreshCatalogEditor,
        eRemoveCatalog,
        eRemoveNotesFromGroup,
        eRemovePartsFromSpec,
        eRetrieveEditPartPriorityInfo,
        eSave,
        eSaveSpec,
        eSetProgress,
        eShowCatalogs,
        eShowCatalogsWS,
        eShowSetup,
        eSpecEditor_EditValveOperators,
        eSpecEditor_ShowPartInCatalog,
        eSpecListViewDoubleClick,
        eSpecOpenRecentWS,
        eSpecSaved,
        eSpecSelectionChangedFromSpecTree,
        eSwitchCatalog,
        eSwitchCatalogView,
        eUseAsBranchSymbol,
        /// <summary>
        /// eViewTitle is the last member, so a member added after it leaves every existing value
        /// unchanged.
        /// </summary>
        eViewTitle
    }

    /// <summary>
    /// Kind of a spec sheet or catalog row; HelperUtils.GetSpecialRowString names each.
    /// </summary>
    public enum SpecialRowType
    {
        /// <summary>
        /// Numbered 0 through 13 in order, from eNone to Xunion.
        /// </summary>
        eNone,
        eNormalRow,
        eFileDetails,
        eConversionError,
        /// <summary>
        /// These spellings hold the numbers 4 and 5; eClassSeparator and eEmptySeparator below are
        /// the same values under other spellings.
        /// </summary>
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
        // The names 018 reads (the separators and file details under their other spellings).
        eClassSeparator = eClassSeperator,
        eEmptySeparator = eEmptySeperator,
        ePartFileDetail = eFileDetails,
        NORMAL = eNormalRow,
        /// <summary>
        /// The explicit value is needed: following NORMAL (1), ePart would otherwise be 2 and equal
        /// eFileDetails. MODIFIED through eClassSeparatorNotControlled follow as 101 to 104.
        /// </summary>
        ePart = 100,
        MODIFIED,
        GasketSpecialRow,
        eBlockBasedRow,
        /// <summary>
        /// eClassSeparatorNotControlled (104) differs from eClassSeperator (4);
        /// SpecListView.GetClassSeperatorRowForPartRow matches only the latter.
        /// </summary>
        eClassSeparatorNotControlled
    }

    /// <summary>
    /// What was edited in a branch table cell (BranchTableCellEditedData).
    /// </summary>
    public enum BranchTableCellEditedType
    {
        /// <summary>
        /// Values 0 to 6 in order; ResolveUnavailableText (5) and ResoveUnavailable (6) are
        /// different values.
        /// </summary>
        Text,
        BranchText,
        MultiBranchText,
        RemoveSymbol,
        BranchTableSetupBranchCellText,
        ResolveUnavailableText,
        ResoveUnavailable
    }

    /// <summary>
    /// The keys of a FilterData dictionary.
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// As dictionary keys the members compare by value, and no two names here share a value, so
        /// each key is its own entry.
        /// </summary>
        PartCategory,
        Class,
        PartFamilyId,
        BeginSize,
        EndSize,
        // Filter keys 018 sets.
        Actuator,
        AllSize,
        BodyType,
        EndType,
        Face,
        IgnoreSizes,
        NormalSizeFrom,
        NormalSizeTo,
        PartfamilyGUIDList,
        PortBeginSize,
        PortEndSize,
        PressureClass,
        ReducedSizeFrom,
        ReducedSizeTo,
        SizeRangeEnd,
        SizeRangeStart
    }

    /// <summary>
    /// The catalog list view's filter button: Default (no filter), Active (filter shown), Actived (filter applied).
    /// </summary>
    public enum FilterButtonStatus
    {
        Default,
        Active,
        Actived,
        Disable
    }
}

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Which spec viewer list a column belongs to (Helper_SpecViewer keeps a column cache for each).
    /// </summary>
    public enum SpecPart
    {
        /// <summary>
        /// PartSize is a second name for SpecSizeList (1), so a cache keyed by SpecPart finds the
        /// same entry under either name.
        /// </summary>
        SpecFamilyList,
        SpecSizeList,
        PartSize = SpecSizeList,
    }
}
