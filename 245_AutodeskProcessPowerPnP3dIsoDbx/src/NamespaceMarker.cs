// The product's namespace Autodesk.ProcessPower.PnP3dIsoDbx; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.PnP3dIsoDbx { internal static class NamespaceMarker { } }
// The product's namespace PnPIsoManagedObjects; 030 names it in a using; the classes it calls come with their callers.
namespace PnPIsoManagedObjects { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.Iso.Database; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.Iso.Database { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnPIsoCommon; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.PnPIsoCommon { internal static class NamespaceMarker { } }
// The product's namespace PnPIsoFilters; 030 names it in a using; the classes it calls come with their callers.
namespace PnPIsoFilters { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnPIsoFilters; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.PnPIsoFilters { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.IsoFilters.IsoFilterDefinitions; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.IsoFilters.IsoFilterDefinitions { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnP3dISOManager; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.PnP3dISOManager { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnPIso; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.PnPIso { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnP3dIsoDrawUI; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.PnP3dIsoDrawUI { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnP3dIsoSymbolStyleEditor; 030 names it in a using; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.PnP3dIsoSymbolStyleEditor { internal static class NamespaceMarker { } }
