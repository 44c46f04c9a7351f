/*
 * Numbers five kinds of iso information, from FloorSymbol as 0 to Breakpoint as 4.
 */
using Autodesk.ProcessPower.PnP3dIsoUI;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public enum PnPIsoInformationType
    {
        FloorSymbol = 0,
        FlowArrow = 1,
        InsulationSymbol = 2,
        LocationPoint = 3,
        Breakpoint = 4
    }
}
