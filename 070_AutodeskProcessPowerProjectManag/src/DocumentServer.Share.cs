using System.Collections.Generic;
using System.Threading;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// Sharing a plant project on the document service and the tags the service reserves project-wide, as the vault (059)
  /// and cloud (044) servers implement them.
  /// </summary>
  public abstract partial class DocumentServer
  {
    /// <summary>Puts the plant project under the service in its folder docFolder; returns the project's folder there.</summary>
    public virtual DocFolder EnableProject(PlantProject project, string masterdb, string docFolder, object data, Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assoc, CancellationToken ct)
    {
      throw new NotSupportedException(Name);
    }

    /// <summary>Fetches the service's project into the local folder (missing or empty); the project comes back with this service.</summary>
    public virtual PlantProject DownloadProject(DocProject docprj, string localpath, CancellationToken ct = default(CancellationToken))
    {
      throw new NotSupportedException(Name);
    }

    /// <summary>Whether no copy of the project holds the tag in the part on the service.</summary>
    public virtual bool IsTagUnique(string partName, string tag)
    {
      throw new NotSupportedException(Name);
    }

    public virtual bool ReserveTag(string partName, string tag)
    {
      throw new NotSupportedException(Name);
    }
  }
}
