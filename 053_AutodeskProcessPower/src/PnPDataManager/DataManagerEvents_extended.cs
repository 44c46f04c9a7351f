#nullable enable

using Autodesk.ProcessPower.PnPDataManager;
using System;

namespace Autodesk.ProcessPower.PnPDataManager;

#region delegate of mode change events

/// <summary>
/// Delegate that handles the mode added in DM. This event occurs after the mode added in DM.
/// </summary>
public delegate void ModeAddedHandler(object sender, PnPModeChangedArgs args);

/// <summary>
/// Delegate that handles the mode removed in DM. This event occurs after the mode removed in DM.
/// </summary>
public delegate void ModeRemovedEvent(object sender, PnPModeChangedArgs args);

/// <summary>
/// Delegate that handles a mode that became the current mode in DM.
/// </summary>
public delegate void ModeBecomeCurrentEventHandler(object sender, PnPModeChangedArgs args);

/// <summary>
/// Delegate that handles a mode that is becoming the current mode in DM.
/// </summary>
public delegate void ModeBecomingCurrentEventHandler(object sender, PnPModeChangingEventArgs args);

/// <summary>
/// Kind of DM mode.
/// </summary>
public enum PnPModeType
{
    /// <summary>
    /// The default mode cannot be removed or edited; custom modes can.
    /// </summary>
    DMModeDefault,
    DMModeCustom,
    /// <summary>
    /// A mode whose tree is read-only.
    /// </summary>
    ThreeTable,
    /// <summary>The same as DMModeDefault (the 3D data manager's name for its own modes).</summary>
    BuiltIn = DMModeDefault
}
#endregion
