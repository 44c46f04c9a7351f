#nullable enable

using Autodesk.ProcessPower.PnPDataManager;
using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPDataManager;

#region Delegate handlers

/// <summary>
/// Provide a chance to format text export value
/// </summary>
public delegate void ExportValueFormattingEventHandler(object sender, ExportValueFormattingEventArgs args);
#endregion
