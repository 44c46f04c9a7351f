// The P&ID data links namespace (Autodesk.ProcessPower.PnIDDataLinks); its members come with their callers.
namespace Autodesk.ProcessPower.PnIDDataLinks { internal static class NamespaceMarker { } }
