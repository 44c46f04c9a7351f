// The sync extension's namespaces .DrawingCache and .ChangeScripts, which 044 names in usings; it calls none of their members.
namespace Autodesk.ProcessPower.SyncExtension.DrawingCache { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.SyncExtension.ChangeScripts { internal static class NamespaceMarker { } }
