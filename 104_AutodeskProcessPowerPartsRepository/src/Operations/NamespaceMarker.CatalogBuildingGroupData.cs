// Sub-namespaces of PartsRepository that 018 names in usings only; none of their classes is called.
namespace Autodesk.ProcessPower.PartsRepository.CatalogBuilding { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PartsRepository.GroupData { internal static class NamespaceMarker { } }
