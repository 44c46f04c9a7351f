// The data links' quick access namespace (Autodesk.ProcessPower.DataLinks.QuickAccess); its members come with their callers.
namespace Autodesk.ProcessPower.DataLinks.QuickAccess { internal static class NamespaceMarker { } }
