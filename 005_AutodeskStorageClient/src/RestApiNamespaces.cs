// The storage REST API namespaces (Autodesk.Storage.RestApi, .Buckets, .Objects) that 044 names in usings; it calls
// none of their members (its storage calls go through this client).
namespace Autodesk.Storage.RestApi { internal static class NamespaceMarker { } }
namespace Autodesk.Storage.RestApi.Buckets { internal static class NamespaceMarker { } }
namespace Autodesk.Storage.RestApi.Objects { internal static class NamespaceMarker { } }
