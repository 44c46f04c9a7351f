#nullable enable

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPDataManager;

namespace Autodesk.ProcessPower.DataGrid;

/// <summary>
/// Matches the native window enumeration callback signature, with the window handle as a
/// native-sized integer.
/// </summary>
public delegate bool CallBack(nint hwnd, int lParam);

/// <summary>
/// Kind of view that hosts the data grid control.
/// </summary>
public enum PnPControlType
{
    ReportView,
    DrawingView,
    ProjectView,
    DrawingReportView,
    CustomView,
    // the name the project manager (015) exports the project's data under
    ePropertyGridType = ProjectView
}

/// <summary>
/// Generic control that handles some operations that needs to be call from the Data Grid Control made generic 
/// in order to be share between Drawing Report View and Project/Data Manager
/// </summary>
public interface IPnPDataGridControlsHost
{
    Project ProjectPart { get; }
    PnPControlType ControlType { get; }
    /// <summary>
    /// May be null when the host has no current mode.
    /// </summary>
    string? ModeId { get; }

    bool FilterTree { get; set; }

    /// <summary>
    /// Indicates whether attributes that are null or an empty string should be displayed 
    /// in the data grid view. The settings changes from the Data Grid Control's toolbar. 
    /// If true the attributes with empty string or null wont be included.
    /// </summary>
    bool HideBlank { get; }

    /// <summary>
    /// Indicates whether the data grid should highlight on the view the selected rows in the data grid.
    ///  The settings changes from the Data Grid Control's toolbar.
    /// </summary>
    bool DoZoom { get; }

    /// <summary>
    /// Indicates whether the data grid should show only the selected objects in the data grid view.
    ///  The settings changes from the Data Grid Control's toolbar.
    /// </summary>
    bool ShowSelected { get; }

    void SetCurrentValue(string strValue);
    void SetFocusOnWindow();
    void RemoveCurrentFilter(string strAssetName);
    void ExportExcel(string strNodeName);
    void ImportExcel(string strNodeName);
    void PrintView();

    /// <summary>
    /// This will update the data grid view import buttons.
    /// </summary>
    /// <param name="bEnable">Will enable these buttons if true and false otherwise.</param>
    void EnableImportToolbar(bool bEnable);
    void EnableZoomShowSelectButton(bool isEnable);
    void EnableRemoveFilterButton(bool bEnable);

    /// <summary>
    /// Indicates if the control is in edit mode 
    /// </summary>
    bool IsEditInProgress { get; set; }

    /// <summary>
    /// Passes an existing lock in and returns the lock to use; bExist tells whether the row's
    /// drawing was found.
    /// </summary>
    DocumentLock LockRowDocument(string fguid, DocumentLock oDocLock, bool bLockCurrent, bool bCheckout, out bool bExist);
    /// <summary>
    /// bCheckout asks for the drawing to be checked out before it is opened; bExist reports whether
    /// the drawing exists.
    /// </summary>
    Document OpenOrActivateDrawing(int dbid, bool bCheckout, out bool bExist);
    string GetDrawingPath(int dwgId);
    string FindDrawing(int dbId);

    /// <summary>
    /// Same as the id overload, but finds the drawing from the row's guid.
    /// </summary>
    Document OpenOrActivateDrawing(string fguid, bool bCheckout, out bool bExist);
}
