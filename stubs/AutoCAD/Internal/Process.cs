// Stand-in for the host's process helpers (Autodesk.AutoCAD.Internal.Process) and its design-center file namespace
// (Autodesk.AutoCAD.DCF): 044 names them in a using and an alias only.
namespace Autodesk.AutoCAD.Internal
{
    public static class Process
    {
    }
}

namespace Autodesk.AutoCAD.DCF { internal static class NamespaceMarker { } }
