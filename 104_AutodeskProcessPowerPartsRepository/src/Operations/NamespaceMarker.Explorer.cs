// The parts repository's explorer namespace; 024 names it in a using and calls none of its classes, which come
// with their callers.
namespace Autodesk.ProcessPower.PartsRepository.Explorer { internal static class NamespaceMarker { } }
