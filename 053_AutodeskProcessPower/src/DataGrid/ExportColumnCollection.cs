using Autodesk.ProcessPower.PnPDataManager;

namespace Autodesk.ProcessPower.DataGrid;

/// <summary>
/// Enumerated view for which dialog asks for the export editd.
/// </summary>
public enum ExportDlgType
{
    DataManager,
    SelectionList,
    // the name the project setup's picklist page (015) exports under
    ePLExport = SelectionList
}

/// <summary>
/// Whether an export covers the selected list only or every row.
/// </summary>
public enum SelectionSetExportType
{
    SelectedList,
    All,
    // the names the project setup's picklist page (015) reads
    ePickList = SelectedList,
    eAllPickList = All
}
