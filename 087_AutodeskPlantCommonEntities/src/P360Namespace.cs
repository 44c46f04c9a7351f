// The namespace Autodesk.Plant.Common.Entities.P360, which 044 names in a using; it calls none of its members.
namespace Autodesk.Plant.Common.Entities.P360 { internal static class NamespaceMarker { } }
