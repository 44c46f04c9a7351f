// Stand-in for the CAD host's attribute extraction and UI data namespaces (Autodesk.AutoCAD.AttributeExtraction,
// Autodesk.AutoCAD.Windows.Data), named in plug-ins' usings; members come with their callers.
namespace Autodesk.AutoCAD.AttributeExtraction { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Windows.Data { internal static class NamespaceMarker { } }
