// This part's sub-namespaces that its files name in usings only; none of their classes is called.
namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.ContentMapperDefinition { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Helpers { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.MigrationUpgrade { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.PropertyDefInput { internal static class NamespaceMarker { } }
