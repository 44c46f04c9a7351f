// The product's Autodesk.ProcessPower.PnPCommonArx namespace; its members come with their callers.
namespace Autodesk.ProcessPower.PnPCommonArx { internal static class NamespaceMarker { } }
