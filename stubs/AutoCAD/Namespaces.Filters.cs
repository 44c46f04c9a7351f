// Stand-in for the CAD host's spatial/layer filter namespace (Autodesk.AutoCAD.DatabaseServices.Filters), named in
// plug-ins' usings; members come with their callers.
namespace Autodesk.AutoCAD.DatabaseServices.Filters { internal static class NamespaceMarker { } }
