// Stand-in for the CAD host's collections namespace (Autodesk.AutoCAD.Collections), named in plug-ins' usings; members
// come with their callers.
namespace Autodesk.AutoCAD.Collections { internal static class NamespaceMarker { } }
