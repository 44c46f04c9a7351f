using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A part's import/export settings by name (Project.ImportExportMaps).</summary>
  public class PnPImportExportMapCollection : PnPGenericNamedCollection<PnPMap>
  {
    /// <summary>Removes the setting of the name; false when there is none.</summary>
    public bool Remove(string name)
    {
      return Contains(name) && Remove(this[name]);
    }
  }
}
