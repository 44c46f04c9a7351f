// Namespace 074's theme page names in a using only; its classes come with their callers.
namespace Autodesk.ProcessPower.Representation.Iso.Config { internal static class NamespaceMarker { } }
