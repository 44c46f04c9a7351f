// The product's namespace Autodesk.ProcessPower.PnPDataEditor; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.PnPDataEditor { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnPDataLink; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.PnPDataLink { internal static class NamespaceMarker { } }
