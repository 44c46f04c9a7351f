namespace Autodesk.ProcessPower.Iso.Properties
{
    /// <summary>
    /// The iso parts' messages and names (Resources.resx beside this file).
    /// </summary>
    public static class Resources
    {
        private static global::System.Resources.ResourceManager s_resourceManager;

        public static global::System.Resources.ResourceManager ResourceManager =>
            s_resourceManager ??= new global::System.Resources.ResourceManager("Autodesk.ProcessPower.Iso.Properties.Resources", typeof(Resources).Assembly);

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string BlockName2DSkewFormat => ResourceManager.GetString("BlockName2DSkewFormat", Culture);

        public static string BlockName3DSkewFormat => ResourceManager.GetString("BlockName3DSkewFormat", Culture);

        public static string BlockNameSuffixLeft1 => ResourceManager.GetString("BlockNameSuffixLeft1", Culture);

        public static string BlockNameSuffixLeft2 => ResourceManager.GetString("BlockNameSuffixLeft2", Culture);

        public static string BlockNameSuffixRight1 => ResourceManager.GetString("BlockNameSuffixRight1", Culture);

        public static string BlockNameSuffixRight2 => ResourceManager.GetString("BlockNameSuffixRight2", Culture);

        public static string ComponentConnectionErrorFound => ResourceManager.GetString("ComponentConnectionErrorFound", Culture);

        public static string DataTableNotFound => ResourceManager.GetString("DataTableNotFound", Culture);

        public static string DimFailedToGetAnchorPoint => ResourceManager.GetString("DimFailedToGetAnchorPoint", Culture);

        public static string DimGenerateError => ResourceManager.GetString("DimGenerateError", Culture);

        public static string DuplicateFileName => ResourceManager.GetString("DuplicateFileName", Culture);

        public static string FailedToCreateEntitiesForComponent => ResourceManager.GetString("FailedToCreateEntitiesForComponent", Culture);

        public static string FailedToExportTableError => ResourceManager.GetString("FailedToExportTableError", Culture);

        public static string FailedToFlattenEntitiesForComponent => ResourceManager.GetString("FailedToFlattenEntitiesForComponent", Culture);

        public static string FileSaveFail => ResourceManager.GetString("FileSaveFail", Culture);

        public static string FormatError => ResourceManager.GetString("FormatError", Culture);

        public static string GenerateAltFileNameFail => ResourceManager.GetString("GenerateAltFileNameFail", Culture);

        public static string GeneratedDwg => ResourceManager.GetString("GeneratedDwg", Culture);

        public static string GeneratedReport => ResourceManager.GetString("GeneratedReport", Culture);

        public static string HatchCreateFailed => ResourceManager.GetString("HatchCreateFailed", Culture);

        public static string LoadDwgFail => ResourceManager.GetString("LoadDwgFail", Culture);

        public static string MaxFullFileNameLengthFail => ResourceManager.GetString("MaxFullFileNameLengthFail", Culture);

        public static string MissingColumnSchemes => ResourceManager.GetString("MissingColumnSchemes", Culture);

        public static string MissingCompTypeInfo => ResourceManager.GetString("MissingCompTypeInfo", Culture);

        public static string MissingConfigName => ResourceManager.GetString("MissingConfigName", Culture);

        public static string MissingDataLink => ResourceManager.GetString("MissingDataLink", Culture);

        public static string MissingDataList => ResourceManager.GetString("MissingDataList", Culture);

        public static string MissingOrCorruptFile => ResourceManager.GetString("MissingOrCorruptFile", Culture);

        public static string MissingTableLayout => ResourceManager.GetString("MissingTableLayout", Culture);

        public static string ModelSplitDoneInfo => ResourceManager.GetString("ModelSplitDoneInfo", Culture);

        public static string ModelSplitFailedError => ResourceManager.GetString("ModelSplitFailedError", Culture);

        public static string ModelSplitNotDoneInfo => ResourceManager.GetString("ModelSplitNotDoneInfo", Culture);

        public static string ModelWithNoComponentError => ResourceManager.GetString("ModelWithNoComponentError", Culture);

        public static string SkewEntityCreationFailure => ResourceManager.GetString("SkewEntityCreationFailure", Culture);

        public static string SmallSkewHatchCreateFailure => ResourceManager.GetString("SmallSkewHatchCreateFailure", Culture);

        public static string SymbolNotFound => ResourceManager.GetString("SymbolNotFound", Culture);

        public static string TableColumnSchemeNotFoundError => ResourceManager.GetString("TableColumnSchemeNotFoundError", Culture);

        public static string TableExportSettingWarning => ResourceManager.GetString("TableExportSettingWarning", Culture);

        public static string TableGroupHeadersNotFoundError => ResourceManager.GetString("TableGroupHeadersNotFoundError", Culture);

        public static string TableHeaderNameNotFoundError => ResourceManager.GetString("TableHeaderNameNotFoundError", Culture);

        public static string TableLayoutNotFound => ResourceManager.GetString("TableLayoutNotFound", Culture);

        public static string TableNotExist => ResourceManager.GetString("TableNotExist", Culture);

        public static string TableOpenDrawingTemplateError => ResourceManager.GetString("TableOpenDrawingTemplateError", Culture);

        public static string TableOpenError => ResourceManager.GetString("TableOpenError", Culture);

        public static string TablePopulateDataError => ResourceManager.GetString("TablePopulateDataError", Culture);

        public static string TableRowStyleNotFound => ResourceManager.GetString("TableRowStyleNotFound", Culture);

        public static string TableSchemeNotConfiguredError => ResourceManager.GetString("TableSchemeNotConfiguredError", Culture);

        public static string TableSchemeNotFoundError => ResourceManager.GetString("TableSchemeNotFoundError", Culture);

        public static string TableSchemeOnTableTypeNotFoundError => ResourceManager.GetString("TableSchemeOnTableTypeNotFoundError", Culture);

        public static string TableSectionTypeNotFoundError => ResourceManager.GetString("TableSectionTypeNotFoundError", Culture);

        public static string TableStyleIdNotFound => ResourceManager.GetString("TableStyleIdNotFound", Culture);

        public static string TableTemplateDuplicateError => ResourceManager.GetString("TableTemplateDuplicateError", Culture);

        public static string TableTemplateFormatError => ResourceManager.GetString("TableTemplateFormatError", Culture);

        public static string TableTemplateGroupNotFoundError => ResourceManager.GetString("TableTemplateGroupNotFoundError", Culture);

        public static string TableTemplateNotFoundError => ResourceManager.GetString("TableTemplateNotFoundError", Culture);

        public static string TableTemplatesNotFoundError => ResourceManager.GetString("TableTemplatesNotFoundError", Culture);

        public static string TableTypeCountError => ResourceManager.GetString("TableTypeCountError", Culture);

        public static string TableTypeNotConfiguredError => ResourceManager.GetString("TableTypeNotConfiguredError", Culture);

        public static string TableTypeNotFound => ResourceManager.GetString("TableTypeNotFound", Culture);

        public static string TableTypesNotFoundError => ResourceManager.GetString("TableTypesNotFoundError", Culture);

        public static string TableXDataParseError => ResourceManager.GetString("TableXDataParseError", Culture);

        public static string ValveDirectionDown => ResourceManager.GetString("ValveDirectionDown", Culture);

        public static string ValveDirectionEast => ResourceManager.GetString("ValveDirectionEast", Culture);

        public static string ValveDirectionNorth => ResourceManager.GetString("ValveDirectionNorth", Culture);

        public static string ValveDirectionSouth => ResourceManager.GetString("ValveDirectionSouth", Culture);

        public static string ValveDirectionUp => ResourceManager.GetString("ValveDirectionUp", Culture);

        public static string ValveDirectionWest => ResourceManager.GetString("ValveDirectionWest", Culture);

        public static string WriteAccessDenied => ResourceManager.GetString("WriteAccessDenied", Culture);
    }
}
