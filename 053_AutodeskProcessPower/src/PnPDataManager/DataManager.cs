#nullable enable

using System;

namespace Autodesk.ProcessPower.PnPDataManager;

#region Delegate Handlers..

#region DM Initial/ Closing/ loadiing/ saving opertion delegate

/// <summary>
/// Specfies the operation type of DM event
/// </summary>
public enum PnPDMOperationType
{
    DMInitializing,
    DMClosing,
    DMLoad,
    DMSave,
    ActiveDocumentActivated
}

/// <summary>The operation types under the name the 3D data manager (019) compares them by.</summary>
public static class PnPDataManagerApplicationOperationType
{
    public const PnPDMOperationType ActiveDocumentActivated = PnPDMOperationType.ActiveDocumentActivated;
}

#endregion

/// <summary>
/// Status codes returned by data manager operations.
/// </summary>
public enum PnPDMStatus
{
    /// <summary>
    /// OK is the first member, so a default or zero status reads as success.
    /// </summary>
    OK,
    Failed,
    DMInitialError,
    DMNullReference,
    DMDataSoureError,
    DMInvalidColumn,
    DMInvalidParameter,
    DMTreeAlreadyExisted,
    DMTreeNotExisted,
    DMTreeNodeNotFound,
    DMModeAlreadyExists,
    DMModeNotExisted,
    DMTreeContextMenuStripNotExisted,
    DMTreeContextMenuStripAlreadyExisted,
    DMToolStripButtonHasExisted,
    DMToolStripButtonNotExisted,
    DMToolStripSeparatorHasExisted,
    DMToolStripSeparatorNotExisted,
    DMItemHasExisted,
    DMItemNotExisted,
    /// <summary>
    /// The default mode can never be removed or edited; these codes report such attempts.
    /// </summary>
    DMDefaultModeCannotBeRemoved,
    DMDefaultModeCannotBeEdited,
    DMEmptyStringInput
}

/// <summary>
/// Event args for data manager.
/// </summary>
public interface IDataManagerEventArgs
{
    /// <summary>
    /// Settable so the manager can be attached after the args are created.
    /// </summary>
    PnPDataManager DataManager { get; set; }
}
#endregion delegate
