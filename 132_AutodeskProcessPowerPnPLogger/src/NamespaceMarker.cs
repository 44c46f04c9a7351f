// The product's namespace Autodesk.ProcessPower.PnPLogger; 080 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.PnPLogger { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPLogger.Code { internal static class NamespaceMarker { } }
