#nullable enable

using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPDataManager;

/// <summary>
/// Provide a chance for application to handle menu item click event corresponding to a 
/// context menu strip.
/// </summary>
public delegate void PnPDMToolStripEventHandler(object sender, PnPDMToolStripEventArgs args);

/// <summary>
/// Occurs when the number of buttons changes.
/// </summary>
public delegate void ButtonNumberChangedEventHandler(object sender, EventArgs args);
