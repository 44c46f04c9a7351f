// The product's namespace Autodesk.ProcessPower.SpecAccessEditor; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.SpecAccessEditor { internal static class NamespaceMarker { } }
