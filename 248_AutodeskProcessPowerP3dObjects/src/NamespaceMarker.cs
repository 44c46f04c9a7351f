// The product's namespace Autodesk.ProcessPower.P3dObjects.Annotating.Tables; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.P3dObjects.Annotating.Tables { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.P3dObjects.ISODwg; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.P3dObjects.ISODwg { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.P3dObjects.OpcClient; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.P3dObjects.OpcClient { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.AcPp3dObjects; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.AcPp3dObjects { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnID3dConDBProject; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.PnID3dConDBProject { internal static class NamespaceMarker { } }
// The product's namespace PnP3dDataLinkManager; 030 names it in a using; the classes it calls come with their callers.
namespace PnP3dDataLinkManager { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnP3dDataLinkManager.UI; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.PnP3dDataLinkManager.UI { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.R3dCustomControlLibrary; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.R3dCustomControlLibrary { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnPSchemaManager; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.PnPSchemaManager { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProjectPackage; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProjectPackage { internal static class NamespaceMarker { } }
