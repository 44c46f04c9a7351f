// Namespace 097 names in a using only (moved here from 097's NamespaceMarkers.cs); its classes come with their callers.
namespace Autodesk.ProcessPower.Project { internal static class NamespaceMarker { } }
