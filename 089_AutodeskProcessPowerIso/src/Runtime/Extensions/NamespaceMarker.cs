// Namespace Autodesk.ProcessPower.Iso.Runtime.Extensions: PnPIsoTestCommands names it in a using and calls none of its classes.
namespace Autodesk.ProcessPower.Iso.Runtime.Extensions { internal static class NamespaceMarker { } }
