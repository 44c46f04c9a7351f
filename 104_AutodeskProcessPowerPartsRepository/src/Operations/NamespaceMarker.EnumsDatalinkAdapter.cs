// The parts repository's enums and data link adapter namespaces; 081 names them in usings and calls none of their
// classes, which come with their callers.
namespace Autodesk.ProcessPower.PartsRepository.Enums { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PartsRepository.DatalinkAdapter { internal static class NamespaceMarker { } }
