// The product's namespace Autodesk.ProcessPower.PDnPartsUi3d; 088 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.PDnPartsUi3d { internal static class NamespaceMarker { } }
