// Sub-namespace of ProjectManager that 047 (AutoPLANT import) names in usings only; none of its classes is called.
namespace Autodesk.ProcessPower.ProjectManager.Configuration { internal static class NamespaceMarker { } }
