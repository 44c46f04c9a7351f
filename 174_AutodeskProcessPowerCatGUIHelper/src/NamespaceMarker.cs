// The product's namespace Autodesk.ProcessPower.CatGUIHelper; 017 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.CatGUIHelper { internal static class NamespaceMarker { } }
