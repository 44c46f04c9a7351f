// The product namespace Autodesk.ProcessPower.Iso.Print (iso printing; 030 names it in a using); its members come with their callers.
namespace Autodesk.ProcessPower.Iso.Print { internal static class NamespaceMarker { } }
