using System.Xml;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>The column order of one class (table) in the data grid: its column names in order.</summary>
  public class DataGridPersistNode
  {
    public DataGridPersistNode(string name)
    {
      Name = name;
      Columns = new List<string>();
    }

    public string Name { get; private set; }

    public List<string> Columns { get; private set; }
  }

  /// <summary>
  /// The data grid's column orders by class name, read from XML:
  /// &lt;ColumnOrder&gt;&lt;Node Name="..."&gt;&lt;Column Name="..."/&gt;...&lt;/Node&gt;...&lt;/ColumnOrder&gt;.
  /// </summary>
  public class PnPDataGridColumnPersist
  {
    private readonly Dictionary<string, DataGridPersistNode> m_nodes = new Dictionary<string, DataGridPersistNode>(StringComparer.OrdinalIgnoreCase);

    /// <summary>The node of that class, or null.</summary>
    public DataGridPersistNode this[string name]
    {
      get
      {
        DataGridPersistNode node;
        return null != name && m_nodes.TryGetValue(name, out node) ? node : null;
      }
      set { m_nodes[name] = value; }
    }

    public static PnPDataGridColumnPersist FromXmlTextReader(TextReader reader)
    {
      XmlDocument doc = new XmlDocument();
      doc.Load(reader);
      PnPDataGridColumnPersist persist = new PnPDataGridColumnPersist();
      foreach (XmlElement xnode in doc.DocumentElement.SelectNodes("Node"))
      {
        DataGridPersistNode node = new DataGridPersistNode(xnode.GetAttribute("Name"));
        foreach (XmlElement column in xnode.SelectNodes("Column"))
        {
          node.Columns.Add(column.GetAttribute("Name"));
        }
        persist[node.Name] = node;
      }
      return persist;
    }
  }

  public abstract partial class Project
  {
    /// <summary>The part's default column order of its classes in the data grid.</summary>
    public PnPDataGridColumnPersist ProjectClassPropertyOrder { get; protected set; }

    /// <summary>The default column order of a class in a grid mode; null when the part has none.</summary>
    public virtual DataGridPersistNode GetDefaultPropertyOrder(string modeId, string node)
    {
      if (null == ProjectClassPropertyOrder)
      {
        LoadDefaultColumnOrder();
      }
      return null == ProjectClassPropertyOrder ? null : ProjectClassPropertyOrder[node];
    }
  }
}
