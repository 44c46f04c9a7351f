// The product's namespace Autodesk.ProcessPower.PnIDUIMgd; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.PnIDUIMgd { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnIDUiMgd; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.PnIDUiMgd { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnIDUI; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.PnIDUI { internal static class NamespaceMarker { } }
// The product's namespace PnIDUIMgd.Interop; 006 names it in a using (members come with their callers).
namespace PnIDUIMgd.Interop { internal static class NamespaceMarker { } }
