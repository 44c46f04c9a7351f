// Stand-in for the CAD host's plotting, publishing and tool palette namespaces (Autodesk.AutoCAD.PlottingServices,
// Autodesk.AutoCAD.Publishing, Autodesk.AutoCAD.Windows.ToolPalette), named in plug-ins' usings; members come with their callers.
namespace Autodesk.AutoCAD.PlottingServices { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Publishing { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Windows.ToolPalette { internal static class NamespaceMarker { } }
