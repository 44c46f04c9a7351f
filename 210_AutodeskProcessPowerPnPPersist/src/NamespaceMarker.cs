// The product's namespace Autodesk.ProcessPower.PnPPersist; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPPersist { internal static class NamespaceMarker { } }
