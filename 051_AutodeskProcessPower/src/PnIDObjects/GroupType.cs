using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDObjects;

/// <summary>
/// Wrapped native group type; both values must match the native numbering.
/// </summary>
[Wrapper("AcPpLineGroupManager::GroupType")]
public enum GroupType
{
    PipeLineGroup = 0,
    SignalLineGroup = 1
}
