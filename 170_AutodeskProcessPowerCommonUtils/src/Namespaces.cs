// The product's Autodesk.ProcessPower.CommonUtils namespace; its members come with their callers.
namespace Autodesk.ProcessPower.CommonUtils { internal static class NamespaceMarker { } }
