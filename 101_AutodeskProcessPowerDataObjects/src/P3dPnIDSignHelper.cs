// The namespace Autodesk.ProcessPower.DataObjects.P3dPnIDSignHelper; 080 names it in a using alias (PnIDSign) and calls
// none of its members, which come with their callers.
namespace Autodesk.ProcessPower.DataObjects.P3dPnIDSignHelper { internal static class NamespaceMarker { } }
