using System.Collections.Generic;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// Where the paths of files a project names (drawings, references) are resolved; while collecting, the paths that
  /// could not be resolved are kept, for the caller to report.
  /// </summary>
  public class CommonFileArea
  {
    private static readonly CommonFileArea s_area = new CommonFileArea();
    private readonly List<string> m_unresolved = new List<string>();
    private bool m_collecting;

    public static CommonFileArea Area
    {
      get { return s_area; }
    }

    public void StartCollectUnresolvedPaths()
    {
      m_collecting = true;
    }

    public void StopCollectUnresolvedPaths()
    {
      m_collecting = false;
    }

    public void ClearUnresolvedPaths()
    {
      m_unresolved.Clear();
    }

    /// <summary>Forgets the unresolved paths and stops collecting.</summary>
    public void Clear()
    {
      m_unresolved.Clear();
      m_collecting = false;
    }
  }
}
