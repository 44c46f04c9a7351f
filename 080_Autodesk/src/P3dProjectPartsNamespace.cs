// DwgSheetProject.cs names the piping project parts' namespace (Autodesk.ProcessPower.P3dProjectParts, 031+066) in a
// using and uses none of its classes; that assembly uses this one, so this marker stands for the namespace here.
namespace Autodesk.ProcessPower.P3dProjectParts { internal static class Drawings2dNamespaceMarker { } }
