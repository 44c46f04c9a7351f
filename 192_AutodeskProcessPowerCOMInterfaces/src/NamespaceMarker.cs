// The product's namespace Autodesk.ProcessPower.COMInterfaces; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.COMInterfaces { internal static class NamespaceMarker { } }
