// The product's namespaces 059 (VaultService) names in usings without using a class of them; their classes come with their callers.
namespace Autodesk.ProcessPower.PnPLib { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPLib.PnPExceptions { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPLib.PnPProjectManager { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPLib.Variables { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPLib.PnPAutoCAD { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPLib.PnPLog.PnPLogRules { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPActiveDataBase { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Models { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Engine { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectS3D { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManagerMgd { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnIDRules { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.WindowsSupport { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPScripting { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Vaults.Utilities { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPObjects { internal static class NamespaceMarker { } }
