// The product's Autodesk.ProcessPower.ObjectProperties namespace; its members come with their callers.
namespace Autodesk.ProcessPower.ObjectProperties { internal static class NamespaceMarker { } }
