// The product's namespace Autodesk.ProcessPower.P3dPid; 034 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.P3dPid { internal static class NamespaceMarker { } }
