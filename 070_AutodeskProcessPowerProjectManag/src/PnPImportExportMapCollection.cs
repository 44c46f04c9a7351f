using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A part's import/export settings by name (Project.ImportExportMaps).</summary>
  public class PnPImportExportMapCollection : PnPGenericNamedCollection<PnPMap>
  {
  }
}
