// A namespace of this part that its code names in a using only (IsometricConfigureTitleBlockUserControl); no class of
// it is called.
namespace Autodesk.ProcessPower.ProjectManagerUI.Properties { internal static class NamespaceMarker { } }
