using System.Collections;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>The parts of a plant project by their part names ("PnId", "Piping", ...), names compared without case.</summary>
  public partial class ProjectPartCollection : IEnumerable<Project>
  {
    private readonly Dictionary<string, Project> m_parts = new Dictionary<string, Project>(StringComparer.OrdinalIgnoreCase);

    public int Count
    {
      get { return m_parts.Count; }
    }

    /// <summary>The part of that name, or null.</summary>
    public Project this[string partName]
    {
      get
      {
        Project part;
        return m_parts.TryGetValue(partName, out part) ? part : null;
      }
      set { m_parts[partName] = value; }
    }

    public bool Contains(string partName)
    {
      return m_parts.ContainsKey(partName);
    }

    /// <summary>The name the part is kept under; empty when it is not one of these parts.</summary>
    public string ProjectPartName(Project part)
    {
      return m_parts.Where(pair => pair.Value == part).Select(pair => pair.Key).FirstOrDefault() ?? string.Empty;
    }

    public IEnumerator<Project> GetEnumerator()
    {
      return m_parts.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
