// The product's namespace Autodesk.ProcessPower.InternalUtils.Legacy; 034 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.InternalUtils.Legacy { internal static class NamespaceMarker { } }
