// The part's namespaces Autodesk.ProcessPower.PnPDataManager.ImportUi and .MappingUi, which its files name in usings; no class of them is called.
namespace Autodesk.ProcessPower.PnPDataManager.ImportUi { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPDataManager.MappingUi { internal static class NamespaceMarker { } }
