// The P&ID/3D data links namespace (Autodesk.ProcessPower.PnPDataLinks); its members come with their callers.
namespace Autodesk.ProcessPower.PnPDataLinks { internal static class NamespaceMarker { } }
