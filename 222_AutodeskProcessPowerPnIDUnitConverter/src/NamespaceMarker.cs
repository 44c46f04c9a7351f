// The product's namespace Autodesk.ProcessPower.PnID.UnitConverter; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnID.UnitConverter { internal static class NamespaceMarker { } }
