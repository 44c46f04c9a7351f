#nullable enable

using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPDataManager;

#region Delegates handlers

/// <summary>
/// Occurs before cell edit starts. This provides chance to prevent edit.
/// </summary>
public delegate void BeginCellEditEventHandler(object sender, PnPDataManagerBeginCellEditEventArgs args);

/// <summary>
/// Occurs when validating cell data input, i.e. user modifies a cell.
/// </summary>
public delegate void CellValidatingEventHandler(object sender, PnPDMCellValidatingEventArgs args);

/// <summary>
/// Occurs when cell validation is passed, i.e. user modifies a cell and the data is valid.
/// </summary>
public delegate void CellValidatedEventHandler(object sender, PnPDMCellValidatedEventArgs args);

/// <summary>
/// Occurs after cell edit ends. This allows apps to get the cell data after edit.
/// </summary>
public delegate void EndCellEditEventHandler(object sender, PnPDataManagerEndCellEditEventArgs args);

/// <summary>
/// Occurs when a mouse button is pressed over a cell.
/// </summary>
public delegate void CellMouseDownEventHandler(object sender, PnPDMCellMouseEventArgs args);

/// <summary>
/// Occurs when a cell is formatting. This provides option for api to apply custom cell formatting.
/// </summary>
public delegate void CellFormattingEventHandler(object sender, PnPDataManagerCellFormattingEventArgs args);

/// <summary>
/// Occurs before click on cell value. This provides chance to access values in other cells
/// to set as the new cell value.
/// </summary>
public delegate void CellValueDragEventHandler(object sender, PnPDataManagerCellValueDragEventArgs args);

/// <summary>
/// Counterpart to the mouse-down handler and takes the same args type.
/// </summary>
public delegate void CellMouseUpEventHandler(object sender, PnPDMCellMouseEventArgs args);
#endregion delegate
