using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDObjects;

/// <summary>
/// Numbering must stay aligned with the native asset type, including UnAssigned at -1.
/// </summary>
[Wrapper("AcPpAsset::AssetType")]
public enum AssetType
{
    UnAssigned = -1,
    Nozzle = 0,
    InlineAsset = 1,
    EndAsset = 2,
    OffPageConnector = 3,
    FlowArrow = 4,
    SpecBreak = 5,
    ControlValve = 6,
    Actuator = 7,
    Flag = 8,
    // Kinds 006 reads: the cross graph drawn for a pipe (owned by an asset) and label assets.
    PipeCrossGraph = 9,
    Labels = 10,
    // The kinds 047 (AutoPLANT import) gives new assets; Asset.Type stores each as the native type it stands for:
    // Undefined/Dynamic as unassigned (the asset's joins decide), Inline, LineBreak (a spec break), Normal (a nozzle,
    // the only part the import makes Normal) and OffPage (an off-page connector).
    Undefined = 100,
    Dynamic = 101,
    Inline = 102,
    LineBreak = 103,
    Normal = 104,
    OffPage = 105
}
