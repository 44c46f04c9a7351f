// The namespace Autodesk.ProcessPower.PnPCommonUIMgd (this assembly's name), which 053 names in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPCommonUIMgd { internal static class NamespaceMarker { } }
