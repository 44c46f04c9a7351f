// The product's namespace Autodesk.ProcessPower.Utilities; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.Utilities { internal static class NamespaceMarker { } }
