// The product's namespace Autodesk.ProcessPower.PnIDMgd; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.PnIDMgd { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnIDLineStyle; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.PnIDLineStyle { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnIDSymbolStyle; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.PnIDSymbolStyle { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnIDDrawingTools; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.PnIDDrawingTools { internal static class NamespaceMarker { } }
