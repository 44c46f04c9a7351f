// The product's namespace Autodesk.ProcessPower.Forms; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.Forms { internal static class NamespaceMarker { } }
