// Stand-in for namespaces of the CAD host's managed wrappers (Autodesk.AcadDotNetWrappers) and of its drawing database
// library (Teigha.DatabaseServices) that the ortho drawings plug-in names in usings; members come with their callers.
namespace Autodesk.AcadDotNetWrappers { internal static class NamespaceMarker { } }
namespace Teigha.DatabaseServices { internal static class NamespaceMarker { } }
