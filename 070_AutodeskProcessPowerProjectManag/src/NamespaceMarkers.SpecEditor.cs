// Sub-namespaces of ProjectManager that 018 (the spec and catalog editor) names in usings only; none of their classes is called.
namespace Autodesk.ProcessPower.ProjectManager.Material { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.Pipe { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.Piping { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.PnPDataLinks { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.PriDataLinks { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.ProjectDatabase { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.Specification { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.Std { internal static class NamespaceMarker { } }
