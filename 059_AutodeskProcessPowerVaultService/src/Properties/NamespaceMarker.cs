// The part's own namespace Autodesk.ProcessPower.VaultService.Properties, named in usings; none of its classes is called.
namespace Autodesk.ProcessPower.VaultService.Properties { internal static class NamespaceMarker { } }
