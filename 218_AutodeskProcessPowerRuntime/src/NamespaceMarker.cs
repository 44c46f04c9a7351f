// The product's namespace Autodesk.ProcessPower.Runtime; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.Runtime { internal static class NamespaceMarker { } }
