using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDObjects;

/// <summary>
/// Explicit values mirror the native enum; ContextAll is 4, not 3.
/// </summary>
[Wrapper("AcPpAsset::AssetContext")]
public enum AssetContext
{
    ContextUnAssigned = -1,
    ContextInline = 0,
    ContextStart = 1,
    ContextEnd = 2,
    ContextAll = 4,
    Undefined = 3,
    // 047's context for an asset set into a line (LineUtil.ConnectLineWithAsset takes it as ContextInline).
    AssetConnects = 5
}
