// The parts repository's support parts catalog namespace (Autodesk.ProcessPower.PartsRepository.SupportPartsCatalog); 027
// names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.PartsRepository.SupportPartsCatalog { internal static class NamespaceMarker { } }
