// The data objects' namespaces 059 (the vault server) names in usings; their classes come with their callers.
namespace Autodesk.ProcessPower.DataObjects.ConfigurationManagement { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.DataObjects.ProjectBuilder { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.DataObjects.Policies { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.DataObjects.Specs { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.DataObjects.Databases { internal static class NamespaceMarker { } }
