// The product's iso drawing namespaces that 030 names in usings; the classes it calls come with their callers.
namespace Autodesk.ProcessPower.LogicalPipingNetworkDB { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.P3dIsoDraw { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.P3dIsometricParts { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Iso.DataProvider { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Iso.IsoObjects { internal static class NamespaceMarker { } }
