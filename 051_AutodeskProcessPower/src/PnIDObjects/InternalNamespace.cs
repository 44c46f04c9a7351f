// The namespace Autodesk.ProcessPower.PnIDObjects.Internal, which 053 names in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnIDObjects.Internal { internal static class NamespaceMarker { } }
