// The parts repository's XML operations namespace (Autodesk.ProcessPower.PartsRepository.Operations.Xml); 017 names it in a
// using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.PartsRepository.Operations.Xml { internal static class NamespaceMarker { } }
