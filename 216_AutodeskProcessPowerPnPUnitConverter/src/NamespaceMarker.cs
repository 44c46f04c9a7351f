// The product's namespace Autodesk.ProcessPower.PnPUnitConverter; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPUnitConverter { internal static class NamespaceMarker { } }
