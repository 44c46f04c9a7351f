// The plant cache namespace (Autodesk.Plant.Cache), which 044's DocumentServerWrap names in a using; it calls none of its members.
namespace Autodesk.Plant.Cache { internal static class NamespaceMarker { } }
