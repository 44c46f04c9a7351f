// The product's namespace Autodesk.ProcessPower.PnP3dProjectParts; 080 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.PnP3dProjectParts { internal static class NamespaceMarker { } }
