// The product's Autodesk.ProcessPower.Plant3DObjects namespace; its members come with their callers.
namespace Autodesk.ProcessPower.Plant3DObjects { internal static class NamespaceMarker { } }
