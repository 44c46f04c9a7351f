// The project manager's namespaces .Utilities, .ProjectDuplicationHelper, .Metadata and .Entities, and the types
// Attribute and RelationInfo, which 044 names in usings and aliases only; their members come with their callers.
namespace Autodesk.ProcessPower.ProjectManager.Utilities { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.ProjectDuplicationHelper { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.Metadata { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.Entities { internal static class NamespaceMarker { } }

namespace Autodesk.ProcessPower.ProjectManager
{
  public class Attribute { }

  public class RelationInfo { }
}
