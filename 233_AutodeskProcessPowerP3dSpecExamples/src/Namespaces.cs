// The product's Autodesk.ProcessPower.P3dSpecExamples namespaces; its members come with their callers.
namespace Autodesk.ProcessPower.P3dSpecExamples { internal static class NamespaceMarker { } }
