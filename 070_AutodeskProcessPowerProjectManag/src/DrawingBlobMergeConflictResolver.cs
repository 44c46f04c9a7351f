using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// Resolves the conflicts of merging a drawing's data (the drawing's own copy of its rows) into
  /// the part's cache database: the drawing's changes are relayed row by row to the cache.
  /// Start and End bracket one merge.
  /// </summary>
  public class DrawingBlobMergeConflictResolver : PnPSyncDefaultConflictResolver
  {
    public DrawingBlobMergeConflictResolver()
      : base(PnPSyncDirection.ClientToServer, PnPSyncConflictResolution.ClientWins)
    {
    }

    public virtual void Start()
    {
    }

    public virtual void End()
    {
    }

    /// <summary>Whether the conflict's row was already handled (resolved) before it reached this resolver.</summary>
    protected bool HandledMappedRow(PnPSyncConflict conflict)
    {
      return conflict.Resolved;
    }
  }

  /// <summary>
  /// Keeps the last-write time of a part's settings file across a scope, so settings the part
  /// writes while loading do not count as a change of the project.
  /// </summary>
  public sealed class ProjectTimestampScope : IDisposable
  {
    private readonly string m_file;
    private readonly DateTime m_time;

    public ProjectTimestampScope(Project project)
    {
      m_file = null == project ? null : project.ProjectXmlFile;
      if (!string.IsNullOrEmpty(m_file) && File.Exists(m_file))
      {
        m_time = File.GetLastWriteTimeUtc(m_file);
      }
      else
      {
        m_file = null;
      }
    }

    public void Dispose()
    {
      if (null != m_file && File.Exists(m_file))
      {
        File.SetLastWriteTimeUtc(m_file, m_time);
      }
    }
  }
}
