// The product's Autodesk.ProcessPower.PnPCommonUI namespace; its members come with their callers.
namespace Autodesk.ProcessPower.PnPCommonUI { internal static class NamespaceMarker { } }
