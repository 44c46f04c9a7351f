// The product's namespaces 075 (PCFIn) names in usings without using a class of them; their classes come with their callers.
namespace Autodesk.ProcessPower.OPMConnector { internal static class NamespaceMarker { } }
namespace Autodesk.P3dUtil.DataManager { internal static class NamespaceMarker { } }
namespace Autodesk.P3dUtil.Utilities { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PCFInReader { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dHostMgd.Extensions { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dObjectsUtils { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dPipe3DFittingMgd { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dTagManagementMgd.LineNumberTag { internal static class NamespaceMarker { } }
namespace PnP3dACPUtils { internal static class NamespaceMarker { } }
namespace PnPCAD.Common { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPObjects { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Project { internal static class NamespaceMarker { } }
