// The product's namespace Autodesk.ProcessPower.DataObjectsXml; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.DataObjectsXml { internal static class NamespaceMarker { } }
