// The service cache namespace (Autodesk.ProcessPower.ServiceCache), which 044's CloudDocumentService.SyncProviders names in a using; it calls none of its members.
namespace Autodesk.ProcessPower.ServiceCache { internal static class NamespaceMarker { } }
