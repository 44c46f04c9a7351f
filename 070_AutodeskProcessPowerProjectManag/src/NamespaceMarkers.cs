// The project manager's namespaces ProjectManager.Acquisition, .Data, .DataGridUI and .XmlUtils, which 053 names in usings; their classes come with their callers.
namespace Autodesk.ProcessPower.ProjectManager.Acquisition { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.Data { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.DataGridUI { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.XmlUtils { internal static class NamespaceMarker { } }
