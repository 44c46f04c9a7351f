// The product's Autodesk.ProcessPower.PnIDProcessUtils namespace; its members come with their callers.
namespace Autodesk.ProcessPower.PnIDProcessUtils { internal static class NamespaceMarker { } }
