// Stand-in for namespaces of the CAD host's UI layer (ribbon, InfoCenter, OLE automation, tool palettes) that the
// workspace frame plug-in names in usings; members come with their callers.
namespace Autodesk.AutoCAD.UI { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.OleAutomation { internal static class NamespaceMarker { } }
namespace Autodesk.Windows.ToolPalette { internal static class NamespaceMarker { } }
namespace Autodesk.Private.Windows { internal static class NamespaceMarker { } }
namespace Autodesk.Private.Windows.Commands { internal static class NamespaceMarker { } }
namespace Autodesk.InfoCenter.Infrastructure { internal static class NamespaceMarker { } }
// the building-design product's UI resource and catalog namespaces the ortho view configuration dialog names
namespace Autodesk.Aec.Windows.UI.ResourceProvider { internal static class NamespaceMarker { } }
namespace Autodesk.AecDotNetCatalogManager { internal static class NamespaceMarker { } }
