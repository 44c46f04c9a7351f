// The product's namespace Autodesk.ProcessPower.Licensing; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.Licensing { internal static class NamespaceMarker { } }
