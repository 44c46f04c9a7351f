using System.Collections;
using System.Xml;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A column of a saved column order: its name and where the grid shows it.</summary>
  public class DataGridPersistColumn
  {
    public DataGridPersistColumn(string columnName, int displayIndex)
    {
      ColumnName = columnName;
      DisplayIndex = displayIndex;
    }

    public string ColumnName { get; private set; }

    public int DisplayIndex { get; private set; }
  }

  /// <summary>The column order of one class (table) in the data grid: its columns (DataGridPersistColumn) in order. Nodes are equal by name.</summary>
  public class DataGridPersistNode
  {
    public DataGridPersistNode(string name)
    {
      Name = name;
      ColumnsArray = new ArrayList();
    }

    public string Name { get; private set; }

    public ArrayList ColumnsArray { get; private set; }

    public override bool Equals(object obj)
    {
      DataGridPersistNode other = obj as DataGridPersistNode;
      return other != null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);
    }

    public override int GetHashCode()
    {
      return null == Name ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
    }
  }

  /// <summary>The column orders of the classes in one grid mode (view), by class name.</summary>
  public class DataGridPersistView
  {
    public DataGridPersistView(string name)
    {
      Name = name;
      NodesArray = new ArrayList();
    }

    public string Name { get; private set; }

    public ArrayList NodesArray { get; private set; }

    /// <summary>The node of that class, or null.</summary>
    public DataGridPersistNode this[string nodeName]
    {
      get { return NodesArray.Cast<DataGridPersistNode>().FirstOrDefault(n => string.Equals(n.Name, nodeName, StringComparison.OrdinalIgnoreCase)); }
    }
  }

  /// <summary>
  /// The data grid's column orders by grid mode (view) and class, kept as XML:
  /// &lt;ColumnOrder&gt;&lt;View Name="mode"&gt;&lt;Node Name="class"&gt;&lt;Column Name="..." DisplayIndex="n"/&gt;...&lt;/Node&gt;...&lt;/View&gt;...&lt;/ColumnOrder&gt;.
  /// Nodes written straight under ColumnOrder (a part's default order) belong to the view named "", which stands for every mode.
  /// </summary>
  public class PnPDataGridColumnPersist
  {
    private readonly List<DataGridPersistView> m_views = new List<DataGridPersistView>();

    /// <summary>The view of that mode, or null.</summary>
    public DataGridPersistView this[string modeId]
    {
      get { return m_views.FirstOrDefault(v => string.Equals(v.Name, modeId, StringComparison.OrdinalIgnoreCase)); }
    }

    /// <summary>The view of the mode, added empty when there is none.</summary>
    public DataGridPersistView AddView(string modeId)
    {
      DataGridPersistView view = this[modeId];
      if (null == view)
      {
        view = new DataGridPersistView(modeId);
        m_views.Add(view);
      }
      return view;
    }

    /// <summary>Keeps the columns (DataGridPersistColumn), in display order, as the order of the class in the mode.</summary>
    public void SaveColumnOrder(ArrayList columns, string modeId, string nodeName)
    {
      DataGridPersistView view = AddView(modeId);
      DataGridPersistNode node = new DataGridPersistNode(nodeName);
      node.ColumnsArray.AddRange(columns.Cast<DataGridPersistColumn>().OrderBy(c => c.DisplayIndex).ToList());
      view.NodesArray.Remove(node);
      view.NodesArray.Add(node);
    }

    public static PnPDataGridColumnPersist FromXmlTextReader(TextReader reader)
    {
      XmlDocument doc = new XmlDocument();
      doc.Load(reader);
      PnPDataGridColumnPersist persist = new PnPDataGridColumnPersist();
      ReadNodes(doc.DocumentElement, persist, string.Empty);
      foreach (XmlElement xview in doc.DocumentElement.SelectNodes("View"))
      {
        ReadNodes(xview, persist, xview.GetAttribute("Name"));
      }
      return persist;
    }

    public static PnPDataGridColumnPersist FromXmlFile(string fileName)
    {
      using (TextReader reader = new StreamReader(fileName))
      {
        return FromXmlTextReader(reader);
      }
    }

    public void ToXmlFile(string fileName)
    {
      XmlDocument doc = new XmlDocument();
      XmlElement root = doc.CreateElement("ColumnOrder");
      doc.AppendChild(root);
      foreach (DataGridPersistView view in m_views)
      {
        XmlElement xview = doc.CreateElement("View");
        xview.SetAttribute("Name", view.Name);
        root.AppendChild(xview);
        foreach (DataGridPersistNode node in view.NodesArray)
        {
          XmlElement xnode = doc.CreateElement("Node");
          xnode.SetAttribute("Name", node.Name);
          xview.AppendChild(xnode);
          foreach (DataGridPersistColumn column in node.ColumnsArray)
          {
            XmlElement xcolumn = doc.CreateElement("Column");
            xcolumn.SetAttribute("Name", column.ColumnName);
            xcolumn.SetAttribute("DisplayIndex", column.DisplayIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xnode.AppendChild(xcolumn);
          }
        }
      }
      doc.Save(fileName);
    }

    private static void ReadNodes(XmlElement parent, PnPDataGridColumnPersist persist, string modeId)
    {
      foreach (XmlElement xnode in parent.SelectNodes("Node"))
      {
        DataGridPersistNode node = new DataGridPersistNode(xnode.GetAttribute("Name"));
        int index = 0;
        foreach (XmlElement column in xnode.SelectNodes("Column"))
        {
          int displayIndex;
          node.ColumnsArray.Add(new DataGridPersistColumn(column.GetAttribute("Name"),
            int.TryParse(column.GetAttribute("DisplayIndex"), out displayIndex) ? displayIndex : index));
          index++;
        }
        persist.AddView(modeId).NodesArray.Add(node);
      }
    }
  }

  public abstract partial class Project
  {
    /// <summary>The part's default column order of its classes in the data grid.</summary>
    public PnPDataGridColumnPersist ProjectClassPropertyOrder { get; protected set; }

    /// <summary>The default column order of a class in a grid mode (else in every mode); null when the part has none.</summary>
    public virtual DataGridPersistNode GetDefaultPropertyOrder(string modeId, string node)
    {
      if (null == ProjectClassPropertyOrder)
      {
        LoadDefaultColumnOrder();
      }
      if (null == ProjectClassPropertyOrder)
      {
        return null;
      }
      DataGridPersistView view = ProjectClassPropertyOrder[modeId] ?? ProjectClassPropertyOrder[string.Empty];
      return null == view ? null : view[node];
    }
  }
}

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>Orders saved columns (DataGridPersistColumn) by where the grid shows them.</summary>
  public class PnPDataGridColumnComparer : System.Collections.IComparer
  {
    public int Compare(object x, object y)
    {
      return ((DataGridPersistColumn)x).DisplayIndex.CompareTo(((DataGridPersistColumn)y).DisplayIndex);
    }
  }
}
