// The product namespace Autodesk.ProcessPower.P3dProjectParts.Piping (030 names it in a using); its members come with their callers.
namespace Autodesk.ProcessPower.P3dProjectParts.Piping { internal static class NamespaceMarker { } }
