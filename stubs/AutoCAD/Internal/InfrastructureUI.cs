// Stands in for the CAD host UI layer namespace Autodesk.Internal.InfrastructureUI (030 names it in a using).
namespace Autodesk.Internal.InfrastructureUI { internal static class NamespaceMarker { } }
