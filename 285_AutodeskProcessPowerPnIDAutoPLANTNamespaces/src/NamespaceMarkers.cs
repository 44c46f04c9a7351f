// The product's namespaces 047 (PnIDAutoPLANT) names in usings; their classes come with their callers.
namespace Autodesk.ProcessPower.ObjectsUtil { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPAutoPLANT { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnID3dObjectsAdapter { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnIDProject { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Utility { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPCommonGUIUtil { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPLicensing { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectDatabaseLayoutManager { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPPartsDB { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Constants { internal static class NamespaceMarker { } }
