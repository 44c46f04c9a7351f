// The project manager UI's namespaces that the project setup pages (TokenUtils.cs) name in usings only; their classes come
// with their callers. (ProjectManagerUI.Common and ProjectSetup.Path are not declared: they would hide
// Autodesk.ProcessPower.Common and System.IO.Path from the code under ProjectManagerUI.)
namespace Autodesk.ProcessPower.ProjectManagerUI.Progress { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManagerUI.SinglePageWindow { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManagerUI.ValidationDialog { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManagerUI.PnP3dLogging.Helpers { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.LinkedSupport { internal static class NamespaceMarker { } }
