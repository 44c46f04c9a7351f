// The command sequencing namespace (Autodesk.ProcessPower.CommandSequencing); its members come with their callers.
namespace Autodesk.ProcessPower.CommandSequencing { internal static class NamespaceMarker { } }
