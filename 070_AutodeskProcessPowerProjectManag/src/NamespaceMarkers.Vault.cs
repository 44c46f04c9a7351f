// The project manager's namespaces 059 (the vault server) names in usings; their classes come with their callers.
namespace Autodesk.ProcessPower.ProjectManager.CacheManagement { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.DTO { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.DTO.Vault { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.DTO.Vault.ItemTypes { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.DTO.Xml.ItemTypes { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.Sharepoint { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.Dgn { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.Diagnostics.LogManager { internal static class NamespaceMarker { } }

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>What the document services keep of the links between project files (059 names it in a using static; its members come with their callers).</summary>
  public static class DocFilesLinkSpecifics
  {
  }
}
