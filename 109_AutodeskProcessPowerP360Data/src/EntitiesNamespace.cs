// The namespace Autodesk.ProcessPower.P360.Data.Entities, which 044 names in a using; it calls none of its members.
namespace Autodesk.ProcessPower.P360.Data.Entities { internal static class NamespaceMarker { } }
