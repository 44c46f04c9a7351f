// The product namespace Autodesk.ProcessPower.DataLinks.Interfaces (030 names it in a using); its members come with their callers.
namespace Autodesk.ProcessPower.DataLinks.Interfaces { internal static class NamespaceMarker { } }
