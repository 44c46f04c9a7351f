// Namespaces of the iso factory that 097 names in usings only; their classes come with their callers.
namespace Autodesk.ProcessPower.Iso.Factory.Attachments { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Iso.Factory.AutoCAD { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Iso.Factory.Traversal { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.DatabaseServices.Property { internal static class NamespaceMarker { } }
