// The product's Autodesk.ProcessPower.PnidUtility namespace; its members come with their callers.
namespace Autodesk.ProcessPower.PnidUtility { internal static class NamespaceMarker { } }
