/*
 * Declares the delegate signatures for data manager application events, project part and active
 * document changes, and geometric extents, each taking a sender and its own event-args type.
 */
#nullable enable

using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPDataManager;

#region Delegate Handlers..

public delegate void DataManagerApplicationEventHandler(object sender, PnPDataManagerApplicationEventArgs args);
public delegate void DataManagerProjectPartChanging(object sender, PnPDataManagerProjectPartChangingEventArgs args);
public delegate void DataManagerActiveDocumentChanging(object sender, PnPDataManagerActiveDocumentChangingEventArgs args);

public delegate void DataManagerGeometricExtentsEventHandler(object sender, DataManagerGeometricExtentsEventArgs args);
#endregion
