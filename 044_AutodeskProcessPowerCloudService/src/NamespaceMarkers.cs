// The cloud service's namespaces .V2, .Helper, .Serialization and .DataConvert, which its files name in usings; their classes come with their callers.
namespace Autodesk.ProcessPower.CloudService.V2 { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.CloudService.Helper { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.CloudService.Serialization { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.CloudService.DataConvert { internal static class NamespaceMarker { } }
