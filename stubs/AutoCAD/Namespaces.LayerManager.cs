// Stand-in for the CAD host's layer manager namespace (Autodesk.AutoCAD.LayerManager), named in plug-ins' usings; members come with their callers.
namespace Autodesk.AutoCAD.LayerManager { internal static class NamespaceMarker { } }
