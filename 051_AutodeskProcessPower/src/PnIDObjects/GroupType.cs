using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDObjects;

/// <summary>
/// Wrapped native group type; both values must match the native numbering.
/// </summary>
[Wrapper("AcPpLineGroupManager::GroupType")]
public enum GroupType
{
    PipeLineGroup = 0,
    SignalLineGroup = 1,
    // The names 006 reads: the same two groups (a pipe line group is a line, a signal line group a loop), and
    // the ad hoc group of connectors that belong to no line group.
    PIPELINEGROUP = PipeLineGroup,
    SIGNALLINEGROUP = SignalLineGroup,
    Line = PipeLineGroup,
    LinearService = PipeLineGroup,
    Loop = SignalLineGroup,
    AdHoc = 2
}
