// Stand-in for namespaces of the CAD host and the libraries it ships (command line, internal forms and database
// services, popups, the project UI, the plant host layer, exception handling, shared UI forms, project management
// framework), named in the project manager UI's usings (015/074); members come with their callers.
namespace Autodesk.AutoCAD.ApplicationServices.CommandLine { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Internal.DatabaseServices { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Internal.Forms { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Plant3D { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Runtime.Popups { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.UserInterface.Project { internal static class NamespaceMarker { } }
namespace Autodesk.Common.ExceptionHandling { internal static class NamespaceMarker { } }
namespace Autodesk.GPSS.CommonUIForms { internal static class NamespaceMarker { } }
namespace Autodesk.ProjectManagement.Framework { internal static class NamespaceMarker { } }
namespace Autodesk.ProjectManagement.Framework.Administration { internal static class NamespaceMarker { } }
