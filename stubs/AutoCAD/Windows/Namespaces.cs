// The host UI layer's root namespace (Autodesk.Windows); its members come with their callers.
namespace Autodesk.Windows { internal static class NamespaceMarker { } }
