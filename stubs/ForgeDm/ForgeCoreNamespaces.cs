// Stands in for the maker's cloud SDK core (Autodesk.Forge.Core, .Models, .Client): 044 names these namespaces in
// usings only.
namespace Autodesk.Forge.Core { internal static class NamespaceMarker { } }
namespace Autodesk.Forge.Core.Models { internal static class NamespaceMarker { } }
namespace Autodesk.Forge.Core.Client { internal static class NamespaceMarker { } }
