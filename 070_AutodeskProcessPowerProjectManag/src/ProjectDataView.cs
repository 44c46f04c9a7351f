using System.Xml;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>Whether a custom data view shows the rows of the current drawing or of the whole project.</summary>
  public enum ProjectDataViewScope
  {
    Drawing,
    Project
  }

  /// <summary>One level of a custom data view's tree: the rows of a class grouped by the values of a property.</summary>
  public class ProjectDataViewLevel
  {
    public ProjectDataViewLevel(string objectName, string property)
    {
      Object = objectName;
      Property = property;
    }

    public string Object { get; set; }

    public string Property { get; set; }
  }

  /// <summary>A custom data view of the Data Manager: an id, a name, a scope and its levels.</summary>
  public class ProjectDataView : ICloneable
  {
    public string Id { get; set; }

    public string Name { get; set; }

    public ProjectDataViewScope Scope { get; set; }

    public List<ProjectDataViewLevel> Levels { get; } = new List<ProjectDataViewLevel>();

    public object Clone()
    {
      ProjectDataView view = new ProjectDataView { Id = Id, Name = Name, Scope = Scope };
      view.Levels.AddRange(Levels.Select(l => new ProjectDataViewLevel(l.Object, l.Property)));
      return view;
    }
  }

  public partial class Project
  {
    /// <summary>The section of the part's settings that lists its custom data views.</summary>
    public const string DataViewsSection = "ProjectDataViews";

    /// <summary>
    /// The part's custom data views, read from its settings:
    /// &lt;ProjectDataViews&gt;&lt;View Id=".." Name=".." Scope="Drawing|Project"&gt;&lt;Level Object=".." Property=".."/&gt;..&lt;/View&gt;..
    /// </summary>
    public List<ProjectDataView> Views
    {
      get
      {
        List<ProjectDataView> views = new List<ProjectDataView>();
        XmlElement section = DocumentElement == null ? null : DocumentElement.SelectSingleNode(DataViewsSection) as XmlElement;
        if (section == null)
        {
          return views;
        }
        foreach (XmlElement xview in section.SelectNodes("View"))
        {
          ProjectDataView view = new ProjectDataView { Id = xview.GetAttribute("Id"), Name = xview.GetAttribute("Name") };
          view.Scope = string.Equals(xview.GetAttribute("Scope"), "Drawing", StringComparison.OrdinalIgnoreCase) ? ProjectDataViewScope.Drawing : ProjectDataViewScope.Project;
          foreach (XmlElement level in xview.SelectNodes("Level"))
          {
            view.Levels.Add(new ProjectDataViewLevel(level.GetAttribute("Object"), level.GetAttribute("Property")));
          }
          views.Add(view);
        }
        return views;
      }
    }
  }
}
