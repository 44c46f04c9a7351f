// Stands in for the plant link client library (PnP.Link.*): the namespaces 044's CloudDocumentServiceInternal names
// in usings; it calls none of their members.
namespace PnP.Link.Client { internal static class NamespaceMarker { } }
namespace PnP.Link.Common { internal static class NamespaceMarker { } }
namespace PnP.Link.Common.Utils.Popup { internal static class NamespaceMarker { } }
namespace PnP.Link.Diagnostics.Exceptions { internal static class NamespaceMarker { } }
