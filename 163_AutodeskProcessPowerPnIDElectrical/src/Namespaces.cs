// The product's Autodesk.ProcessPower.PnID.Electrical namespace; its members come with their callers.
namespace Autodesk.ProcessPower.PnID.Electrical { internal static class NamespaceMarker { } }
