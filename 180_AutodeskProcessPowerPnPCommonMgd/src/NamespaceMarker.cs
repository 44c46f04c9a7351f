// The product's namespace Autodesk.ProcessPower.PnPCommonMgd; 017 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.PnPCommonMgd { internal static class NamespaceMarker { } }
