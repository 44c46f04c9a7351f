#nullable enable
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPDataManager;

/// <summary>
/// Provide a chance for application to set the highlight row ids. This event
/// is fired before the highlight is executed
/// </summary>
public delegate void HighlightRowIdsNeededEventHandler(object sender, PnPDataManagerHighlightRowIdsNeededEventArgs args);

/// <summary>
/// Handles the highlight of a row id.
/// </summary>
public delegate void HighlightRowIdEventHandler(object sender, PnPDataManagerHighlightRowIdEventArgs args);

/// <summary>
/// Handles the zoom to the current selection.
/// </summary>
public delegate void ZoomToSelectionEventHandler(object sender, PnPDataManagerZoomToSelectionEventArgs args);

/// <summary>
/// Handles showing the implied selection.
/// </summary>
public delegate void ShowImpliedSelectionEventHandler(object sender, PnPDataManagerShowImpliedSelectionEventArgs args);

/// <summary>
/// Handles extending the entities shown as selected.
/// </summary>
public delegate void ExtendShowSelectedEntitiesEventHandler(object sender, PnPDataManagerExtendShowSelectedEntitiesEventArgs args);

/// <summary>
/// Handles the selection of rows in a custom view.
/// </summary>
public delegate void CustomViewSelectRowsEventHandler(object sender, PnPDMCustomViewSelectRowsEventArgs args);
