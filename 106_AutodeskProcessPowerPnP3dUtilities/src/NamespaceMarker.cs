// The product's namespace Autodesk.ProcessPower.PnP3dUtilities itself; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.PnP3dUtilities { internal static class NamespaceMarker { } }
