// The service cache namespace (Autodesk.ProcessPower.ServiceCache), which 044's CloudDocumentService.6 names in a using; it calls none of its members.
namespace Autodesk.ProcessPower.ServiceCache { internal static class NamespaceMarker { } }
