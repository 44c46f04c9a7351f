#nullable enable

using Autodesk.AutoCAD.DatabaseServices;
using System;

namespace Autodesk.ProcessPower.PnPDataManager;

#region DataManager App delegates

/// <summary>
/// Delegate that handles re-refresh the <see cref="DataManager"/>.
/// </summary>
public delegate void DataManagerRefreshEventHandler(object sender, DataManagerEventArgs args);
/// <summary>
/// Raised when the data manager loads data.
/// </summary>
public delegate void DataManagerLoadEventHandler(object sender, DataManagerEventArgs args);
#endregion
