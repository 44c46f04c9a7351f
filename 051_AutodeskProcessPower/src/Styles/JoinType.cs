using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.Styles;

/// <summary>
/// Values must match the native join type; reordering members breaks the mapping.
/// </summary>
[Wrapper("AcPpAssetStyle::JoinType")]
public enum JoinType
{
    EndLine = 0,
    InLine = 1,
    SegmentBreaker = 2,
    NoJoin = 3,
    SegmentGroupBreaker = 4,
    // The names 047 (AutoPLANT import) joins assets by; AssetStyle.JoinType stores each as the native join it stands
    // for: none, at a line's end (equipment, nozzles), set into a line (valves, instruments), breaking the segment
    // (reducers, line breakers), breaking the line group.
    None = 100,
    Normal = 101,
    Light = 102,
    Round = 103,
    Destroy = 104
}
