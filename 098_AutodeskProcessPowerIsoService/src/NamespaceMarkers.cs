// Namespace Autodesk.ProcessPower.Iso.Service.Units: 097 names it in a using only; its classes come with their callers.
namespace Autodesk.ProcessPower.Iso.Service.Units { internal static class NamespaceMarker { } }
