// Stands in for the collaboration plug-in library (iot3P360Plugin): 044's CloudDocumentService.Download names the namespace
// in a using; it calls none of its members.
namespace iot3P360Plugin { internal static class NamespaceMarker { } }
