using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnPLogger;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    /// <summary>
    /// None is listed first, so it is the default value 0 for both of these enums.
    /// </summary>
    public enum RowSourceType { None, DataSource/*text file fields*/, Tables/*table names combobox*/}
    public enum CellTemplateType { None, Text1/*Text editable*/, Text2/*Text editable2*/, Button/*Browse*/,
        ComboBox1 /*Has to be DisplayMemberPath="." SelectedValuePath="." in XAML, so the value is entire item*/,
        ComboBox2 /*Has to be DisplayMemberPath="ProjectPropName" SelectedValuePath="PersProp" in XAML*/}
    /// <summary>
    /// Unlabelled members still count in order, so adding or reordering members shifts the numeric
    /// values of all later ones.
    /// </summary>
    public enum ADPOperationType
    {
        /// <summary>
        /// Add the name of the data source
        /// </summary>
        AddedDataSource,
        StartMapping,
        /// <summary>
        /// Migrated successfully
        /// </summary>
        Migrated,
        EndMapping,
        /// <summary>The property page's map properties button (the start of a mapping).</summary>
        IDS_XDB_CIP_OPERATIONTYPE_UPF = StartMapping
    }
}
