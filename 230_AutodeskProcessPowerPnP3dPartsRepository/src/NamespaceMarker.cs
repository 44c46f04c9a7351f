// The product's namespace Autodesk.ProcessPower.PnP3dPartsRepository; 088 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.PnP3dPartsRepository { internal static class NamespaceMarker { } }
