using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnPUtilMgd;
using Autodesk.ProcessPower.PnP3dSpecUI;

/// <summary>
/// The piping module's native side for its equipment work: the commands it registers (by the names 043's command check
/// lists, and the nozzle commands 063's line list waits for), each handing on to Module1's function once 043's command
/// check allows it in the current drawing (a drawing outside the current project is refused), and the placeholder
/// check Module1.Equipment calls.
/// </summary>
internal static partial class Module1
{
    [CommandMethod("PlantEquipmentCreate")]
    public static void PlantEquipmentCreate() { if (CommandChecking.CommandCheckWarning("PlantEquipmentCreate")) createEquipmentUI(); }

    [CommandMethod("-PlantEquipmentCreate")]
    public static void PlantEquipmentCreateCLI() { if (CommandChecking.CommandCheckWarning("-PlantEquipmentCreate")) createEquipmentCLI(); }

    [CommandMethod("PlantEquipmentModify")]
    public static void PlantEquipmentModify() { if (CommandChecking.CommandCheckWarning("PlantEquipmentModify")) modifyEquipmentUI(); }

    [CommandMethod("-PlantEquipmentModify")]
    public static void PlantEquipmentModifyCLI() { if (CommandChecking.CommandCheckWarning("-PlantEquipmentModify")) modifyEquipmentCLI(); }

    [CommandMethod("PlantEquipmentConvert")]
    public static void PlantEquipmentConvert() { if (CommandChecking.CommandCheckWarning("PlantEquipmentConvert")) convertEquipment(); }

    [CommandMethod("PlantEquipmentAttach")]
    public static void PlantEquipmentAttach() { if (CommandChecking.CommandCheckWarning("PlantEquipmentAttach")) equipmentAttach(); }

    [CommandMethod("PlantEquipmentDetach")]
    public static void PlantEquipmentDetach() { if (CommandChecking.CommandCheckWarning("PlantEquipmentDetach")) equipmentDetach(); }

    /// <summary>Adds a nozzle to the current equipment (UIWrapper.CurrentEquipmentId, with UIWrapper.NozzlePropertyOverwrites).</summary>
    [CommandMethod("PLANTNOZZLEADD")]
    public static void PlantNozzleAdd() { invokeEquipmentCommand("eqAddNozzle"); }

    /// <summary>Edits the current equipment's nozzle UIWrapper.m_currentPortIndex.</summary>
    [CommandMethod("PLANTNOZZLEEDIT")]
    public static void PlantNozzleEdit() { invokeEquipmentCommand("eqEditNozzle"); }

    /// <summary>
    /// Whether the object is a placeholder part: its row's spec is a placeholder spec (one whose name says
    /// "Placeholder"). The object is resolved from the native id; isPartPlaceholder passes 0 for the open object
    /// (pObject) and the flags, which this check doesn't need.
    /// </summary>
    internal static unsafe bool cjo(AcDbObjectId* objId, long pObject, int flags)
    {
        ObjectId id = PnP3dSpecCheckUpdateUtilMgd.AcDbObjectIdToObjectId(objId);
        DataLinksManager dlm = id.IsNull ? null : PnP3dSpecCheckUpdateUtilMgd.Get3dLinksManager();
        int rowId = dlm == null ? -1 : dlm.FindAcPpRowId(id);
        if (rowId <= 0 || !dlm.HasProperty(rowId, "Spec"))
            return false;
        string spec = dlm.GetProperties(rowId, new StringCollection { "Spec" }, false)[0];
        return spec != null && spec.IndexOf("Placeholder", System.StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
