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
    SegmentGroupBreaker = 4
}
