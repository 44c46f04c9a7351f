// The product's namespace Autodesk.ProcessPower.PnPCommonAutoCAD; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPCommonAutoCAD { internal static class NamespaceMarker { } }
